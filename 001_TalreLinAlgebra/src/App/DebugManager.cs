/*
 * Collects recent debug data in static queues and fields (rule executions, touch counts, mouse-up
 * events, last card position, last exception text and blocked-input ID) and draws it with IMGUI
 * when debug display is on. Update polls the D key to cycle the display mode. OnGUI must run in a
 * GUI pass: it draws nothing in Nothing mode, only the level ID and card position in LevelOnly,
 * and every panel in All. CheckToggleDebug reads the mouse-up queue to detect a four-tap corner
 * gesture. Clear empties most of the buffers.
 */
using System;
using System.Linq;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using MouseController = TalreLin.Algebra.Utilities.MouseController;
using System.Text;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.App;
using UnityEngine;
using Event = TalreLin.Algebra.Utilities.MouseController.Evt;

namespace TalreLin.Algebra.App {
    public class DebugManager {
        /// <summary>
        /// Max is not a display mode but the count used by ToggleDebug's modulo, so cycling goes
        /// Nothing, All, LevelOnly, then back to Nothing.
        /// </summary>
        public enum ShowDebugStatus {
            Nothing, All, LevelOnly, Max
        };

        public static ShowDebugStatus m_ShowDebug = ShowDebugStatus.Nothing;
        /// <summary>
        /// When this is anything other than Nothing, GetShowDebug returns it and m_ShowDebug has no
        /// effect.
        /// </summary>
        private static readonly ShowDebugStatus FORCE_DEBUG = ShowDebugStatus.Nothing;

        private static readonly float DebugTriggerWithinSeconds = 10.0f;
        // varibale corners
        private static readonly float CornerSize = 30.0f;
        /// <summary>
        /// Thirty-pixel squares whose y grows downward, computed once when the class initializes,
        /// so they keep the screen size from that moment; on a 1024x768 screen BottomLeft spans x 0
        /// to 30 and y 738 to 768.
        /// </summary>
        private static readonly Rect BottomLeft = new Rect(0, Screen.height - CornerSize, CornerSize, CornerSize);
        private static readonly Rect BottomRight = new Rect(Screen.width - CornerSize, Screen.height - CornerSize, CornerSize, CornerSize);
        private static readonly SimpleQueue m_LastMouseEvents = new SimpleQueue();
        /// <summary>
        /// Holds at most the four latest AfterFirstUp events, oldest first, which is exactly what
        /// CheckToggleDebug inspects.
        /// </summary>
        private static readonly SimpleQueue m_LastMouseAfterFirstUpEvents = new SimpleQueue();
        private static readonly int m_MaxMouseEvents = 20;
        private static readonly SimpleQueue m_LastTouchCounts = new SimpleQueue();
        private static readonly int m_MaxTouchCounts = 40;
        private static readonly SimpleQueue m_LastRuleExecutes = new SimpleQueue();
        private static readonly int m_MaxRuleExecutes = 10;

        /// <summary>
        /// Snapshot of one rule execution, shown as one line of the "Last rules" list in the form
        /// "Rule: &lt;event time&gt; &lt;rule name&gt; &lt;click type&gt;".
        /// </summary>
        private class RuleExecuteEvent {
            private readonly RlRuleBase m_Rule;
            internal readonly Event m_Evt;
            private readonly string m_ClicType;


            internal RuleExecuteEvent(RlRuleBase _Rule, Event _Evt, string _ClicType) {
                this.m_Rule = _Rule;
                this.m_Evt = _Evt;
                this.m_ClicType = _ClicType;
            }

            public override string ToString() {
                StringBuilder s = new StringBuilder();
                s.Append("Rule: ").Append(this.m_Evt.m_Time).Append(" ").Append(this.m_Rule.m_Name).Append(" ").Append(this.m_ClicType);
                return s.ToString();
            }
        }

        private DebugManager() { }

        private static Vector2 m_LastCardPos;
        private static string m_LastExceptionAsString;
        private static string m_BlockedInputID = null;

        /// <summary>
        /// To be called when exception is handled so that can see it on screen
        /// </summary>
        /// <param name="_LastExceptionAsString"></param>
        public static void NotifyLastExceptionAsString(string _LastExceptionAsString) {
            if (_LastExceptionAsString != null) {
                m_LastExceptionAsString = _LastExceptionAsString;
            }
        }

        /// <summary>
        /// To be called when rule executes so that can see the list of rules executed on screen.
        /// </summary>
        /// <param name="_Rule"></param>
        /// <param name="_Evt"></param>
        /// <param name="_ClicType"></param>
        public static void RegisterRuleExecute(RlRuleBase _Rule, Event _Evt, string _ClicType) {
            // Stores a clone of the event rather than the caller's instance; only the ten most
            // recent executions are kept.
            QueueWithMax(m_LastRuleExecutes, new RuleExecuteEvent(_Rule, _Evt.Clone(), _ClicType), m_MaxRuleExecutes);
        }


        /// <summary>
        /// To be called when detect a touch and want to see # of touches.
        /// </summary>
        /// <param name="_Evt"></param>
        public static void RegisterTouch(Event _Evt) {
        }


        /// <summary>
        ///  To be called when move a card and want to see positoion of card
        /// </summary>
        /// <param name="_Card"></param>
        public static void RecordLastMovedCardPosition(Card _Card) {
            // A card at exactly (0,0) cannot be told apart from no recorded move, because OnGUI
            // hides a zero position.
            m_LastCardPos.x = _Card.m_WL2.x;
            m_LastCardPos.y = _Card.m_WL2.y;
        }

        /// <summary>
        /// Records click (mouse or touch) to be ble to see moves.
        /// </summary>
        /// <param name="_Evt"></param>
        private static void RecordClick(Event _Evt) {
            // Only AfterFirstUp events are kept, in a queue capped at four, which is the history
            // the corner gesture needs.
            if (_Evt.m_State == MouseController.State.AfterFirstUp) {
                QueueWithMax(m_LastMouseAfterFirstUpEvents, _Evt, 4);
            }
        }

        /// <summary>
        /// Returns true if the user clicked alternately in Bottom Left and Bottom Right, twice each, within
        /// DebugTriggerWithinSeconds
        /// </summary>
        public static bool CheckToggleDebug() {
            // Reads backward from the newest event: it must be in BottomRight, then BottomLeft,
            // BottomRight and BottomLeft, so the taps were left, right, left, right, each under 10
            // seconds old. Example: taps at times 1, 2, 3, 4 checked at Time.time 9 have ages 8
            // down to 5, so the result is true; at Time.time 11.5 the oldest is 10.5 seconds old,
            // so it is false.
            object[] inT = m_LastMouseAfterFirstUpEvents.ToArray();
            if (inT.Length < 4) return false;
            for (int j = 0, i = inT.Length; j < 1; j++) {
                if (IsWithinAreaAndLessOldThan((Event)inT[--i], BottomRight,
                        DebugTriggerWithinSeconds) &&
                    IsWithinAreaAndLessOldThan((Event)inT[--i], BottomLeft,
                        DebugTriggerWithinSeconds) &&
                    IsWithinAreaAndLessOldThan((Event)inT[--i], BottomRight,
                        DebugTriggerWithinSeconds) &&
                    IsWithinAreaAndLessOldThan((Event)inT[--i], BottomLeft,
                        DebugTriggerWithinSeconds)) {
                    return true;
                }
            }
            return false;
        }

        public static void ToggleDebug() {
            // Modulo by Max (3): 0 Nothing becomes 1 All, 1 becomes 2 LevelOnly, and 2 wraps to 0.
            m_ShowDebug = (ShowDebugStatus)(((int)m_ShowDebug + 1) % (int)ShowDebugStatus.Max);
        }

        internal static bool IsLessOldThan(Event _Evt, float _seconds) {
            // Age in seconds measured against Time.time; the comparison is strict, so an event
            // exactly _seconds old fails.
            var v = (Time.time - _Evt.m_Time);
            return v < _seconds;
        }

        internal static bool Within(Event _Evt, Rect _Rect) {
            // The event position is tested directly against the corner rects, so it must use the
            // same origin and y direction as those rects.
            return _Rect.Contains(new Vector3(_Evt.m_MousePos.x, _Evt.m_MousePos.y));
        }

        internal static bool IsWithinAreaAndLessOldThan(Event _Evt, Rect _Area, float _Seconds) {
            return Within(_Evt, _Area) && IsLessOldThan(_Evt, _Seconds);
        }

        public static void RegisterIPhoneTouch(int count) {
            // Keeps the latest 40 touch counts, which OnGUI prints as one space-separated line.
            QueueWithMax(m_LastTouchCounts, count, m_MaxTouchCounts);
        }

        /// <summary>
        /// Items are boxed into the untyped queue; one enqueue followed by at most one dequeue
        /// keeps the length at max once it is reached.
        /// </summary>
        private static void QueueWithMax<T>(SimpleQueue _Queue, T elt, int max) {
            _Queue.Enqueue(elt);
            if (_Queue.Count > max) _Queue.Dequeue();
        }

        public static void NotifyBlockInput(bool _BlockedInput, string _ID) {
            if (_BlockedInput) {
                m_BlockedInputID = _ID;
            } else {
                // Unblocking stores an empty string, so the "BlockedInput = " label shows nothing
                // after the ID.
                m_BlockedInputID = "";
            }
        }

        private static void HandleKeyPresses() {
            if ((Input.GetKeyDown(KeyCode.D))) {
                ToggleDebug();
            }
        }

        private static ShowDebugStatus GetShowDebug() {
            if (FORCE_DEBUG != ShowDebugStatus.Nothing) {
                return FORCE_DEBUG;
            } else {
                return m_ShowDebug;
            }
        }

        public static void Update() {
            HandleKeyPresses();
        }

        public static void OnGUI() {
            // The font is set on the current skin before the mode check, so it changes even when
            // no debug panel is drawn.
            var saveSkin = GUI.skin;

            GUI.skin.font = FontManager.GetFont(FontManager.Type.Tuto, 0).font;

            if (GetShowDebug() == ShowDebugStatus.Nothing) {
                return;
            }
            if (ScPlayBase.m_CurrentScene != null && ScPlayBase.m_CurrentScene.m_CurrentLevelStringId != null) {
                GUI.Label(new Rect(5, Screen.height - 30, 200, 25), ScPlayBase.m_CurrentScene.m_CurrentLevelStringId);
            }
            if (m_LastCardPos != Vector2.zero) {
                GUI.Label(new Rect(5, Screen.height - 60, 200, 25), "Card Pos = " + m_LastCardPos);
            }
            // LevelOnly stops after the level ID and card position labels.
            if (GetShowDebug() == ShowDebugStatus.LevelOnly) {
                return;
            }
            GUI.Label(new Rect(5, Screen.height - 90, 300, 25), "BlockedInput = " + m_BlockedInputID);
            if (m_LastExceptionAsString != null) {
                GUI.Label(new Rect(250, Screen.height - 300, 600, 300),
                    "Error=" + m_LastExceptionAsString);
            }

            // Each list draws rows 12 pixels apart: mouse events from y 20, mouse-up events from y
            // 400, and rules from y 20 on the right half.
            object[] t = m_LastMouseEvents.ToArray();
            GUI.Label(new Rect(80, 8, 300, 20), "Last Mouse events:");
            for (int i = 0; i < t.Length; ++i) {
                GUI.Label(new Rect(80, 20 + i * 12, 300, 20), t[i].ToString());
            }
            t = m_LastMouseAfterFirstUpEvents.ToArray();
            GUI.Label(new Rect(80, 388, 300, 20), "Last mouse up:");
            for (int i = 0; i < t.Length; ++i) {
                GUI.Label(new Rect(80, 400 + i * 12, 300, 20), t[i].ToString());
            }
            GUI.Label(new Rect((Screen.width / 2 + 80), 388, 300, 60), string.Format("Sound: {0}", AudioManager.Instance));

            t = m_LastRuleExecutes.ToArray();
            GUI.Label(new Rect((Screen.width / 2 + 80), 8, 300, 20), "Last rules:");
            for (int i = 0; i < t.Length; ++i) {
                GUI.Label(new Rect((Screen.width / 2 + 80), 20 + i * 12, 400, 20), t[i].ToString());
            }
            if (m_LastTouchCounts.Count > 0) {
                GUI.Label(new Rect(400, Screen.height - 30, Screen.width - 210, 30), "TouchCounts=" + GetTouchCountAsString());
            }
            // Puts back the skin reference saved at the start of this method.
            GUI.skin = saveSkin;
        }

        /// <summary>
        /// The mouse-up queue and the blocked-input ID are kept, so a corner gesture in progress
        /// survives a Clear.
        /// </summary>
        public static void Clear() {
            m_LastTouchCounts.Clear();
            m_LastExceptionAsString = null;
            m_LastCardPos = Vector2.zero;
            m_LastMouseEvents.Clear();
            m_LastRuleExecutes.Clear();
        }

        private static string GetTouchCountAsString() {
            StringBuilder s = new StringBuilder();
            object[] t = m_LastTouchCounts.ToArray();
            // Each count is prefixed by a space, so counts 1, 2, 1 produce " 1 2 1".
            foreach (var i in t) {
                s.Append(" ").Append(i);
            }
            return s.ToString();
        }
    }
}
