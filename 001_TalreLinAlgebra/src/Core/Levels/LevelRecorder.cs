/*
 * Records mouse input while a level is played, saves it as JSON, and replays it as a guided
 * demonstration. LevelRecorder samples the shared MouseController on each Update while recording
 * and keeps a sample only when it differs enough from the last one, storing its times relative to
 * the recording start. Load and Load_LL turn JSON back into InputInfo lists and scale their
 * positions to the current screen. InputInfoReader converts such a list into MouseController
 * events on the replay clock and hands them to the LevelController as they come due. It also draws
 * the hand cursor and the play/pause and stop buttons, then offers a replay popup at the end.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
namespace TalreLin.Algebra.Core.Levels
{
    public class LevelRecorder
    {

        public Texture2D m_TxtRecord0;
        public Texture2D m_TxtRecord1;
        public Rect m_RctRecordTxt;
        public MouseController mouseController;
        public List<InputInfo> m_LInputInfo;

        public enum RecordState
        {
            STOP,RECORDING
        }

        /// <summary>
        /// STOP by default. Update samples input only while this is RECORDING.
        /// </summary>
        public RecordState m_State;
        /// <summary>
        /// Time.time at StartRecord. Each stored sample has this subtracted so that it begins near
        /// zero.
        /// </summary>
        private float m_TimeStart;
        public LevelRecorder(MouseController mouseController)
        {
            this.mouseController = mouseController;
            m_LInputInfo = new List<InputInfo>();
            m_TxtRecord0 = (Texture2D)Resources.Load("Images/Fx/Recording0");
            m_TxtRecord1 = (Texture2D)Resources.Load("Images/Fx/Recording1");
            m_RctRecordTxt = new Rect(50,50,128,64);
        }

        /// <summary>
        /// Meant to be called once per frame. Each call is one chance to keep a sample.
        /// </summary>
        public void Update()
        {
            if (m_State == RecordState.RECORDING)
            {
                Record();
            }
        }

        public void StartRecord()
        {
            m_TimeStart = Time.time;
            m_State = RecordState.RECORDING;
            m_LInputInfo.Clear();
            // The list has just been cleared, so this first sample is always kept and marks
            // relative time of about zero.
            Record();
        }

        public void StopRecord()
        {
            m_State = RecordState.STOP;
        }


        /// <summary>
        /// Takes a snapshot of the controller's current event and keeps it if any test passes,
        /// checked in order. The list is empty; more than 0.05 s has passed since the last kept
        /// sample; the event is neither a drag move nor waiting; its type differs from the last
        /// sample; or it is a click that emits. So drag moves and idle frames are thinned to about
        /// one every 0.05 s, and everything else is kept each frame.
        /// </summary>
        public void Record()
        {
            InputInfo _InfPt = new InputInfo(mouseController);
            bool _NeedToRecord = false;
            // An empty list must be handled first, because the later tests read the last element.
            if (m_LInputInfo.Count == 0)
            {
                _NeedToRecord = true;
            }
            if (_NeedToRecord == false)
            {
                // Stored record times are already relative, so the new absolute time also has the
                // start subtracted. Example: start 10.0, last stored 0.20, now 10.30 gives 10.30 -
                // 10.0 - 0.20 = 0.10 > 0.05, so the sample is kept.
                _NeedToRecord = _InfPt.m_RecordTime - m_TimeStart - m_LInputInfo[m_LInputInfo.Count - 1].m_RecordTime > 0.05f;
            }

            if (_NeedToRecord == false)
            {
                _NeedToRecord = _InfPt.m_Type != MouseController.Type.DragMove && _InfPt.m_State != MouseController.State.Waiting;
            }
            if (_NeedToRecord == false)
            {
                if (_InfPt.m_Type != m_LInputInfo[m_LInputInfo.Count - 1].m_Type)
                {
                    _NeedToRecord = true;
                }
                else
                {
                    if (_InfPt.m_Type == MouseController.Type.Clic)
                    {
                        if (_InfPt.m_DoEmit == true)
                        {
                            _NeedToRecord = true;
                        }
                    }
                }
            }


            if (_NeedToRecord == true)
            {
                // Both times are made relative to the start, which InputInfoReader.Init undoes by
                // adding the replay's Time.time.
                _InfPt.m_Time = _InfPt.m_Time - m_TimeStart;
                _InfPt.m_RecordTime = _InfPt.m_RecordTime - m_TimeStart;
                m_LInputInfo.Add(_InfPt);
            }

        }

        public void OnGUI()
        {
            if (m_State == RecordState.RECORDING)
            {
                // Alternates the two textures as the sine changes sign, each shown for about 0.63
                // s (period 2π/5 ≈ 1.26 s).
                if (Mathf.Sin(Time.time * 5) > 0)
                {
                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_RctRecordTxt, false), m_TxtRecord0);
                }
                else
                {
                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_RctRecordTxt, false), m_TxtRecord1);
                }
            }
        }

        /// <summary>
        /// Replays a recorded list. m_LIn If and m_LEvt are parallel lists in the same order, and
        /// m_CurrentIndex points at the next event not yet delivered. Read must be called
        /// repeatedly, and its return value becomes levelController.m_ReadMode.
        /// </summary>
        public class InputInfoReader
        {
            private List<InputInfo> m_LInIf;
            private List<MouseController.Evt> m_LEvt;
            public int m_CurrentIndex;
            public LevelController levelController;
            public float m_PauseTimeStamp;
            public float StartDecal;
            //Button
            public Texture2D m_TxtPlay = (Texture2D)Resources.Load("Images/HUD/play");
            public Texture2D m_TxtPause = (Texture2D)Resources.Load("Images/HUD/pause");
            public Texture2D m_TxtStop = (Texture2D)Resources.Load("Images/HUD/stop");
            /// <summary>
            /// Seconds the end-of-replay series waits before showing the replay popup.
            /// </summary>
            public float m_TempoTime = 2f;
            public Texture2D m_TxtHandDrag = (Texture2D)Resources.Load("Images/Tutorial/HandDrag");
            public Texture2D m_TxtHandClic = (Texture2D)Resources.Load("Images/Tutorial/HandClick");
            public Texture2D m_TxtHand = (Texture2D)Resources.Load("Images/Tutorial/HandPoint");
            public bool m_ShowCursor;
            public bool m_IsOnPause;
            public DBButton m_BtPlayPause;
            public DBButton m_BtStop;
            //Solution tester
            public static bool m_SolutionTester;
            public delegate void VoidFunc();
            public event VoidFunc m_StopEvent;
            public ActionPopupSolution m_ActionPopUpReplay;
            /// <summary>
            /// Set only in solution-tester mode, when Read reaches the end of the events.
            /// </summary>
            public bool m_HasFinishDemo;
            public InputInfoReader(LevelController _lvlinst)
            {
                levelController = _lvlinst;
                m_IsOnPause = false;

                //Set Button.
                m_BtPlayPause = new DBButton("PlayPause", new Vector2(0.93f,0.05f), new Vector2(m_TxtPlay.width, m_TxtPlay.height),m_TxtPause, null, null);
                m_BtPlayPause.m_BtPixelInset.x -= m_TxtPlay.width;
                // Self drawing is off because OnGUI below draws both buttons, and only while the
                // hand cursor is shown.
                m_BtPlayPause.m_SelfDraw = false;
                m_BtPlayPause.InputDown += Pause;
                // Multicast handlers run in the order they were added, so Pause has already
                // flipped m_IsOnPause when this picks the texture. The play icon shows while
                // paused and the pause icon while running.
                m_BtPlayPause.InputDown += delegate()
               {
                   if (m_IsOnPause)
                   {
                       m_BtPlayPause.m_Texture = m_TxtPlay;
                   }
                   else
                   {
                       m_BtPlayPause.m_Texture = m_TxtPause;
                   }
               };

                m_BtStop = new DBButton("Stop", new Vector2(0.93f, 0.05f), new Vector2(m_TxtStop.width, m_TxtStop.height), m_TxtStop, null, null);
                m_BtStop.m_SelfDraw = false;
                m_BtStop.InputDown += Stop;
                // The buttons stay inactive until Start succeeds.
                m_BtPlayPause.m_Activated = false;
                m_BtStop.m_Activated = false;
                // Any buttons already registered under these names are removed first, so a new
                // reader does not register the same button twice.
                ButtonManager.Instance.RemoveButton(m_BtPlayPause.m_BtName);
                ButtonManager.Instance.RemoveButton(m_BtStop.m_BtName);
                ButtonManager.Instance.ClearCache();
                ButtonManager.Instance.AddButton(m_BtPlayPause);
                ButtonManager.Instance.AddButton(m_BtStop);
                m_ActionPopUpReplay = null;
            }
            
            /// <summary>
            /// Returns false and stops the replay if no recording was found. Otherwise it builds
            /// the timed events, delivers whatever is already due through the first Read, and
            /// activates the buttons. It then restarts the equation line from a clone of the level
            /// prototype's line.
            /// </summary>
            public bool Start(List<InputInfo> _LInIf)
            {
                if (_LInIf != null)
                {
                    m_LInIf = _LInIf;
                    Init(m_LInIf);
                    m_CurrentIndex = 0;
                    levelController.m_ReadMode = Read();
                    m_BtPlayPause.m_Activated = true;
                    m_BtStop.m_Activated = true;
                    m_BtPlayPause.m_Texture = m_TxtPause;
                    levelController.m_EqtLineList.Start((CardLine)levelController.levelPrototype.m_EqtLine.Clone());

                    return true;
                }
                else
                {
                    Stop();
                    return false;
                }
            }

            /// <summary>
            /// Moves each recorded relative time onto the replay clock. Example: a sample at 1.5 s,
            /// with Init called at Time.time 20.0, becomes due at 21.5.
            /// </summary>
            public void Init(List<InputInfo> _LInIf)
            {
                m_LEvt = new List<MouseController.Evt>();
                for (int i = 0; i < _LInIf.Count; i++)
                {
                    m_LEvt.Add(InputInfo.ToEvt(_LInIf[i]));
                    m_LEvt[m_LEvt.Count - 1].m_Time += Time.time;
                    m_LEvt[m_LEvt.Count - 1].m_RecordTime += Time.time;
                }
            }
            /// <summary>
            /// Builds the resource path of the record for the current help level, for example
            /// "LevelDB2/Records/Ch03-Lvl5". The zero-based chapter id is incremented and padded to
            /// two digits (2 → "03", 11 → "12"). The level index is not padded. The root must be a
            /// ScPlayHelp, or the cast throws.
            /// </summary>
            public bool InitFromLvlScPlayHelp()
            {
                string _ChapterString = (ChapterManager.instance.currentChapterId + 1).ToString();
                if (_ChapterString.Length == 1)
                {
                    _ChapterString = "0" + _ChapterString;
                }
                string _LvlNumberString =  "Ch" 
                    + _ChapterString
                    +"-Lvl"
                    + ((ScPlayHelp)levelController.root).m_CurrentLevelIntIdx.ToString();
                string _FolderName = levelController.levelBundleManager.GetCurrentLevelBundleKey();
				// Two bundle keys map to differently named folders. Any other key is used as the
				// folder name unchanged.
				switch (_FolderName)
				{
					case "AppDB2": _FolderName = "LevelDB2"; break;
					case "Practice": _FolderName = "LevelPractice"; break;
				}
                string _Path = _FolderName + "/Records/" + _LvlNumberString;
                // Load reads from Resources and returns null for a missing file, which reaches the
                // null branch of Start.
                return Start(levelController.m_Recoder.Load(_Path,false));
            }
            /// <summary>
            /// Restarts the level first and then starts reading from index 0 again, so the replay
            /// runs on a fresh level. The reader used is levelController.m_Reader, which receives
            /// this reader's list.
            /// </summary>
            public void ReStart() 
            {
                levelController.root.ScRestartLevel();
                levelController.m_Reader.m_LInIf = m_LInIf;
                levelController.m_Reader.m_CurrentIndex = 0;
                levelController.m_Reader.m_ActionPopUpReplay = null;
                levelController.m_Reader.Start(levelController.m_Reader.m_LInIf);
                levelController.PatchCardPosition(levelController.GetEqtLine());
            }

            /// <summary>
            /// Toggles pause. On resume, every event not yet delivered is moved later by the time
            /// spent paused. Example: paused at 25.0 and resumed at 28.0, so an event due at 26.0
            /// becomes due at 29.0.
            /// </summary>
            public void Pause()
            {
                m_IsOnPause = !m_IsOnPause;
                if (m_IsOnPause)
                {
                    m_PauseTimeStamp = Time.time;
                }
                else
                {
                    //calcul pause;
                    float _PauseTime = Time.time - m_PauseTimeStamp;
                    for (int i = m_CurrentIndex; i < m_LEvt.Count; i++)
                    {
                        m_LEvt[i].m_RecordTime += _PauseTime;
                        m_LEvt[i].m_Time += _PauseTime;
                    }
                }
            }

            /// <summary>
            /// Runs StopRead, fires m_StopEvent, and clears all buttons only when the current scene
            /// is a help scene. It then restarts the level.
            /// </summary>
            public void Stop()
            {
                StopRead();

                if (m_StopEvent != null)
                {
                    m_StopEvent();
                }
                if (ScPlayBase.m_CurrentScene as ScPlayHelp != null)
                {
                    ButtonManager.Instance.ClearAllButtons();
                }
                ButtonManager.Instance.ClearCache();
                levelController.root.ScRestartLevel();
            }

            /// <summary>
            /// Resets every replay flag, including the static m_IsShowingSolution and
            /// forceIpadScreen, and asks the screen manager to detect the resolution again.
            /// </summary>
            public void StopRead()
            {
                levelController.m_ReadMode = false;
                m_BtPlayPause.m_Activated = false;
                m_BtStop.m_Activated = false;
                m_IsOnPause = false;
                m_ActionPopUpReplay = null;
                ScPlayHelp.m_IsShowingSolution = false;
                ScreenManager.forceIpadScreen = false;
                ScreenManager.instance.DetectResolution();
            }
            public bool ReadIsFinished()
            {
                return m_CurrentIndex >= m_LEvt.Count;
            }

            public bool Read()
            {
                // Index equal to Count means the events are finished and the end-of-replay path
                // runs. Index above Count stops the replay and returns false, which ends read
                // mode.
                if (m_CurrentIndex <= m_LEvt.Count)
                {
                    // While paused, or once the end popup exists, nothing happens, but read mode
                    // stays on.
                    if (m_IsOnPause == false && m_ActionPopUpReplay == null)
                    {
                        if (m_CurrentIndex >= m_LEvt.Count)
                        {
                            m_ShowCursor = false;

                            if (!m_SolutionTester)
                            {

                                //add an action
                                ActionSerie _AcSer = new ActionSerie();
                                _AcSer.AddAction(new ActionWait(m_TempoTime));
                                m_ActionPopUpReplay = new ActionPopupSolution(TextManager.Instance.Get("Solution.Replay"), delegate ()
                                {
                                    ReStart();

                                }, delegate ()
                                {

                                    Stop();

                                });
                                _AcSer.AddAction(m_ActionPopUpReplay);
                                levelController.root.actionManager.Add(_AcSer);
                                m_BtPlayPause.m_Activated = false;
                                m_BtStop.m_Activated = false;
                            }
                            else
                            {
                                m_HasFinishDemo = (true);
                            }
                        }
                        else
                        {
                            MouseController.Evt _Evt = m_LEvt[m_CurrentIndex];
                            // Catches up after a slow frame. The index advances past an event only
                            // when that event is due, does not emit, and the next event is also
                            // due. An emitting event is therefore never skipped and is always
                            // delivered.
                            while (m_CurrentIndex + 1 < m_LEvt.Count)
                            {
                                if (Time.time > _Evt.m_RecordTime && m_LInIf[m_CurrentIndex].m_DoEmit == false && Time.time > m_LEvt[m_CurrentIndex + 1].m_RecordTime)
                                {
                                    m_CurrentIndex++;
                                    _Evt = m_LEvt[m_CurrentIndex];
                                }
                                else
                                {
                                    break;
                                }
                            }
                            // Delivers at most one event per call. After delivery the index points
                            // at the next event, which is the one OnGUI draws.
                            if (Time.time >= _Evt.m_RecordTime)
                            {
                                if (_Evt.m_Type == MouseController.Type.DragStart)
                                {
                                    // The first event of a drag is re-timed to now, and every
                                    // later event is moved by the same lateness. This keeps the
                                    // drag's spacing intact.
                                    ResetTime();
                                }
                                levelController.UpdateWaiting_LL(_Evt, m_LInIf[m_CurrentIndex].m_DoEmit);
                                m_ShowCursor = true;
                                m_CurrentIndex++;
                            }
                        }
                    }
                    return true;
                }
                else
                {
                    Stop();
                    return false;
                }
            }

            /// <summary>
            /// Sets the current event to now and moves later record times later by how late it
            /// was. Example: due at 5.0, now 5.3, so each later event moves 0.3 s later. Later
            /// m_Time values are not shifted.
            /// </summary>
            public void ResetTime()
            {
                float _CurrentDiff = Time.time - m_LEvt[m_CurrentIndex].m_RecordTime;
                m_LEvt[m_CurrentIndex].m_Time =  Time.time;
                m_LEvt[m_CurrentIndex].m_RecordTime = Time.time;
                for (int i = m_CurrentIndex + 1; i < m_LEvt.Count; i++)
                {
                    m_LEvt[i].m_RecordTime += _CurrentDiff;
                }
            }

            /// <summary>
            /// Draws the hand at the position of the next pending event. The texture follows that
            /// event's type: a clicking hand for clicks and double clicks, a dragging hand for drag
            /// moves, and a pointing hand otherwise or whenever the event is waiting.
            /// </summary>
            public void OnGUI()
            {
                if (levelController != null)
                {
                    if (levelController.m_ReadMode)
                    {
                        if (m_LEvt != null)
                        {
                            if (m_CurrentIndex < m_LEvt.Count)
                            {
                                if (m_ShowCursor)
                                {
                                    Texture2D _LeTexture = null;
                                    switch (m_LEvt[m_CurrentIndex].m_Type)
                                    {
                                        case MouseController.Type.Clic:
                                            _LeTexture = m_TxtHandClic;
                                            break;
                                        case MouseController.Type.DoubleClic:
                                            _LeTexture = m_TxtHandClic;
                                            break;
                                        case MouseController.Type.DragMove:
                                            _LeTexture = m_TxtHandDrag;
                                            break;
                                        default:

                                            _LeTexture = m_TxtHand;
                                            break;
                                    }
                                    if (m_LEvt[m_CurrentIndex].m_State == MouseController.State.Waiting)
                                    {
                                        _LeTexture = m_TxtHand;
                                    }

                                    Vector2 _LePos = new Vector2(m_LEvt[m_CurrentIndex].m_Pos.x, m_LEvt[m_CurrentIndex].m_Pos.y);
                                    // The rectangle is half the texture's size, moved up and left
                                    // by a sixth of its size, using integer division. Example: a
                                    // 96×96 texture gives a 48×48 rect offset by 16 px.
                                    Rect _Rect = new Rect(_LePos.x, _LePos.y, _LeTexture.width / 2f, _LeTexture.height / 2f);
                                    _Rect.x -= (_LeTexture.width / 6);
                                    _Rect.y -= (_LeTexture.height / 6);
                                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(_Rect, false), _LeTexture);

                                    if (!m_SolutionTester)
                                    {
                                        m_BtPlayPause.Draw();
                                        m_BtStop.Draw();
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        public InputInfoReader m_Reader;
        /// <summary>
        /// One recorded input sample. Plain fields allow it to round-trip through ToJson and the
        /// dictionary constructor.
        /// </summary>
        [System.Serializable]
        public class InputInfo
        {
            public bool m_DoEmit;
            public MouseController.State m_State;
            public MouseController.Type m_Type;
            public float m_Pos_X;
            public float m_Pos_Y;
            public float m_StartPos_X;
            public float m_StartPos_Y;
            public float m_Time;
            public float m_RecordTime;

            public InputInfo()
            {
            }
            /// <summary>
            /// Reads the keys written by ToJson, and a missing key throws. State and Type are
            /// matched by name. A name that matches no value leaves the field at its default.
            /// Numbers go through Convert.ToSingle, so any numeric type the JSON parser returns is
            /// accepted.
            /// </summary>
            public InputInfo(Dictionary<string, System.Object> _inputData)
            {
                m_DoEmit = (bool)_inputData["DoEmit"];
                foreach (MouseController.State _state in System.Enum.GetValues(typeof(MouseController.State)))
                {
                    if (_state.ToString().Equals(_inputData["State"].ToString()))
                    {
                        m_State = _state;
                    }
                }

                foreach (MouseController.Type _type in System.Enum.GetValues(typeof(MouseController.Type)))
                {
                    if (_type.ToString().Equals(_inputData["Type"].ToString()))
                    {
                        m_Type = _type;
                    }
                }
                m_Pos_X = Convert.ToSingle(_inputData["PosX"]);
                m_Pos_Y = Convert.ToSingle(_inputData["PosY"]);
                m_StartPos_X = Convert.ToSingle(_inputData["StartPosX"]);
                m_StartPos_Y = Convert.ToSingle(_inputData["StartPosY"]);
                m_Time = Convert.ToSingle(_inputData["Time"]);
                m_RecordTime = Convert.ToSingle(_inputData["RecordTime"]);
            }
            /// <summary>
            /// Copies the controller's current event and its emit flag. Times are still absolute
            /// here, and Record makes them relative.
            /// </summary>
            public InputInfo(MouseController mouseController)
            {
                m_DoEmit = mouseController.m_DoEmit;
                m_State = mouseController.m_CurrentEvt.m_State;
                m_Type = mouseController.m_CurrentEvt.m_Type;


                m_Pos_X = mouseController.m_CurrentEvt.m_Pos.x;
                m_Pos_Y = mouseController.m_CurrentEvt.m_Pos.y;

                m_StartPos_X = mouseController.m_CurrentEvt.m_StartPos.x;
                m_StartPos_Y = mouseController.m_CurrentEvt.m_StartPos.y;
                m_Time = mouseController.m_CurrentEvt.m_Time;
                m_RecordTime = mouseController.m_CurrentEvt.m_RecordTime;
            }

            /// <summary>
            /// Builds an event for replay. Mouse positions are set to zero, the finger id is 0 and
            /// the event is not cancelled. Only position, start position, state, type and times
            /// come from the sample.
            /// </summary>
            public static MouseController.Evt ToEvt(InputInfo _IpIf)
            {
                MouseController.Evt _EvtRes = new MouseController.Evt();
                _EvtRes.m_State = _IpIf.m_State;
                _EvtRes.m_Type = _IpIf.m_Type;
                _EvtRes.m_MousePos = new Vector2(0, 0);
                _EvtRes.m_MouseStartPos = new Vector2(0, 0);
                _EvtRes.m_Pos = new Vector2(0, 0);
                _EvtRes.m_Pos.x = _IpIf.m_Pos_X;
                _EvtRes.m_Pos.y = _IpIf.m_Pos_Y;
                _EvtRes.m_StartPos = new Vector2(0, 0);
                _EvtRes.m_StartPos.x = _IpIf.m_StartPos_X;
                _EvtRes.m_StartPos.y = _IpIf.m_StartPos_Y;
                _EvtRes.m_Time = _IpIf.m_Time;
                _EvtRes.m_RecordTime = _IpIf.m_RecordTime;
                _EvtRes.m_FingerID = 0;
                _EvtRes.m_IsCancelled = false;
                return _EvtRes;
            }
            public Dictionary<string, System.Object> ToJson()
            {
                Dictionary<string, System.Object> _InFoVec = new Dictionary<string, System.Object>();
                // Enums are written by name, the form the dictionary constructor matches against.
                _InFoVec.Add("State", m_State.ToString());
                _InFoVec.Add("Type", m_Type.ToString());
                _InFoVec.Add("PosX", m_Pos_X);
                _InFoVec.Add("PosY", m_Pos_Y);
                _InFoVec.Add("StartPosX", m_StartPos_X);
                _InFoVec.Add("StartPosY", m_StartPos_Y);
                _InFoVec.Add("Time", m_Time);
                _InFoVec.Add("RecordTime", m_RecordTime);
                _InFoVec.Add("DoEmit", m_DoEmit);
                return _InFoVec;
            }
            public override string ToString()
            {
                string _Str = "";
                _Str += "State :" + m_State.ToString()  + "\n";
                _Str += "Type :" + m_Type.ToString() + "\n";
                _Str += "PosX :" + m_Pos_X.ToString() + "\n";
                _Str += "PosY :" + m_Pos_Y.ToString() + "\n";
                _Str += "StartX :" + m_StartPos_X.ToString() + "\n";
                _Str += "StartY :" + m_StartPos_Y.ToString() + "\n";
                _Str += "Time :" + m_Time.ToString() + "\n";
                _Str += "RecordTime :" + m_RecordTime.ToString() + "\n";

                return _Str;
            }
        }




        /// <summary>
        /// Reads from a Target/Records folder beside the application data folder. Returns null when
        /// the file does not exist.
        /// </summary>
        public List<InputInfo> LoadFromTarget(string _name)
        {
            string _Path = (Application.dataPath + "/../Target/Records/" + _name + ".txt");
            if (File.Exists(_Path))
            {
                return Load_LL(File.ReadAllText(_Path));
            }
            return null;
        }

        /// <summary>
        /// Writes the current recording as one JSON array, one object per sample.
        /// </summary>
        public void Save(string _name)
        {
            List<System.Object> _LInIfVec = new List<object>();
            for (int i = 0; i < (m_LInputInfo.Count); i++)
            {
                _LInIfVec.Add( m_LInputInfo[i].ToJson());
            }
            File.WriteAllText(FileUtility.GetExternDataPath() + "/../Target/Records/" + _name + ".txt", Json.Serialize(_LInIfVec, false));
        }

        public List<InputInfo> Load(string _name, bool _useRecordSufix = true)
        {
            
            // The name is a Resources path without extension. A missing asset returns null.
            TextAsset _RcFile = Resources.Load(_name) as TextAsset;
            if (_RcFile == null)
            {
                return null;
            }
            return Load_LL(_RcFile.text);
        }

        /// <summary>
        /// Expects a top-level JSON array of objects, and any other shape throws on the cast.
        /// Positions are scaled to the screen after parsing, and times are left as stored.
        /// </summary>
        public List<InputInfo> Load_LL(string _text)
        {
            List<InputInfo> m_LInfIf = new List<InputInfo>();
            List<object> _LInfIf = (List<object>)Json.Deserialize(_text);
         
            for (int i = 0; i < (_LInfIf.Count); i++)
                {
                m_LInfIf.Add(new InputInfo((Dictionary<string, System.Object>)_LInfIf[i]));
            }


            AdaptInputInfoToScreen(m_LInfIf);

            return m_LInfIf;
        }
        /// <summary>
        /// Multiplies each x and y by the screen ratio. Example: ratio (0.5, 0.5) turns a position
        /// (200, 300) into (100, 150).
        /// </summary>
        static void AdaptInputInfoToScreen(List<InputInfo> _LInIf)
        {
            Vector2 _Ratio = ScreenManager.ScreenStandardToIpadRatio;
            for (int i = 0; i < _LInIf.Count; i++)
            {
                _LInIf[i].m_Pos_X *= _Ratio.x;
                _LInIf[i].m_Pos_Y *= _Ratio.y;
                _LInIf[i].m_StartPos_X *= _Ratio.x;
                _LInIf[i].m_StartPos_Y *= _Ratio.y;

            }
        }
    }


}
