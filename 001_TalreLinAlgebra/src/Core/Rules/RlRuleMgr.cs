/*
 * Routes mouse input to the algebra rules of the current tool. Simple, long and double clicks each
 * pick the first fitting rule from their own list, and a drag runs through three states: Waiting,
 * Draging and Snaping. Drag start gathers the rules that can act, drag move steers a floating
 * clone and asks those rules whether one snaps, and drag end lets them finish or animates the
 * clone back. While a non-automatic rule is set, it alone receives input and every refused action
 * is counted. Drag cleanup is split between CleanStateDrag and CleanCardDrag, and the constructor
 * publishes the static instance and the single drag-update handler.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using static TalreLin.Algebra.Core.Actions.ActionStandard.ActionCounter;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using System.Collections.Generic;
using UnityEngine;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using Evt = TalreLin.Algebra.Utilities.MouseController.Evt;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleMgr
    {
        /// <summary>
        /// Error count at which NonAutoRefuseAction calls NonAutoShowAction; the test is an
        /// equality check against m_NonAutoNbError.
        /// </summary>
        private static readonly int NonAutoMaxError = -1;

        /// <summary>
        /// Logger created with Level.Error; the Debug calls below trace which rule ran for which
        /// input.
        /// </summary>
        private Logger m_Logger = LogManager.getLogger(typeof(RlRuleMgr), Level.Error);

        /// <summary>
        /// Set by the constructor, so the most recently constructed manager is the one published
        /// here.
        /// </summary>
        public static RlRuleMgr m_Inst = null;

        /// <summary>
        /// Drag phase. CleanStateDrag sets Waiting, a ReceiveDragStart that is not refused sets
        /// Draging, and ReceiveDragMove sets Snaping once a rule snaps.
        /// </summary>
        public RlRuleMgr.State m_State;

        public RlToolMgr m_ToolMgr = new RlToolMgr();

        /// <summary>
        /// Rule that currently owns the snap during a drag, or null. The field is private, so
        /// outside code can change it only through the SnappedRule setter; ReceiveDragMove checks
        /// it again after ExecuteSnappingDragMove for that reason.
        /// </summary>
        private RlRuleBase m_SnappedRule;

        /// <summary>
        /// Floating clone that follows the pointer. It is visible only while it is in
        /// LevelController's m_LCardInde list, and CleanStateDrag removes it from that list.
        /// </summary>
        public Card m_CardDrag;

        /// <summary>
        /// Board card the clone was made from. It is set phantom while the clone is shown, and
        /// CleanCardDrag restores it.
        /// </summary>
        public Card m_BoardCardDrag;

        /// <summary>
        /// Rects that GUIShow draws with alternating textures; CleanCardDrag empties the list.
        /// </summary>
        public List<Rect> m_lRootRect = new List<Rect>();

        /// <summary>
        /// Rules whose ExecuteDragStart ran for the current drag. Drag move and drag end consult
        /// them, and CleanStateDrag aborts each one except the non-automatic rule before clearing
        /// the list.
        /// </summary>
        public List<RlRuleBase> m_LRuleDragFound = new List<RlRuleBase>();

        /// <summary>
        /// When non-null, clicks and drags go only to this rule and the current tool's rule lists
        /// are ignored.
        /// </summary>
        public RlRuleBase m_NonAutoRule;

        /// <summary>
        /// Refused actions since the last SetNonAutoMode, which resets the count to 0.
        /// </summary>
        private int m_NonAutoNbError;

        /// <summary>
        /// Pointer images for non-automatic mode, loaded by the constructor.
        /// </summary>
        public Texture2D m_NonAutoHand;

        public Texture2D m_NonAutoHandWaiting;

        public Texture2D m_NonAutoHandForbiden;

        public Vector2 m_NonAutoHandDigitPos;

        /// <summary>
        /// Stack of board cards that were left behind as UpdateDragCard climbed to a parent. The
        /// last entry is the most recent, and it is popped when the pointer returns over it.
        /// </summary>
        public List<Card> m_LPrecCardDrag = new List<Card>();

        public Counter m_ShowHandCounter = new Counter();

        public Vector2 m_PosHandWaiting = new Vector2(512f, 720f);

        /// <summary>
        /// Set at drag start from the card's board side. ReceiveDragMove uses these flags to stop
        /// the clone from leaving that side.
        /// </summary>
        public bool m_CardStartFromLeft;

        public bool m_CardStartFromRight;

        /// <summary>
        /// True while the clone is held at a board edge; the abort sound plays only on the
        /// false-to-true change.
        /// </summary>
        public bool m_IsBlocked;

        /// <summary>
        /// When true, CleanStateDrag leaves the equation line's phantom state as it is.
        /// </summary>
        public bool m_KeepPhantomCards;

        /// <summary>
        /// Position and time of the last simple click that matched no rule, used to turn a quick
        /// second click into a double click.
        /// </summary>
        private Evt m_LastMissedClic = new Evt();

        private bool m_LastClicWasMissed;

        /// <summary>
        /// Static preferred card type, read through GetPreferedCardType; nothing in this class
        /// assigns it.
        /// </summary>
        public static CardPrototype.CardType PreferedCardType;

        /// <summary>
        /// Write-only property that logs each assignment before storing it.
        /// </summary>
        public RlRuleBase SnappedRule
        {
            set
            {
                this.m_Logger.Debug("Set SnappedRule: {0}", new object[]
                {
                    value
                });
                this.m_SnappedRule = value;
            }
        }

        public static CardPrototype.CardType GetPreferedCardType()
        {
            return RlRuleMgr.PreferedCardType;
        }

        /// <summary>
        /// Loads the pointer textures and starts the snap manager. It then publishes this instance
        /// and installs UpdateDragCard as the only m_UpCardDrag handler, replacing a handler left
        /// by an earlier instance.
        /// </summary>
        public RlRuleMgr()
        {
            this.m_NonAutoHand = (Texture2D)Resources.Load("Images/Fx/main2");
            this.m_NonAutoHandWaiting = (Texture2D)Resources.Load("Images/Fx/main2Grey");
            this.m_NonAutoHandForbiden = (Texture2D)Resources.Load("Images/Fx/main2NonAuto");
            this.m_NonAutoHandDigitPos = new Vector2(35f, 12f);
            RlSnapMgr.Start();
            RlRuleMgr.m_Inst = this;
            RlRuleMgr.SetUpCardDrag(new RlRuleMgr.VoidDelegate(this.UpdateDragCard));
        }

        /// <summary>
        /// Returns the first rule, in tool order, whose name matches exactly. The match is
        /// case-sensitive and names are not corrected, unlike SetRuleAttribute. For example,
        /// FindRule("nAddN") returns null for a rule named "NAddN", while SetRuleAttribute("nAddN",
        /// ...) would find it.
        /// </summary>
        public RlRuleBase FindRule(string _RuleName)
        {
            foreach (RlToolBase current in this.m_ToolMgr.m_LTool)
            {
                foreach (RlRuleBase current2 in current.GetAllRules())
                {
                    if (current2.m_Name == _RuleName)
                    {
                        return current2;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Rewrites the name only on an exact, case-sensitive match with OldName.
        /// </summary>
        private void CorrectOldRuleName(ref string _RuleName, string OldName, string NewName)
        {
            if (_RuleName == OldName)
            {
                Debug.Log("Override obsolete rule name: " + _RuleName);
                _RuleName = NewName;
            }
        }

        /// <summary>
        /// None of the replacement names is an input of a later mapping, so at most one rewrite
        /// applies to any name.
        /// </summary>
        private void CorrectOldNames(ref string _RuleName)
        {
            this.CorrectOldRuleName(ref _RuleName, "NAaddNAToNA", "NXAddNX");
            this.CorrectOldRuleName(ref _RuleName, "NaddNToN", "NAddN");
            this.CorrectOldRuleName(ref _RuleName, "NmultNToN", "NMultN");
            this.CorrectOldRuleName(ref _RuleName, "XdivXTo1", "XDivX");
            this.CorrectOldRuleName(ref _RuleName, "XmXTo0", "XMinusX");
        }

        /// <summary>
        /// Goes through FindRule, so an unknown name, a replaced name or a different casing gives
        /// false.
        /// </summary>
        public bool IsRulesActivated(string _rulename)
        {
            RlRuleBase rlRuleBase = this.FindRule(_rulename);
            return rlRuleBase != null && rlRuleBase.m_IsActive;
        }

        /// <summary>
        /// Corrects the name, then updates only the first matching rule in the first tool that has
        /// one; the same name in a later tool stays untouched. An unknown name is logged as an
        /// error and changes nothing.
        /// </summary>
        public void SetRuleAttribute(string _RuleName, bool _IsActive, bool _IsAutomatic = true)
        {
            this.CorrectOldNames(ref _RuleName);
            bool flag = false;
            foreach (RlToolBase current in this.m_ToolMgr.m_LTool)
            {
                flag = this.FindRuleInTool(current, _RuleName, _IsActive, _IsAutomatic);
                if (flag)
                {
                    break;
                }
            }
            if (!flag)
            {
                Debug.LogError("Level Data: invalid Rule name: " + _RuleName);
            }
        }

        /// <summary>
        /// Case-insensitive search through one tool; it stops at the first match and reports
        /// whether one was found.
        /// </summary>
        private bool FindRuleInTool(RlToolBase _Tool, string _RuleName, bool _IsActive, bool _IsAutomatic)
        {
            bool result = false;
            foreach (RlRuleBase current in _Tool.GetAllRules())
            {
                if (RlRuleMgr.EqualsStringIgnoreCase(current.m_Name, _RuleName))
                {
                    current.m_IsActive = _IsActive;
                    current.m_IsAutomatic = _IsAutomatic;
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Two nulls are equal and null never equals a string. Otherwise the comparison ignores
        /// case using the current culture, as string.Compare with ignoreCase true does.
        /// </summary>
        private static bool EqualsStringIgnoreCase(string s1, string s2)
        {
            if (s1 == null)
            {
                return s2 == null;
            }
            if (s2 == null)
            {
                return s1 == null;
            }
            return string.Compare(s1, s2, true) == 0;
        }

        public void DisableAll()
        {
            this.m_ToolMgr.DisableAll();
        }

        /// <summary>
        /// Inside the declaring class, assigning to the event replaces its whole invocation list,
        /// so exactly the given handler remains afterwards.
        /// </summary>
        public static void SetUpCardDrag(RlRuleMgr.VoidDelegate _fct)
        {
            RlRuleMgr.m_UpCardDrag = null;
            RlRuleMgr.m_UpCardDrag = _fct;
        }

        /// <summary>
        /// Applies level data in list order. If the same name appears twice, the later entry's
        /// flags overwrite the earlier ones.
        /// </summary>
        public void ApplyLRuleInfo(List<RlRuleMgr.RuleInfo> _LRuleInfo)
        {
            foreach (RlRuleMgr.RuleInfo current in _LRuleInfo)
            {
                this.SetRuleAttribute(current.m_Txt, current.m_Used, current.m_Auto);
            }
        }

        public void ComputeAvailability()
        {
            this.m_ToolMgr.ComputeAvailability();
        }

        public void ReceiveNoEvent()
        {
        }

        /// <summary>
        /// The tool manager gets the click first; rules are tried only if it does not consume it.
        /// Missed-click tracking is left to HandleClicWithRules.
        /// </summary>
        public void ReceiveClic(Evt _Evt, Card _Card)
        {
            if (this.m_ToolMgr.ReceiveClic(_Evt))
            {
                return;
            }
            this.HandleClicWithRules(_Evt, _Card, this.m_ToolMgr.m_CurrentTool.m_LRuleClic, "Clic");
        }

        public void ReceiveLongClic(Evt _Evt, Card _Card)
        {
            if (!this.m_ToolMgr.ReceiveClic(_Evt))
            {
                this.HandleClicWithRules(_Evt, _Card, this.m_ToolMgr.m_CurrentTool.m_LRuleLongClic, "LongClic");
            }
            // Reset so that a simple click coming next is not promoted to a double click.
            this.m_LastClicWasMissed = false;
        }

        public void ReceiveDoubleClic(Evt _Evt, Card _Card)
        {
            if (!this.m_ToolMgr.ReceiveClic(_Evt))
            {
                this.HandleClicWithRules(_Evt, _Card, this.m_ToolMgr.m_CurrentTool.m_LRuleDoubleClic, "DoubleClic");
            }
            this.m_LastClicWasMissed = false;
        }

        /// <summary>
        /// Order of checks: a blocked card ends the handling; then non-automatic mode intercepts
        /// the input; then the first executable rule in the list runs. For simple clicks only, a
        /// click that no rule takes is recorded for double-click detection.
        /// </summary>
        private void HandleClicWithRules(Evt _Evt, Card _Card, List<RlRuleBase> _LRules, string _ClicType)
        {
            if (_Card != null && _Card.m_InputCardBlocked)
            {
                return;
            }
            // In non-automatic mode only that rule is tried; any click it cannot execute counts as
            // a refusal, and the rule lists are never consulted.
            if (this.m_NonAutoRule != null)
            {
                if (this.m_NonAutoRule.CanExecute(_Evt, _Card))
                {
                    this.m_NonAutoRule.ExecuteClic(_Evt, _Card);
                    if (this.m_NonAutoRule.IsNonAutoFinished())
                    {
                        this.SetNonAutoMode(null);
                    }
                }
                else
                {
                    this.NonAutoRefuseAction(_Evt);
                }
                return;
            }
            RlRuleBase rlRuleBase = this.FindExecutableRule(_LRules, _Evt, _Card);
            if (rlRuleBase != null)
            {
                this.m_Logger.Debug("ExecuteRule For {1}: {0}", new object[]
                {
                    rlRuleBase.m_Name,
                    _ClicType
                });
                DebugManager.RegisterRuleExecute(rlRuleBase, _Evt, _ClicType);
                rlRuleBase.ExecuteClic(_Evt, _Card);
                // Puts the mouse controller's current event back to Waiting once a rule has
                // executed.
                LevelController.instance.mouseController.m_CurrentEvt.m_State = MouseController.State.Waiting;
                this.m_LastClicWasMissed = false;
            }
            else if (_ClicType == "Clic")
            {
                float time = this.m_LastMissedClic.m_Time;
                float time2 = _Evt.m_Time;
                Vector2 pos = this.m_LastMissedClic.m_Pos;
                Vector2 pos2 = _Evt.m_Pos;
                // Promotion to a double click. With a missed click at t=10.0 at (200,300) and a
                // new one at t=10.6 at (250,300), the gap is 0.6 < 1 and the distance is 50 < 100,
                // so the event is re-dispatched as a double click. At a distance of 120, the new
                // click simply becomes the last miss.
                if (time2 - time < 1f && Vector2.Distance(pos, pos2) < 100f && this.m_LastClicWasMissed)
                {
                    _Evt.m_Type = MouseController.Type.DoubleClic;
                    // The re-dispatch passes "DoubleClic", so it cannot recurse into this branch
                    // again.
                    this.HandleClicWithRules(_Evt, _Card, this.m_ToolMgr.m_CurrentTool.m_LRuleDoubleClic, "DoubleClic");
                    this.m_LastClicWasMissed = false;
                    return;
                }
                this.m_LastMissedClic.m_Pos = _Evt.m_Pos;
                this.m_LastMissedClic.m_Time = _Evt.m_Time;
                this.m_LastClicWasMissed = true;
            }
        }

        /// <summary>
        /// The list order is the priority: the first rule that is active and can execute wins.
        /// </summary>
        private RlRuleBase FindExecutableRule(List<RlRuleBase> _LRules, Evt _Evt, Card _Card)
        {
            foreach (RlRuleBase current in _LRules)
            {
                if (current.IsActive() && current.CanExecute(_Evt, _Card))
                {
                    return current;
                }
            }
            return null;
        }

        public void ReceiveDragStart(Evt _Evt, Card _Card)
        {
            if (_Card != null && _Card.m_InputCardBlocked)
            {
                return;
            }
            // Aborts any leftover drag rules and resets the state to Waiting before new rules are
            // gathered. Clearing m_CardDrag makes RememberCardDrag create a fresh clone.
            this.CleanStateDrag();
            this.m_CardDrag = null;
            if (this.m_NonAutoRule == null)
            {
                // Unlike clicks, every matching rule starts the drag and is recorded, not just the
                // first.
                foreach (RlRuleBase current in this.m_ToolMgr.m_CurrentTool.m_LRuleDrag)
                {
                    if (current.IsActive() && current.CanExecute(_Evt, _Card))
                    {
                        this.m_Logger.Debug("ExecuteRule For ExecuteDragStart: {0}", new object[]
                        {
                            current.m_Name
                        });
                        DebugManager.RegisterRuleExecute(current, _Evt, "ExecuteDragStart");
                        current.ExecuteDragStart(_Evt, _Card);
                        this.m_LRuleDragFound.Add(current);
                    }
                }
            }
            else
            {
                bool flag = false;
                if (this.m_NonAutoRule.CanExecute(_Evt, _Card))
                {
                    this.m_Logger.Debug("ExecuteRule For ExecuteDragStart: {0}", new object[]
                    {
                        this.m_NonAutoRule.m_Name
                    });
                    DebugManager.RegisterRuleExecute(this.m_NonAutoRule, _Evt, "ExecuteDragStart");
                    this.m_NonAutoRule.ExecuteDragStart(_Evt, _Card);
                    this.m_LRuleDragFound.Add(this.m_NonAutoRule);
                    flag = true;
                }
                // A refused drag returns before the state changes, so m_State stays Waiting as
                // CleanStateDrag left it.
                if (!flag)
                {
                    this.NonAutoRefuseAction(_Evt);
                    return;
                }
            }
            // Reached even when no rule matched: the state still becomes Draging, but
            // RememberCardDrag makes no clone for an empty rule list.
            this.RememberCardDrag(_Card);
            this.m_State = RlRuleMgr.State.Draging;
            this.m_SnappedRule = null;
            this.m_CardStartFromLeft = LevelFunc.CardIsOnLeftBoard(_Card);
            this.m_CardStartFromRight = LevelFunc.CardIsOnRightBoard(_Card);
            CardFuncBracket.GetInstance().ForceCursorReleasedMode();
        }

        /// <summary>
        /// Makes the floating clone only under the normal tool, with at least one drag rule found
        /// and a non-null card. Under other tools the clone is dropped.
        /// </summary>
        public void RememberCardDrag(Card _Card)
        {
            if (this.m_ToolMgr.m_CurrentTool != this.m_ToolMgr.m_ToolNormal)
            {
                this.m_CardDrag = null;
                return;
            }
            if (this.m_LRuleDragFound.Count > 0 && _Card != null)
            {
                if (_Card is CardElementString)
                {
                    CardElementString cardElementString = _Card as CardElementString;
                    // A "0" element directly inside an add group gets no clone.
                    if (cardElementString.m_StrValue == "0" && cardElementString.parent != null && cardElementString.parent is CardGroupAdd)
                    {
                        return;
                    }
                }
                // When called from ReceiveDragStart the clone was just cleared, so a new one is
                // made here; other callers keep an existing clone.
                if (this.m_CardDrag == null)
                {
                    this.m_CardDrag = _Card.CloneToCardDrag();
                }
                if (_Card != null)
                {
                    this.m_BoardCardDrag = _Card;
                }
            }
        }

        public void ReceiveDragMove(Evt _Evt)
        {
            Rect rectBoard = LevelController.instance.board.m_RectBoard1;
            Rect rectBoard2 = LevelController.instance.board.m_RectBoard2;
            // The clone is shown only if the drag began outside both board rects or has lasted
            // longer than the swipe limit, so a quick swipe on a board shows no clone. The
            // Contains check adds it only once, copying the board card's zoom and making the board
            // card phantom.
            if ((!rectBoard.Contains(_Evt.m_StartPos) && !rectBoard2.Contains(_Evt.m_StartPos)) || Time.time - _Evt.m_Time > MouseController.m_SwipeMaxDuration)
            {
                if (this.m_CardDrag != null && !LevelController.instance.m_LCardInde.Contains(this.m_CardDrag))
                {
                    this.m_CardDrag.m_ZL2 = this.m_BoardCardDrag.m_ZG2;
                    LevelController.instance.m_LCardInde.Add(this.m_CardDrag);
                    this.m_BoardCardDrag.SetPhantom(true);
                }
            }
            if (this.m_CardDrag != null)
            {
                Vector2 pos = _Evt.m_Pos;
                RlToolNormal rlToolNormal = this.m_ToolMgr.m_CurrentTool as RlToolNormal;
                // An active change-side rule lets the clone cross from one board to the other.
                bool flag = rlToolNormal != null && rlToolNormal.m_RuleChangeSide != null && rlToolNormal.m_RuleChangeSide.IsActive();
                Rect visibleCardRect = this.m_CardDrag.GetVisibleCardRect();
                float boardZoom = Board.GetBoardZoom(pos);
                // Smoothing factor capped at 1. At 60 fps deltaTime is about 0.0167, giving 0.067,
                // so each frame moves the zoom about 6.7% toward the board zoom; at deltaTime 0.25
                // or more it jumps there at once.
                float num = Time.deltaTime * 4f;
                if (num > 1f)
                {
                    num = 1f;
                }
                // Only groups and deck cards adapt their zoom, and y is copied from x so the
                // scaling stays uniform.
                if (this.m_CardDrag is CardGroup || LevelFunc.CardIsOnDeck(this.m_BoardCardDrag))
                {
                    this.m_CardDrag.m_ZL2.x = this.m_CardDrag.m_ZL2.x * (1f - num) + boardZoom * num;
                    this.m_CardDrag.m_ZL2.y = this.m_CardDrag.m_ZL2.x;
                    this.m_CardDrag.ComputeLocal();
                    this.m_CardDrag.m_ZG2 = this.m_CardDrag.m_ZL2;
                }
                visibleCardRect = this.m_CardDrag.GetVisibleCardRect();
                // Blocked when the pointer leaves the side the drag started on, tested with half
                // the clone's width as the margin.
                bool flag2 = this.m_CardStartFromLeft && !Board.m_Instance.IsInBoardLeft(pos, visibleCardRect.width / 2f);
                bool flag3 = this.m_CardStartFromRight && !Board.m_Instance.IsInBoardRight(pos, visibleCardRect.width / 2f);
                // While blocked, the clone keeps its last allowed position; the abort sound plays
                // only on the first blocked frame.
                if ((flag2 || flag3) && !flag)
                {
                    if (!this.m_IsBlocked)
                    {
                        AudioManager.PlayClip2D("Sons/SndEff_Abort4", 1f);
                    }
                    this.m_IsBlocked = true;
                }
                else
                {
                    // Centres the clone on the pointer.
                    this.m_CardDrag.m_WL2.x = pos.x - visibleCardRect.width / 2f;
                    this.m_CardDrag.m_WL2.y = pos.y - visibleCardRect.height / 2f;
                    this.m_IsBlocked = false;
                }
                this.m_CardDrag.ComputeGlobal(Vector2.one, Vector2.zero);
            }
            // Runs UpdateDragCard, which may switch the dragged card and call ReceiveDragStart.
            // This changes m_LRuleDragFound and m_State before the switch below reads them.
            if (RlRuleMgr.m_UpCardDrag != null)
            {
                RlRuleMgr.m_UpCardDrag(_Evt);
            }
            switch (this.m_State)
            {
                // Each found rule runs a first pass against one shared TargetInfo, whose DistMin
                // is seeded with the clone's x outside non-automatic mode. The last rule whose
                // first pass returns true becomes the snapped rule, and only it runs the second
                // pass, with the final target.
                case RlRuleMgr.State.Draging:
                    {
                        this.m_SnappedRule = null;
                        RlRuleBase.TargetInfo _Target = new RlRuleBase.TargetInfo();
                        if (this.m_NonAutoRule == null && this.m_CardDrag != null)
                        {
                            _Target.DistMin = this.m_CardDrag.m_WG2.x;
                        }
                        foreach (RlRuleBase current in this.m_LRuleDragFound)
                        {
                            // In non-automatic mode, only that rule takes part in snapping.
                            if (this.m_NonAutoRule == null || this.m_NonAutoRule == current)
                            {
                                this.m_Logger.Debug("ExecuteRule For ExecuteDragMove: {0}", new object[]
                                {
                                    current.m_Name
                                });
                                DebugManager.RegisterRuleExecute(current, _Evt, "ExecuteDragMove");
                                if (current.ExecuteDragMoveFirstPass(_Evt, ref _Target))
                                {
                                    this.m_SnappedRule = current;
                                }
                            }
                        }
                        if (this.m_SnappedRule != null)
                        {
                            this.m_SnappedRule.ExecuteDragMoveSecondPass(_Evt, _Target);
                            this.m_State = RlRuleMgr.State.Snaping;
                            AudioManager.PlayClip2D("Sons/SndEff_A_SnapDetected_snap", 0.3f);
                            return;
                        }
                        break;
                    }
                // Only the snapped rule handles the move. If that call cleared the snap, the state
                // returns to Draging and the next move searches again.
                case RlRuleMgr.State.Snaping:
                    this.m_Logger.Debug("ExecuteRule For ExecuteSnappingDragMove: {0}", new object[]
                    {
                        this.m_SnappedRule.m_Name
                    });
                    DebugManager.RegisterRuleExecute(this.m_SnappedRule, _Evt, "ExecuteSnappingDragMove");
                    this.m_SnappedRule.ExecuteSnappingDragMove(_Evt);
                    if (this.m_SnappedRule == null)
                    {
                        this.m_State = RlRuleMgr.State.Draging;
                        return;
                    }
                    break;
            }
        }

        /// <summary>
        /// Lets a drag climb to the parent card once the clone leaves the source card's zone, and
        /// step back down when the pointer returns over the card left behind.
        /// </summary>
        public void UpdateDragCard(Evt _Evt)
        {
            if (this.m_CardDrag is CardElementString && (this.m_CardDrag as CardElementString).m_Locked)
            {
                return;
            }
            if (this.m_CardDrag == null)
            {
                return;
            }
            // A board card whose absolute value does not compare as different from the zero card,
            // and which is not on the deck, ends the whole drag.
            if (this.m_BoardCardDrag != null && this.m_BoardCardDrag.CompareAbsoluteValue(CardPrototypeBank.m_CardZero) != Card.ComparedAbsoluteValue.DifferentValue && !LevelFunc.CardIsOnDeck(this.m_BoardCardDrag))
            {
                this.CleanStateDrag();
                this.CleanCardDrag();
                return;
            }
            if (this.m_BoardCardDrag == null)
            {
                return;
            }
            if (this.m_BoardCardDrag.CountLevel() < Card.m_BoardLevel)
            {
                return;
            }
            // The candidate is the parent when the parent sits deeper than board level, otherwise
            // the card itself.
            Card card = this.m_BoardCardDrag;
            if (this.m_BoardCardDrag.parent.CountLevel() > Card.m_BoardLevel)
            {
                card = this.m_BoardCardDrag.parent;
            }
            Rect rect = card.m_WG2;
            // The zone is the candidate's rect widened through ExpandRect by half a card size
            // times the board zoom, for example 40 with CardSize 80 at zoom 1.
            rect = GeometryUtility.ExpandRect(rect, AppStatusManager.CardSize / 2f * Board.GetBoardZoom(_Evt.m_Pos));
            bool flag = true;
            bool flag2 = false;
            Vector2 vector = (Vector2)Input.mousePosition;
            // Input.mousePosition has its origin at the bottom left, so y is flipped to match the
            // top-left GUI rects.
            vector.y = (float)Screen.height - vector.y;
            // flag2 is true when the pointer lies within the 1.35x zoomed rect of the top stacked
            // card, or of the current board card when the stack is empty.
            if (this.m_LPrecCardDrag.Count > 0)
            {
                if (GUIUtility.AdaptToScreenRect(GeometryUtility.ZoomRect(this.m_LPrecCardDrag[this.m_LPrecCardDrag.Count - 1].m_WG2, 1.35f), false).Contains(vector))
                {
                    flag2 = true;
                }
            }
            else if (GUIUtility.AdaptToScreenRect(GeometryUtility.ZoomRect(this.m_BoardCardDrag.m_WG2, 1.35f), false).Contains(vector))
            {
                flag2 = true;
            }
            Vector2[] array = new Vector2[4];
            array[0] = new Vector2(this.m_CardDrag.m_WG2.x, this.m_CardDrag.m_WG2.y);
            array[1] = new Vector2(this.m_CardDrag.m_WG2.x + this.m_CardDrag.m_WG2.width, this.m_CardDrag.m_WG2.y);
            array[2] = new Vector2(this.m_CardDrag.m_WG2.x, this.m_CardDrag.m_WG2.y + this.m_CardDrag.m_WG2.height);
            array[3] = new Vector2(this.m_CardDrag.m_WG2.x + this.m_CardDrag.m_WG2.width, this.m_CardDrag.m_WG2.y + this.m_CardDrag.m_WG2.height);
            // flag stays true only when none of the clone's four corners lies inside the zone,
            // meaning the clone has left it.
            for (int num = 0; num < 4; num++)
            {
                if (rect.Contains(array[num]))
                {
                    flag = false;
                }
            }
            // Being back over the reference card cancels a climb.
            if (flag2 && flag)
            {
                flag = false;
            }
            // Climbing. The guard below ensures card is the parent here. The current card is
            // pushed and un-phantomed, the old clone is hidden, and the drag restarts on the
            // parent through ReceiveDragStart, so its drag rules are gathered again.
            if (flag && (this.m_LPrecCardDrag.Count == 0 || this.m_BoardCardDrag != this.m_LPrecCardDrag[this.m_LPrecCardDrag.Count - 1]))
            {
                if (this.m_BoardCardDrag.parent.CountLevel() <= Card.m_BoardLevel)
                {
                    return;
                }
                this.m_LPrecCardDrag.Add(this.m_BoardCardDrag);
                this.m_BoardCardDrag.SetPhantom(false);
                LevelController.instance.m_LCardInde.Remove(this.m_CardDrag);
                this.m_CardDrag = card.CloneToCardDrag();
                this.m_BoardCardDrag = card;
                this.ReceiveDragStart(_Evt, this.m_BoardCardDrag);
            }
            // Stepping back. The top stacked card becomes the dragged card again, its drag
            // restarts, and it is popped from the stack.
            if (flag2 && this.m_LPrecCardDrag.Count > 0)
            {
                Card card2 = this.m_LPrecCardDrag[this.m_LPrecCardDrag.Count - 1];
                if (card2 != null)
                {
                    this.m_BoardCardDrag.SetPhantom(false);
                    LevelController.instance.m_LCardInde.Remove(this.m_CardDrag);
                    this.m_CardDrag = card2.CloneToCardDrag();
                    this.m_BoardCardDrag = card2;
                    this.ReceiveDragStart(_Evt, this.m_BoardCardDrag);
                    this.m_LPrecCardDrag.Remove(this.m_LPrecCardDrag[this.m_LPrecCardDrag.Count - 1]);
                }
            }
        }

        public void ReceiveDragEnd(Evt _Evt, Card _Card)
        {
            // The tool manager also sees the release, but its result does not stop the rule
            // handling.
            this.m_LastClicWasMissed = false;
            this.m_ToolMgr.ReceiveClic(_Evt);
            // Still Waiting at release, for example after a refused start: drag start is retried
            // from the start position with the nearest card within half a card size. If it is
            // refused again, the state stays Waiting and the switch does nothing.
            if (this.m_State == RlRuleMgr.State.Waiting)
            {
                Evt evt = _Evt.Clone();
                evt.m_MousePos = _Evt.m_MouseStartPos;
                evt.m_Pos = _Evt.m_StartPos;
                Card card = LevelController.instance.FindNearestCardAtPos(_Evt.m_StartPos, AppStatusManager.CardSize / 2f);
                this.ReceiveDragStart(evt, card);
            }
            // A final move at the release position, so snapping reflects where the pointer ended.
            this.ReceiveDragMove(_Evt);
            switch (this.m_State)
            {
                case RlRuleMgr.State.Draging:
                    // In non-automatic mode that rule alone judges the drop; a false result counts
                    // as a refusal. Both paths clean up.
                    if (this.m_NonAutoRule != null)
                    {
                        if (this.m_NonAutoRule.ExecuteNonAutoDragEnd(_Evt, _Card))
                        {
                            this.m_Logger.Debug("ExecuteRule For ExecuteNonAutoDragEnd: {0}", new object[]
                            {
                                this.m_NonAutoRule.m_Name
                            });
                            DebugManager.RegisterRuleExecute(this.m_NonAutoRule, _Evt, "ExecuteNonAutoDragEnd");
                            if (this.m_NonAutoRule.IsNonAutoFinished())
                            {
                                this.SetNonAutoMode(null);
                            }
                        }
                        else
                        {
                            this.NonAutoRefuseAction(_Evt);
                        }
                        this.CleanStateDrag();
                        this.CleanCardDrag();
                    }
                    else
                    {
                        bool flag = false;
                        // The first rule whose ExecuteDragEnd returns true ends the drag, and the
                        // remaining rules are skipped.
                        foreach (RlRuleBase current in this.m_LRuleDragFound)
                        {
                            this.m_Logger.Debug("ExecuteRule For DragEnd: {0}", new object[]
                            {
                                current.m_Name
                            });
                            DebugManager.RegisterRuleExecute(current, _Evt, "ExecuteDragEnd");
                            if (current.ExecuteDragEnd(_Evt, _Card))
                            {
                                flag = true;
                                this.CleanStateDrag();
                                this.CleanCardDrag();
                                break;
                            }
                        }
                        // No rule took the drop and the clone was visible, so a copy is animated
                        // back. The duration argument scales with distance: 400 units gives 1.0.
                        // The series makes the board card phantom, moves the copy toward the board
                        // card's global position and zoom, removes the copy and restores the board
                        // card.
                        if (!flag && this.m_CardDrag != null && LevelController.instance.m_LCardInde.Contains(this.m_CardDrag))
                        {
                            Card card = this.m_CardDrag.CloneToCardDrag();
                            LevelController.instance.m_LCardInde.Add(card);
                            float b = Vector2.Distance(this.m_BoardCardDrag.GetGlobalPos(), new Vector2(this.m_CardDrag.m_WL2.x, this.m_CardDrag.m_WL2.y));
                            ActionSerie actionSerie = new ActionSerie();
                            ActionCardZoom action = new ActionCardZoom(card, this.m_BoardCardDrag.GetGlobalPos(), this.m_BoardCardDrag.m_ZG2, b * 0.0025f);
                            ActionCardDelegate ActionCustom = new ActionCardDelegate(this.m_BoardCardDrag);
                            ActionCustom.StartActionEvent += delegate
                            {
                                ActionCustom.m_Card.SetPhantom(true);
                            };
                            ActionCardDelegate ActionCustom2 = new ActionCardDelegate(card);
                            ActionCustom2.StartActionEvent += delegate
                            {
                                LevelController.instance.m_LCardInde.Remove(ActionCustom2.m_Card);
                            };
                            ActionCardDelegate ActionCustom3 = new ActionCardDelegate(this.m_BoardCardDrag);
                            ActionCustom3.StartActionEvent += delegate
                            {
                                ActionCustom3.m_Card.SetPhantom(false);
                            };
                            actionSerie.AddAction(ActionCustom);
                            actionSerie.AddAction(action);
                            actionSerie.AddAction(ActionCustom2);
                            actionSerie.AddAction(ActionCustom3);
                            // Cleanup runs before the series is queued. The delegates capture
                            // their own ActionCardDelegate objects, not the fields cleared here,
                            // so they still reach the right cards.
                            this.CleanStateDrag();
                            this.CleanCardDrag();
                            ScPlayBase.m_CurrentScene.actionManager.Add(actionSerie);
                        }
                        else
                        {
                            this.CleanStateDrag();
                            this.CleanCardDrag();
                        }
                    }
                    break;
                // In non-automatic mode, a snap owned by any other rule is refused; otherwise the
                // rule decides, and a false result is also refused.
                case RlRuleMgr.State.Snaping:
                    if (this.m_NonAutoRule != null)
                    {
                        if (this.m_SnappedRule != this.m_NonAutoRule)
                        {
                            this.NonAutoRefuseAction(_Evt);
                        }
                        else if (this.m_NonAutoRule.ExecuteNonAutoSnappingDragEnd(_Evt, _Card))
                        {
                            this.m_Logger.Debug("ExecuteRule For ExecuteNonAutoSnappingDragEnd: {0}", new object[]
                            {
                                this.m_NonAutoRule.m_Name
                            });
                            DebugManager.RegisterRuleExecute(this.m_NonAutoRule, _Evt, "ExecuteNonAutoSnappingDragEnd");
                            if (this.m_NonAutoRule.IsNonAutoFinished())
                            {
                                this.SetNonAutoMode(null);
                            }
                        }
                        else
                        {
                            this.NonAutoRefuseAction(_Evt);
                        }
                    }
                    else
                    {
                        // Rules that accept a swipe get ExecuteDragEnd first. Only if none returns
                        // true does the snapped rule complete its snap.
                        bool flag2 = false;
                        foreach (RlRuleBase current2 in this.m_LRuleDragFound)
                        {
                            if (current2.AcceptSwipe())
                            {
                                this.m_Logger.Debug("ExecuteRule For ExecuteSnappingDragEnd: {0}", new object[]
                                {
                                    current2.m_Name
                                });
                                DebugManager.RegisterRuleExecute(current2, _Evt, "ExecuteSnappingDragEnd");
                                if (current2.ExecuteDragEnd(_Evt, _Card))
                                {
                                    flag2 = true;
                                    break;
                                }
                            }
                        }
                        if (!flag2)
                        {
                            this.m_Logger.Debug("ExecuteRule For ExecuteSnappingDragEnd: {0}", new object[]
                            {
                                this.m_SnappedRule.m_Name
                            });
                            DebugManager.RegisterRuleExecute(this.m_SnappedRule, _Evt, "ExecuteSnappingDragEnd");
                            this.m_SnappedRule.ExecuteSnappingDragEnd(_Evt, _Card);
                        }
                    }
                    this.CleanStateDrag();
                    this.CleanCardDrag();
                    break;
            }
        }

        /// <summary>
        /// Does not touch m_LCardInde, so CleanStateDrag must run first while m_CardDrag is still
        /// set; every call pair in this class keeps that order.
        /// </summary>
        public void CleanCardDrag()
        {
            this.m_CardDrag = null;
            this.m_lRootRect.Clear();
            if (this.m_BoardCardDrag != null)
            {
                this.m_BoardCardDrag.SetPhantom(false);
                this.m_BoardCardDrag = null;
            }
            this.m_LPrecCardDrag.Clear();
        }

        /// <summary>
        /// The non-automatic rule is not aborted here, so it survives from drag to drag; the
        /// snapped rule gets NonAutoAbortDrag instead. The state returns to Waiting, and the
        /// equation line is un-phantomed unless m_KeepPhantomCards is set.
        /// </summary>
        public void CleanStateDrag()
        {
            RlSnapMgr.StopSnap();
            foreach (RlRuleBase current in this.m_LRuleDragFound)
            {
                if (this.m_NonAutoRule != current)
                {
                    current.Abort();
                }
            }
            this.m_LRuleDragFound.Clear();
            if (this.m_CardDrag != null)
            {
                LevelController.instance.m_LCardInde.Remove(this.m_CardDrag);
            }
            if (this.m_SnappedRule != null)
            {
                this.m_SnappedRule.NonAutoAbortDrag();
                this.m_SnappedRule = null;
            }
            this.m_State = RlRuleMgr.State.Waiting;
            CardLine eqtLine = LevelController.instance.GetEqtLine();
            if (eqtLine != null && !this.m_KeepPhantomCards)
            {
                eqtLine.SetPhantom(false);
            }
        }

        /// <summary>
        /// Aborts the previous rule, resets the error count and clears the new rule's finished
        /// flag. Passing null ends non-automatic mode.
        /// </summary>
        public void SetNonAutoMode(RlRuleBase _NonAutoRule)
        {
            if (this.m_NonAutoRule != null)
            {
                this.m_NonAutoRule.Abort();
            }
            this.m_NonAutoRule = _NonAutoRule;
            this.m_NonAutoNbError = 0;
            if (this.m_NonAutoRule != null)
            {
                this.m_NonAutoRule.m_IsNonAutoFinished = false;
            }
        }

        /// <summary>
        /// Counts the refusal, plays the abort sound and shows feedback. Deck rules get one warning
        /// animation at the deck's top edge, offset from the card waiting to leave the deck, and
        /// earlier warnings are removed first. Other rules get a red puff centred on the pointer.
        /// </summary>
        public void NonAutoRefuseAction(Evt _Evt)
        {
            this.m_NonAutoNbError++;
            AudioManager.PlayClip2D("Sons/SndEff_Abort", 1f);
            if (this.m_NonAutoRule is RlRuleDeckToAdd || this.m_NonAutoRule is RlRuleDeckToMultOrDiv)
            {
                Card card = null;
                RlRuleDeckToAdd rlRuleDeckToAdd = this.m_NonAutoRule as RlRuleDeckToAdd;
                if (rlRuleDeckToAdd != null)
                {
                    card = rlRuleDeckToAdd.m_DeckCardWantsToGo.m_Card;
                }
                else
                {
                    card = (this.m_NonAutoRule as RlRuleDeckToMultOrDiv).m_DeckCardWantsToGo.m_Card;
                }
                if (card != null)
                {
                    Vector2 v = new Vector2(AppStatusManager.CardSize * 1.2f, AppStatusManager.CardSize * 2f);
                    float y = LevelController.instance.board.m_RectDeck.y;
                    ActionAnimWarning action = new ActionAnimWarning(new Vector2(card.m_WG2.x, y) - v, Vector2.one, 1f, Color.white);
                    LevelController.instance.root.actionManager.Remove(typeof(ActionAnimWarning));
                    LevelController.instance.root.actionManager.Add(action);
                }
            }
            else
            {
                Vector2 v2 = new Vector2(AppStatusManager.CardSize / 2f, AppStatusManager.CardSize / 2f);
                ActionAnimPouf action2 = new ActionAnimPouf(_Evt.m_Pos - v2, AppStatusManager.GetCardZoomVector(), 0.5f, Color.red);
                LevelController.instance.root.actionManager.Add(action2);
            }
            // Once the count equals NonAutoMaxError, the solution is shown and the mode ends.
            if (this.m_NonAutoNbError == RlRuleMgr.NonAutoMaxError)
            {
                this.NonAutoShowAction();
            }
        }

        /// <summary>
        /// ShowSolution must run before SetNonAutoMode(null), which aborts the rule and clears the
        /// reference.
        /// </summary>
        public void NonAutoShowAction()
        {
            this.m_NonAutoRule.ShowSolution();
            this.SetNonAutoMode(null);
        }

        public bool IsInsideNonAutoState()
        {
            return this.m_NonAutoRule != null;
        }

        private void GUIDrawTarget()
        {
            if (this.m_NonAutoRule != null)
            {
                this.m_NonAutoRule.GUIDrawGauffre();
            }
        }

        /// <summary>
        /// With no snapped rule, the snap effect is hidden.
        /// </summary>
        private void GUIDrawSnap()
        {
            if (this.m_SnappedRule != null)
            {
                this.m_SnappedRule.GUIDrawSnap();
                return;
            }
            RlSnapMgr.m_SnapFx.ShowFx(false);
        }

        /// <summary>
        /// Draw order is the non-automatic target, the snap, the tools, and then the debug rects on
        /// top.
        /// </summary>
        public void GUIShow()
        {
            this.GUIDrawTarget();
            this.GUIDrawSnap();
            this.m_ToolMgr.GUIDraw();
            for (int i = 0; i < this.m_lRootRect.Count; i++)
            {
                // Even indices use one texture and odd indices the other, so neighbouring rects
                // can be told apart.
                if (i % 2 == 0)
                {
                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(this.m_lRootRect[i], false), Resources.Load("Images/Fx/DebugRect") as Texture2D);
                }
                else
                {
                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(this.m_lRootRect[i], false), Resources.Load("Images/Fx/DebugRect2") as Texture2D);
                }
            }
        }

        /// <summary>
        /// Appends to the caller's list: first the tool rects, then each current-tool rule's rects
        /// for click, long-click, double-click and drag lists, in that order. Duplicates are kept.
        /// </summary>
        public void GetLEventRect(ref List<Rect> _LR)
        {
            List<Rect> lToolRect = this.m_ToolMgr.GetLToolRect();
            _LR.AddRange(lToolRect);
            for (int i = 0; i < this.m_ToolMgr.m_CurrentTool.m_LRuleClic.Count; i++)
            {
                this.m_ToolMgr.m_CurrentTool.m_LRuleClic[i].GetLEventRect(ref _LR);
            }
            for (int i = 0; i < this.m_ToolMgr.m_CurrentTool.m_LRuleLongClic.Count; i++)
            {
                this.m_ToolMgr.m_CurrentTool.m_LRuleLongClic[i].GetLEventRect(ref _LR);
            }
            for (int i = 0; i < this.m_ToolMgr.m_CurrentTool.m_LRuleDoubleClic.Count; i++)
            {
                this.m_ToolMgr.m_CurrentTool.m_LRuleDoubleClic[i].GetLEventRect(ref _LR);
            }
            for (int i = 0; i < this.m_ToolMgr.m_CurrentTool.m_LRuleDrag.Count; i++)
            {
                this.m_ToolMgr.m_CurrentTool.m_LRuleDrag[i].GetLEventRect(ref _LR);
            }
        }

        public void AddOneLine()
        {
            CardGroupDeck.m_Inst.AddOneLine();
        }

        /// <summary>
        /// Leaves non-automatic mode first, so its rule is aborted before the deck undoes.
        /// </summary>
        public void DoUndo()
        {
            this.SetNonAutoMode(null);
            CardGroupDeck.m_Inst.DoUndo();
        }

        /// <summary>
        /// Static drag-update event. SetUpCardDrag leaves a single handler on it, and
        /// ReceiveDragMove raises it on each move.
        /// </summary>
        public static event VoidDelegate m_UpCardDrag;

        public enum State
        {
            Waiting,
            Draging,
            Snaping
        }

        /// <summary>
        /// One level-data entry: m_Txt is the rule name, which may be a replaced one, m_Used sets
        /// whether it is active and m_Auto whether it is automatic.
        /// </summary>
        public class RuleInfo
        {
            public string m_Txt;

            public bool m_Used;

            public bool m_Auto;

            public RuleInfo()
            {
            }

            public RuleInfo(string _Txt, bool _Used, bool _Auto)
            {
                this.m_Txt = _Txt;
                this.m_Used = _Used;
                this.m_Auto = _Auto;
            }
        }

        public delegate void VoidDelegate(Evt _Evt);
    }
}
