/*
 * Runs one level of play as a state machine that moves from Play through WinDetected and AnimWin
 * to MenuScore. ScUpdate calls StateUpdate, which watches the equation, waits for complex cards
 * and moving lines to settle, and calls WinDetected. ScOnGUI advances the later states: a click on
 * the X card or a timeout starts the win animation and records stars and unlocks through
 * StartMenuWin, and flags raised by ActionAnimWinSousLevel3 open the score menu and save
 * progression. A tap on the score menu then starts the next level, opens the level menu, or ends
 * the chapter. StartNextLevel loads and restarts levels and finishes through ScStart, which
 * rebuilds the win animation, history and buttons. A solution-playback mode and an automated
 * solution-tester mode reuse the same path, and some rules are switched off once a win is seen and
 * restored on undo or Back.
 */
using System;
using System.Collections.Generic;
using TalreLin.AccountServices;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Levels;
using static TalreLin.Algebra.Core.Levels.LevelRecorder;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.DB2;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Tests;
using TalreLin.Algebra.Menus.Victory;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using Zenject;
using Action = TalreLin.Algebra.Core.Actions.ActionStandard.ActionBase;
using ActionPopUpSolution = TalreLin.Algebra.Core.Actions.ActionMisc.ActionPopupSolution;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
    public class ScPlayHelp : ScPlayBase
    {
        [Inject]
        private ILevelBundleManager levelBundleManager = null;
        /// <summary>
        /// WinDetected can fall back to Play in ScOnGUI if the equation stops being won, and
        /// MenuScore is entered only once ActionAnimWinSousLevel3 raises m_CanShowMenuWin.
        /// </summary>
        public enum State
        {
            Play,
            WinDetected,
            AnimWin,
            MenuScore,
        };

        public State m_State;
        /// <summary>
        /// Holds Time.time when WinDetected starts the X animation. ScOnGUI moves on by itself once
        /// 1 second has passed, or 2 seconds when the level uses the radar effect.
        /// </summary>
        public float m_TimeWon;

        /// <summary>
        /// Win animation for the current level. ScStart ends the old one and replaces it with an
        /// ActionAnimWinSousLevel3, so AnimWin can read its display flags.
        /// </summary>
        ActionAnimWinSousLevel m_ActionAnimWinSousLevel;
        /// <summary>
        /// When true, the WinDetected branch of ScOnGUI skips both the click test and the timeout.
        /// </summary>
        bool m_usedCheatToWin;
        public LevelBank m_LvlBank = null;

        public WinMenuBase m_Menu;
        /// <summary>
        /// Set to false when the score menu appears. ReleaseResourcesIfNecessary then flushes
        /// textures once and sets it back to true, so later calls do nothing.
        /// </summary>
        private bool m_HasCleanedMemory = true;
        public MthDecorAvatar m_MthDecorAvatar;

        /// <summary>
        /// The show-solution button is enabled only after the player has pressed replay.
        /// StartNextLevel keeps this flag on a restart of the same level and clears it when the
        /// level changes.
        /// </summary>
        bool m_HasPressedRestart;
        public DBButton m_BtShowSolution;
        public Texture2D m_ShowSoluceTxt;
        /// <summary>
        /// Static, so it survives the restart that PlaySolution triggers. ScStart reads it to
        /// decide whether the reader loads the level's solution.
        /// </summary>
        public static bool m_IsShowingSolution;

        public bool m_SolutionIsWrong;

        public bool m_ForceNextLvl;

        /// <summary>
        /// In tester mode this counts updates after the reader has finished its demo. A value above
        /// 1000 while still in Play counts the solution as failed, and ScStart sets 1001 when no
        /// solution could be read so that the failure is logged on the next update.
        /// </summary>
        public int m_PassCount;

        public bool m_Solutionfound;

        public static PopupXEliminationError m_PopupXEliminationError;

        /// <summary>
        /// True while DisableRulesToShoot has switched the listed rules off and ResetRulesStatus
        /// has not yet restored them.
        /// </summary>
        public bool m_RulesShooted;

        /// <summary>
        /// m_RulesToShoot and m_LRulesStatus are parallel lists: entry i of the status list records
        /// whether rule i was active before it was switched off.
        /// </summary>
        private readonly List<string> m_RulesToShoot = new List<string>();
        private readonly List<bool> m_LRulesStatus = new List<bool>();

        public override void Start()
        {
            m_ShowSoluceTxt = (Texture2D)Resources.Load("Images/HUD/solution");
            m_PopupXEliminationError = new PopupXEliminationError();
            base.Start();
        }

        /// <summary>
        /// Called from StateUpdate the first time a solved equation is seen. It saves the
        /// activation state of each of the seven named rules and then deactivates them for the rest
        /// of the win sequence.
        /// </summary>
        private void DisableRulesToShoot()
        {
            m_RulesToShoot.Clear();
            m_LRulesStatus.Clear();
            m_RulesToShoot.Add("ChangeSide");
            m_RulesToShoot.Add("Appears1");
            m_RulesToShoot.Add("DeckToAdd");
            m_RulesToShoot.Add("DeckToBubble");
            m_RulesToShoot.Add("DeckToDiv");
            m_RulesToShoot.Add("DeckToMult");
            m_RulesToShoot.Add("CreateAOnA");

            // The status is read before the rule is deactivated, since reading it afterwards would
            // record every rule as inactive.
            for (int i = 0; i < m_RulesToShoot.Count; i++)
            {
                m_LRulesStatus.Add(RlRuleMgr.m_Inst.IsRulesActivated(m_RulesToShoot[i]));
                RlRuleMgr.m_Inst.SetRuleAttribute(m_RulesToShoot[i], false, false);
            }
            m_RulesShooted = true;
        }
        
        /// <summary>
        /// Reactivates only the rules that were active before DisableRulesToShoot ran. Clearing
        /// both lists makes a second call do nothing, and the method also does nothing when the
        /// rules were never disabled. Undo and Back both call it.
        /// </summary>
        private void ResetRulesStatus()
        {
            for (int i = 0; i < m_LRulesStatus.Count; i++)
            {
                if (m_LRulesStatus[i])
                {
                    RlRuleMgr.m_Inst.SetRuleAttribute(m_RulesToShoot[i], true, false);
                }
            }
            m_LRulesStatus.Clear();
            m_RulesToShoot.Clear();
            m_RulesShooted = false;
        }
        
        private void CreateMenuWin()
        {
            // The DB game gets WinMenuWin3, which the AnimWin state drives once
            // ActionAnimWinSousLevel3 raises its flags.
            if (PrefMgr.m_Game == PrefMgr.Game.DB)
            {
                m_Menu = new WinMenuWin3(this, appStatusManager);
            }
            else
            {
                m_Menu = new WinMenuWin2(this);
            }
        }
        
        /// <summary>
        /// OpenMenuWin, MenuWinOnGUI and MenuWinHasFinished forward to the menu built by
        /// CreateMenuWin. InternalAwake calls CreateMenuWin only when a level is waiting to be
        /// loaded.
        /// </summary>
        private void OpenMenuWin(int _level1, bool _WasThresholdLevel)
        {
            m_Menu.Open(_level1, _WasThresholdLevel);
        }

        private void MenuWinOnGUI()
        {
            m_Menu.OnGUI();
        }

        private bool MenuWinHasFinished()
        {
            return m_Menu.HasFinished();
        }

        /// <summary>
        /// Turns on the avatar and sets the level type to Game for the Dream game. It clears the
        /// card-creation list and runs the base awake, then turns off forced rule activation and
        /// loads the level named in the profile context, if there is one.
        /// </summary>
        protected override void InternalAwake()
        {
            logger.SetLevel(Utilities.Log.Level.Error);

            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                m_MthDecorAvatar = MthDecorAvatar.GetInstance();
                m_MthDecorAvatar.m_ShowAvatar = true;
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }
            RlRuleCreateCard.ClearList();
            base.InternalAwake();

            RlRuleBase.m_ForceActivation = false;

            AwakeOtherScenes();
            m_LvlBank = LevelBank.Instance;

            
            // With no pending level, no win menu is created here, and the level stays as the base
            // class left it.
            if (ProfileContext.Instance.LevelToLoad != null)
            {
                CreateMenuWin();
                LoadGameLevel(ProfileContext.Instance.LevelToLoad);
            }

            m_HasPressedRestart = false;
        }

        /// <summary>
        /// Runs after every level start, including those made through StartNextLevel. A level with
        /// no best solution raises an exception here. Otherwise the method resets history and
        /// buttons, unpauses the reader, and loads the scripted solution only during playback or
        /// solution tests.
        /// </summary>
        public override void ScStart()
        {
            base.ScStart();

            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                m_MthDecorAvatar.Start();
            }
            if (m_ActionAnimWinSousLevel != null)
            {
                m_ActionAnimWinSousLevel.EndAction();
                m_ActionAnimWinSousLevel = null;
            }
            if (levelController.levelPrototype.m_BestSolution == null)
            {
                throw new Exception("Missing Best Solution");
            }
            else
            {
                m_ActionAnimWinSousLevel = new ActionAnimWinSousLevel3();
            }

            InitHist();
            InitBT();
            levelController.m_Reader.m_IsOnPause = false;
            m_Solutionfound = false;
            if (m_IsShowingSolution || ScTest2.TestSolutions)
            {
                m_Solutionfound = levelController.m_Reader.InitFromLvlScPlayHelp();
            }
            if (!m_Solutionfound)
            {
                // For example, when solution playback is requested and InitFromLvlScPlayHelp
                // returns false, the count becomes 1001, which is above the 1000 limit that
                // ScUpdate checks in tester mode.
                m_PassCount = 1001;
            }

            // Removes only the first pending solution popup, so a restart does not leave the popup
            // open over the fresh level.
            if (actionManager.actions.Find(act => act is ActionPopUpSolution) != null)
            {
                Action action = actionManager.actions.Find(act => act is ActionPopUpSolution);
                actionManager.actions.Remove(action);
            }

            m_RulesShooted = false;
        }

        /// <summary>
        /// Creates the replay, undo and show-solution buttons, all anchored at (1, 0) and shifted
        /// by pixel insets. For example, a 100-pixel-wide replay button gets an x inset of -50 and
        /// a 100-pixel-wide undo button -150, which places undo to the left of replay. It also adds
        /// a handler to the Back button.
        /// </summary>
        public void InitBT()
        {
            Vector2 position = new Vector2(1f, 0f);
            Vector2 replayButtonSize = new Vector2(m_WidthReplay, m_HeightReplay);
            replayLevelButton = new DBButton("ReplayLevel", position,
                replayButtonSize, m_TexReplayButtonUp, null, m_TexReplayButtonDown);
            replayLevelButton.m_BtPixelInset = new Vector2(-replayButtonSize.x / 2, replayButtonSize.y / 2);
            replayLevelButton.InputUp += OnReplayButtonClicked;
            ButtonManager.Instance.AddButton(replayLevelButton);

            position = new Vector2(1f, 0f);
            Vector2 undoButtonSize = new Vector2(m_WidthUndo, m_HeightUndo);
            undoMoveButton = new DBButton("UndoMove", position, undoButtonSize, m_TexUndoButtonUp, null, m_TexUndoButtonDown);
            undoMoveButton.m_BtPixelInset = new Vector2(-undoButtonSize.x * 1.5f, undoButtonSize.y / 2);
            undoMoveButton.InputUp += OnUndoMoveClicked;
            // Undo also restores the rules switched off at the win, so undoing past a solved line
            // gives the player those rules again.
            undoMoveButton.InputUp += ResetRulesStatus;
            ButtonManager.Instance.AddButton(undoMoveButton);

            if (IsFeaturedShowSolution())
            {
                // The button is looked up by name in the shared ButtonManager, so it is created
                // only if the manager does not already hold one.
                if (ButtonManager.Instance.GetButton("ShowSolution") == null)
                {
                    // The show-solution button copies the undo inset and then moves further left
                    // by 1.5 of its own width, with its y inset set to a third of its height.
                    Vector2 btShowSolutionInset = undoMoveButton.m_Position;
                    Vector2 btShowSolutionSize = new Vector2(m_ShowSoluceTxt.width, m_ShowSoluceTxt.height);
                    m_BtShowSolution = new DBButton("ShowSolution", btShowSolutionInset, btShowSolutionSize, m_ShowSoluceTxt);
                    m_BtShowSolution.m_BtPixelInset = undoMoveButton.m_BtPixelInset;
                    m_BtShowSolution.m_BtPixelInset.y = m_BtShowSolution.m_Size.y / 3;
                    m_BtShowSolution.m_BtPixelInset.x -= m_BtShowSolution.m_Size.x * 1.5f;
                    m_BtShowSolution.InputUp += OpenSolutionPopUp;
                    ButtonManager.Instance.AddButton(m_BtShowSolution);
                }
                if (m_BtShowSolution != null)
                {
                    // Enabled only after the player has pressed replay, and never while a solution
                    // is playing.
                    m_BtShowSolution.m_Activated = (!m_IsShowingSolution && m_HasPressedRestart);
                }
            }

            ButtonManager.Instance.GetButton("Back").InputUp += () => OnButtonBackButtonClicked();
        }

        /// <summary>
        /// Stops any solution playback and restores the switched-off rules before the base class
        /// handles leaving.
        /// </summary>
        protected override void OnButtonBackButtonClicked()
        {
            if (m_IsShowingSolution)
            {
                levelController.m_Reader.StopRead();
            }
            
            ResetRulesStatus();
            
            base.OnButtonBackButtonClicked();
        }
        
        /// <summary>
        /// Returns true, so every branch guarded by this check runs.
        /// </summary>
        private bool IsFeaturedShowSolution()
        {
            return true;
        }

        /// <summary>
        /// Forces the iPad screen layout and sets m_IsShowingSolution before restarting. The
        /// restart runs StartNextLevel and then ScStart, which checks that flag to load the
        /// solution into the reader. Card positions are then fixed for the new equation line.
        /// </summary>
        public void PlaySolution()
        {
            TalreLin.Algebra.App.ScreenManager.instance.ForceIpadStandard();
            TalreLin.Algebra.App.ScreenManager.forceIpadScreen = true;
            m_IsShowingSolution = true;
            ScRestartLevel();
            levelController.PatchCardPosition(levelController.GetEqtLine());
        }

        /// <summary>
        /// Disables the button while the popup is open. The popup receives PlaySolution as one
        /// callback, and its second callback removes the reader's play and stop buttons and enables
        /// the show-solution button again.
        /// </summary>
        public void OpenSolutionPopUp()
        {
            m_BtShowSolution.m_Activated = false;
            actionManager.Add(new ActionPopUpSolution(TextManager.Instance.Get("Solution.Show"), PlaySolution, () =>
            {
                ButtonManager.Instance.RemoveButton(levelController.m_Reader.m_BtPlayPause.m_BtName);
                ButtonManager.Instance.RemoveButton(levelController.m_Reader.m_BtStop.m_BtName);
                m_BtShowSolution.m_Activated = true;
            }));
        }

        /// <summary>
        /// Besides the base update and hint clicks, this clears all buttons when leaving the scene,
        /// runs the state machine only while no tutorial is blocking, and drives the automated
        /// solution tester.
        /// </summary>
        public override void ScUpdate()
        {
            base.ScUpdate();

            HandleGUIButtonClicks();

            if (isLeavingScene)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
                ButtonManager.Instance.ClearAllButtons();
            }

            // We don't update until tuto stops blocking everything ...
            if (!tutorialManager.IsBlocking())
            {
                StateUpdate();
            }

            if (InputInfoReader.m_SolutionTester)
            {
                if (m_State == State.Play && m_PassCount > 1000)
                {
                    // The chapter is logged one-based, so chapter id 0 and level index 3 give
                    // "Chapter 1 - lvl 3 :FALSE".
                    ScTest2.m_TestResult.m_ResultTestInfo.Add("Chapter " + (chapterManager.currentChapterId + 1) + " - lvl " + m_CurrentLevelIntIdx + " :FALSE");
                    // A failed level still moves on, to the next level in the bank or, after the
                    // last one, to the victory scene, so one failure does not stop the test run.
                    if (m_CurrentLevelIntIdx + 1 < m_LvlBank.NbLevels())
                    {
                        StartNextLevel(m_CurrentLevelIntIdx + 1);
                        m_IsShowingSolution = false;
                        levelController.m_ReadMode = false;
                        levelController.m_Reader.Stop();
                        m_PassCount = 0;
                    }
                    else
                    {
                        StartNextChapter();
                        m_PassCount = 0;
                        levelController.m_Reader.Stop();
                        m_IsShowingSolution = false;
                    }


                }
                // Any level in Play that is not already being read starts its solution playback
                // automatically.
                if (m_State == State.Play && InputInfoReader.m_SolutionTester && !LevelController.instance.m_ReadMode)
                {
                    PlaySolution();
                }
                if (levelController.m_Reader.m_HasFinishDemo)
                {
                    m_PassCount++;
                }
            }

            m_PopupXEliminationError.Update();
        }
        
        /// <summary>
        /// Marks the current chapter won and leaves for the victory scene with a fade.
        /// </summary>
        private void StartNextChapter()
        {
            MarkChapterComplete(chapterManager.currentChapterId);
            LoadScene("ScVictory", doFading: true);
        }

        /// <summary>
        /// Sets lastLevelWon for the chapter and checks whether chapter + 1 can be unlocked. It
        /// saves and persists progression, then makes chapter + 1 the current island of the active
        /// bundle.
        /// </summary>
        private void MarkChapterComplete(int chapter)
        {
            progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(chapter).lastLevelWon = true;
            progressionManager.Progression.GetOrCreateBundle().VerifyChapterUnlock(chapter + 1);
            progressionManager.Save();
            dataStorageManager.PersistChanges();
            ScMenuChapBase.SetCurrentIsland(chapter + 1, levelBundleManager.GetCurrentLevelBundleKey());
        }
        
        public override void ScFixedUpdate()
        {
            base.ScFixedUpdate();
            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                m_MthDecorAvatar.FixedUpdate();
            }
        }

        /// <summary>
        /// Decides whether the next level starts a new group by comparing LevelBank.GetLevel for
        /// the current and next ids. For example, groups 2 and 3 make a threshold, and the menu
        /// opens with 3. At the last level, the next group equals the current one, so it is never a
        /// threshold. The method also records the win in progression but does not save it; the save
        /// happens when the score menu appears.
        /// </summary>
        void StartMenuWin()
        {
            bool _isThreshold = false;

            // check if is threshold - current level being done
            int currentLevel = LevelBank.GetLevel(m_CurrentLevelStringId);
            int nextLevel = currentLevel;

            string nextLevelStringId = null;
            
            if (m_CurrentLevelIntIdx + 1 < m_LvlBank.NbLevels())
            {
                nextLevelStringId = m_LvlBank.FindLevelId(m_CurrentLevelIntIdx + 1);
                nextLevel = LevelBank.GetLevel(nextLevelStringId);
            }

            if (currentLevel != nextLevel) { _isThreshold = true; }
            OpenMenuWin(nextLevel, _isThreshold);

            ActionAnimWinSousLevel3 lAction3 = m_ActionAnimWinSousLevel as ActionAnimWinSousLevel3;
            if (lAction3 != null)
            {
                // The dragon transformation plays only on a threshold and only when
                // IntroMenu.IsSideA() is true.
                lAction3.m_DoDragonTransform = (_isThreshold && IntroMenu.IsSideA());
            }

            Progression.Level thisLevel = progressionManager.Progression.GetOrCreateBundle()
                .GetOrCreateChapter(chapterManager.currentChapterId)
                .GetOrCreateLevel(m_CurrentLevelStringId);
            // Stars are overwritten when the level was not yet won or the new count is higher. For
            // example, a level already won with 2 stars becomes 3 after a 3-star win but keeps 2
            // after a 1-star win.
            if (thisLevel.lockState != LockState.Won || thisLevel.Stars < levelResult.starCount)
            {
                thisLevel.stars = levelResult.starCount;
                thisLevel.lockState = LockState.Won;
            }
            logger.Info("Won {0} {1}", m_CurrentLevelStringId, thisLevel);
            
            if (nextLevelStringId != null)
            {
                Progression.Level nextLevelProgression = progressionManager.Progression.GetOrCreateBundle()
                    .GetOrCreateChapter(chapterManager.currentChapterId)
                    .GetOrCreateLevel(nextLevelStringId);

                // Only a locked next level is opened, and it starts with 0 stars; an already
                // opened or won level is left as it is.
                if (nextLevelProgression.lockState == LockState.Locked)
                {
                    nextLevelProgression.lockState = LockState.Opened;
                    nextLevelProgression.stars = 0;
                    logger.Info("Unlock {0} {1}", nextLevelStringId, nextLevelProgression);
                }
            }
        }

        /// <summary>
        /// Draws the layer for the current state, then the shared overlays. The undo and replay
        /// button states are recomputed on every GUI pass.
        /// </summary>
        public override void ScOnGUI()
        {
            if (isLeavingScene)
            {
                return;
            }
            
            decor.OnGUI();

            switch (m_State)
            {
                case State.Play:
                    levelController.OnGUI();
                    break;

                case State.WinDetected:
                    levelController.OnGUI();

                    // The win is checked again here. If the equation is no longer won, the state
                    // drops back to Play.
                    if (LevelFunc.IsWon() || m_usedCheatToWin)
                    {
                        CardLineHistory.m_Activated = false;
                        historyManager.Kill();
                        if (IsFeaturedShowSolution())
                        {
                            ButtonManager.Instance.RemoveButton(m_BtShowSolution);
                        }
                        m_ActionAnimX.SetCard(LevelFunc.FindX());
                        float timeToWin = 1f;
                        if (levelController.levelPrototype.m_FxRadar)
                        {
                            timeToWin += 1;
                        }
                        // A click, the timeout or the cheat flag leads to a distance check. A
                        // click counts only within 100 pixels of the X card, tested against 100 *
                        // 100. The y value is flipped because Input.mousePosition starts at the
                        // bottom of the screen while card positions start at the top. For example,
                        // a click offset by 60 and 80 pixels gives 3600 + 6400 = 10000, which is
                        // not below the limit.
                        if (Input.GetButtonDown("Fire1") || Time.time > m_TimeWon + timeToWin || m_usedCheatToWin)
                        {
                            Vector2 mouse = Input.mousePosition;
                            mouse = mouse.AdaptScreenToIpad();
                            Card c = m_ActionAnimX.m_Card;
                            float xDiff = mouse.x - c.m_WL2.x;
                            float yDiff = GUIUtility.IpadScreen.y - mouse.y - c.m_WL2.y;
                            if (xDiff * xDiff + yDiff * yDiff < 100 * 100 || Time.time > m_TimeWon + timeToWin || m_usedCheatToWin)
                            {
                                if (levelController.levelPrototype.m_FxDrawXParticles)
                                {
                                    levelController.m_DrawX.XParticleShow(false);
                                }
                                m_ActionAnimX.EndAction();
                                // The result is computed before StartMenuWin, which stores
                                // levelResult.starCount in progression.
                                levelResult.ComputeResult();

                                if (m_ActionAnimWinSousLevel != null)
                                {
                                    m_ActionAnimWinSousLevel.SetCard(c);
                                    m_ActionAnimWinSousLevel.StartAction();
                                }
                                m_State = State.AnimWin;

                                StartMenuWin();
                            }
                        }
                    }
                    else
                    {
                        m_State = State.Play;
                    }
                    break;
                
                case State.AnimWin:
                    levelController.OnGUI();

                    if (m_ActionAnimWinSousLevel != null)
                    {
                        m_ActionAnimWinSousLevel.OnGUI();
                    }

                    // When m_CanShowMenuWin is set, the state switches to MenuScore, so the stats
                    // notification and the saving below run only once.
                    if (m_ActionAnimWinSousLevel is ActionAnimWinSousLevel3)
                    {
                        ActionAnimWinSousLevel3 lAction3 = (m_ActionAnimWinSousLevel as ActionAnimWinSousLevel3);
                        if (lAction3.m_CanDisplayOpenBoxHalo)
                        {
                            (m_Menu as WinMenuWin3).ActivateHaloOpen();
                        }
                        if (lAction3.m_CanShowMenuWin)
                        {
                            (m_Menu as WinMenuWin3).ActivateMenuDisplay();
                            m_State = State.MenuScore;
                            statManager.NotifyLevelEnd(levelResult);
                            m_HasCleanedMemory = false;
                            progressionManager.Save();
                            dataStorageManager.PersistChanges();
                        }
                        if (lAction3.m_CanShowDragon)
                        {
                            (m_Menu as WinMenuWin3).ActivateDragonDisplay();
                        }
                    }

                    MenuWinOnGUI();
                    break;
                
                // The win animation keeps drawing behind the score menu, with the bottom dragon
                // hidden.
                case State.MenuScore:
                    m_ActionAnimWinSousLevel.OnGUI();
                    decor.m_DrawBottomDragon = false;
                    MenuWinOnGUI();
                    break;
            }

            if (!tutorialManager.IsBlocking())
            {
                actionManager.OnGUI();
            }

            // The front decor layer is skipped for the "Practice" bundle.
            if (levelBundleManager.GetCurrentLevelBundleKey() != "Practice")
            {
                decor.OnGUIFront();
            }
            decor.OnGUIShowLevel();

            if (m_State == State.Play)
            {
                m_PopupXEliminationError.OnGUI();
            }

            if (undoMoveButton != null)
            {
                undoMoveButton.m_Activated = ComputeShowUndo();
            }

            if (replayLevelButton != null)
            {
                replayLevelButton.m_Activated = !tutorialManager.IsBlocking() && !m_IsShowingSolution;
            }
            
            // The hint button is drawn only in Play or WinDetected, when a hint tutorial exists,
            // no tutorial is blocking and no solution is playing.
            if (!tutorialManager.IsBlocking() && !m_IsShowingSolution)
            {
                if (m_State == State.Play || m_State == State.WinDetected)
                {
                    if (tutorialManager.HasHintTuto())
                    {
                        DrawHintButton();
                    }
                }
            }
            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                m_MthDecorAvatar.OnGUI();
            }

            // ButtonManager draws last, after the tutorial and cinematic layers.
            tutorialManager.OnGUI();
            decor.DrawCine();
            ButtonManager.Instance.OnGUI();

        }

        /// <summary>
        /// Undo is offered in Play or WinDetected when an equation line can be undone, or while the
        /// create-card tool is active, where undo cancels the card being created.
        /// </summary>
        private bool ComputeShowUndo()
        {
            if (!tutorialManager.IsBlocking() && !m_IsShowingSolution)
            {
                if (m_State == State.Play || m_State == State.WinDetected)
                {
                    if (levelController.m_EqtLineList.CanUndo() || RlToolMgr.m_Inst.m_CurrentTool == RlToolMgr.m_Inst.GetTool("RlToolCreateCard"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// Also used to restart: ScRestartLevel passes the current index. It clears actions,
        /// buttons and history, loads the level and decor, and sets Play. It then sets the level
        /// type from the prototype and ends with ScStart.
        /// </summary>
        void StartNextLevel(int which)
        {
            actionManager.actions.Clear();
            ButtonManager.Instance.ClearAllButtons();
            ButtonManager.Instance.ClearCache();
            m_PassCount = 0;
            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                m_MthDecorAvatar.m_ShowAvatar = true;
            }
            DebugManager.Clear();
            historyManager.Kill();
            if (m_CurrentLevelIntIdx != which)
            {
                m_HasPressedRestart = false;
            }
            string _nextLevel = m_LvlBank.FindLevelId(which);
            m_CurrentLevelIntIdx = which;
            m_CurrentLevelStringId = _nextLevel;
            tutorialManager.EndTuto();

            levelController.Start(m_CurrentLevelStringId);
            decor.StartDecor(m_CurrentLevelIntIdx);
            statManager.NotifyLevelStart(levelController);
            m_State = State.Play;
            if (m_Menu != null)
            {
                m_Menu.Close();
            }

            if (levelController.levelPrototype.m_BestSolution == null)
            {
                // A level with no best solution gets ActionAnimWinSousLevel1 here, and one with a
                // best solution gets ActionAnimWinSousLevel3. Each is created only when the
                // current object is of another type.
                if (m_ActionAnimWinSousLevel == null || m_ActionAnimWinSousLevel.GetType() != typeof(ActionAnimWinSousLevel1))
                {
                    m_ActionAnimWinSousLevel = new ActionAnimWinSousLevel1();
                }
            }
            else
            {
                if (m_ActionAnimWinSousLevel == null || m_ActionAnimWinSousLevel.GetType() != typeof(ActionAnimWinSousLevel3))
                {
                    m_ActionAnimWinSousLevel = new ActionAnimWinSousLevel3();
                }
            }
            m_ActionAnimX.EndAction();
            InitHist();
            // Without guidance, the level type is GameNoHelp and every rule of the prototype loses
            // its automatic flag.
            if (!levelController.levelPrototype.m_Guidance)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.GameNoHelp;
                foreach (RlRuleMgr.RuleInfo info in levelController.levelPrototype.m_LRule)
                {
                    info.m_Auto = false;
                }
            }
            else
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }
            // A level without guidance in NextLineCorrection history mode still switches back to
            // Game, although its rules keep m_Auto set to false.
            if (!levelController.levelPrototype.m_Guidance && levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineCorrection)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }

            ScMenuLevel.IncrCurrentLevelFromCurrentLevelBundle(levelBundleManager.GetCurrentLevelBundleKey());
           
            ScStart();
        }

        /// <summary>
        /// History is active in every mode except No, and line checking applies to the three
        /// NextLine modes. NoHelp limits the normal tool to six rules and turns history on without
        /// line checks. The new CardLineHistory is built after these static flags are set.
        /// </summary>
        void InitHist()
        {
            CardLineHistory.m_Activated = levelController.levelPrototype.m_HistoryMode != LevelPrototype.HistoryMode.No;
            CardLineHistory.m_HistMode = levelController.levelPrototype.m_HistoryMode;
            CardLineHistory.m_CheckLine = levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineAutomatic || levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineCorrection || levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineHighlighted;
            if (CardLineHistory.m_HistMode == LevelPrototype.HistoryMode.NoHelp)
            {
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.DisableAll();
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_IsAvalaible = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToDiv.m_IsActive = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToAdd.m_IsActive = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToBubble.m_IsActive = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToMult.m_IsActive = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleTurnInDeck.m_IsActive = true;
                levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleCardDestruction.m_IsActive = true;
                CardLineHistory.m_Activated = true;
                CardLineHistory.m_CheckLine = false;
            }
            historyManager = new CardLineHistory(this);
        }

        /// <summary>
        /// Keeps only the part after the last '/'. For example, "Levels/Chap1/L03" becomes "L03". A
        /// null name is logged and ignored, and an empty name or one starting with '.' loads
        /// nothing.
        /// </summary>
        void LoadGameLevel(string levelName)
        {
            if (levelName == null)
            {
                logger.Debug("LevelName = null");
                return;
            }

            logger.Info("Loading Level {0}", levelName);
            int idx = levelName.LastIndexOf("/");
            string lvlName = levelName.Substring(idx + 1);
            if (lvlName != "" && lvlName[0] != '.')
            {
                levelController.Start(lvlName);
                CardPrototypeBank.FlushAllTexture();
                statManager.NotifyLevelStart(levelController);
                m_State = State.Play;
                m_CurrentLevelIntIdx = m_LvlBank.FindLevelIdx(lvlName);
                m_CurrentLevelStringId = lvlName;
            }
        }

        /// <summary>
        /// Restarts the same index, so StartNextLevel keeps m_HasPressedRestart unchanged.
        /// </summary>
        public override void ScRestartLevel()
        {
            base.ScRestartLevel();
            StartNextLevel(m_CurrentLevelIntIdx);
        }

        /// <summary>
        /// The restart flag is set before the restart so that InitBT, run again by ScStart, enables
        /// the show-solution button.
        /// </summary>
        protected override void OnReplayButtonClicked()
        {
            base.OnReplayButtonClicked();
            m_HasPressedRestart = true;
            m_PopupXEliminationError.HidePopup();
            ScRestartLevel();
        }

        /// <summary>
        /// With the create-card tool active, only the pending card creation is cancelled. Otherwise
        /// the method removes the last equation line, rebuilds the X animation, undoes rule state,
        /// and either steps the tutorial back or restarts it when nothing is left to undo.
        /// </summary>
        protected override void OnUndoMoveClicked()
        {
            base.OnUndoMoveClicked();

            if (RlToolMgr.m_Inst.m_CurrentTool == RlToolMgr.m_Inst.GetTool("RlToolCreateCard"))
            {
                RlRuleCreateCard.DoCancel();
            }
            else
            {
                statManager.NotifyLevelUndo();
                levelController.m_EqtLineList.UndoEqtLine();
                m_ActionAnimX.EndAction();
                m_ActionAnimX = new ActionAnimX(levelController.levelPrototype.m_FxRadar);
                RlRuleMgr.m_Inst.DoUndo();
                if (levelController.m_EqtLineList.CanUndo())
                {
                    tutorialManager.DoUndoTuto();
                }
                else
                {
                    tutorialManager.RestartTuto();
                }
                // Putting the controller back into ActionRunning, with its move marked as not
                // done, makes it settle the restored line before waiting for input again.
                levelController.m_State = LevelController.State.ActionRunning;
                levelController.m_DplMgrMoveDone = false;
                levelController.GetEqtLine().BlockCardInput(false);

            }
        }

        /// <summary>
        /// Runs the hint tutorial and plays the click sound when the hint button rect is released;
        /// this does nothing when the level has no hint tutorial.
        /// </summary>
        protected void HandleGUIButtonClicks()
        {
            if (tutorialManager.HasHintTuto())
            {
                if (MouseFinger.TestButtonUp(m_RButtonHint))
                {
                    tutorialManager.DoHintTuto();
                    Menu.PlayClickButtonSound();
                }
            } 
        }

        void ReleaseResourcesIfNecessary()
        {
            if (!m_HasCleanedMemory)
            {
                CardPrototypeBank.FlushAllTexture();
                Resources.UnloadUnusedAssets();
                m_HasCleanedMemory = true;
            }
        }

        /// <summary>
        /// Play detects a win, WinDetected keeps the level running, and MenuScore handles the tap
        /// after the menu has finished. AnimWin is handled only in ScOnGUI.
        /// </summary>
        void StateUpdate()
        {
            switch (m_State)
            {
                case State.Play:
                    levelController.Update();
                    
                    if (!m_CheckZeroLock)
                    {
                        m_CheckZeroLock = true;
                    }

                    bool lSolved = LevelFunc.IsWon();

                    // During solution playback, a solved equation does not count as a win unless
                    // the solution tester is running.
                    if (m_IsShowingSolution && !InputInfoReader.m_SolutionTester)
                    {
                        lSolved = false;
                    }
                    
                    if (lSolved && !m_RulesShooted)
                    {
                        DisableRulesToShoot();
                    }

                    if (levelController.m_State == LevelController.State.Waiting & (lSolved))
                    {
                        if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Game)
                        {
                            int ret = 0;
                            levelController.GetEqtLine().CountCard(ref ret, typeof(CardElementComplex));

                            // In Game levels, complex cards are exploded first and the controller
                            // is sent back to ActionRunning, so the win is detected on a later
                            // update once none remain.
                            if (ret > 0)
                            {
                                LevelFunc.ExploseAllCardCpx(levelController.GetEqtLine());
                                levelController.ActivateDplMgr(false);
                                levelController.m_State = LevelController.State.ActionRunning;
                                levelController.m_DplMgrMoveDone = false;
                                levelController.countPassActionRunning = 0;
                            }
                            else
                            {
                                // Leaves StateUpdate while the line is still moving, so the win
                                // waits until the cards stop.
                                if (levelController.GetEqtLine().IsMoving()) return;
                                m_CheckZeroLock = false;
                                WinDetected();
                            }
                        }
                    }
                    if (levelController.m_State == LevelController.State.Waiting & (lSolved))
                    {
                        if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.GameNoHelp)
                        {
                            // In GameNoHelp levels, the win also waits until the history has ended
                            // and its panel is closed.
                            if (historyManager.m_LevelEnded && CardLineHistory.m_HistState == CardLineHistory.State.CLOSE)
                            {
                                WinDetected();
                            }
                        }
                    }
                    break;

                case State.WinDetected:
                    levelController.Update();
                    break;

                case State.MenuScore:
                    if (MenuWinHasFinished())
                    {
                        // Any tap frees resources once, but only a tap on the play-next rect with
                        // the player button enabled, or tester mode, moves on.
                        if (MouseFinger.TestButtonUp(new Rect(0f, 0f, Screen.width, Screen.height)) || InputInfoReader.m_SolutionTester)
                        {
                            ReleaseResourcesIfNecessary();
                            bool urlAvailable = m_Menu.IsButtonPlayerEnabled() && MouseFinger.TestButtonUp(m_Menu.m_RButtonPlayNext);
                            decor.DarkenBackground();

                            if (urlAvailable || InputInfoReader.m_SolutionTester)
                            {
                                // This second call does nothing, because the call above has
                                // already set m_HasCleanedMemory.
                                ReleaseResourcesIfNecessary();
                                m_IsShowingSolution = false;
                                levelController.m_ReadMode = false;
                                int newLevel = m_CurrentLevelIntIdx + 1;

                                if (InputInfoReader.m_SolutionTester)
                                {
                                    ScTest2.m_TestResult.m_ResultTestInfo.Add("Chapter " + (chapterManager.currentChapterId + 1) + " - lvl " + m_CurrentLevelIntIdx + " :TRUE");
                                }
                                if (newLevel >= m_LvlBank.NbLevels())
                                {
                                    StartNextChapter();
                                    m_PassCount = 0;
                                    levelController.m_Reader.Stop();
                                    m_IsShowingSolution = false;
                                }
                                else
                                {
                                    string lvlId = LevelBank.Instance.FindLevelId(newLevel);
                                    Progression.Level progression = this.progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(chapterManager.currentChapterId).GetOrCreateLevel(lvlId);
                                    LevelPrototype nextPrototype = LevelBank.Instance.LoadLevelById(lvlId);
                                    // If the next level is unlocked but needs stars, the level
                                    // menu loads and the star check below is skipped.
                                    if (progression.lockState != LockState.Locked && nextPrototype.m_NbrStarsRequired > 0)
                                    {
                                        LoadScene("ScMenuLevel", true);
                                    }
                                    else if (LevelBank.Instance.LoadLevelById(lvlId).m_NbrStarsRequired < LevelBank.GetCurrentChapterStars(progressionManager.Progression))
                                    {
                                        StartNextLevel(newLevel);
                                    }
                                    else
                                    {
                                        LoadScene("ScMenuLevel", true);
                                    }
                                }
                            }

                        }
                    
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Ends the tutorial and enters WinDetected. The X animation starts and m_TimeWon is
        /// recorded only when an X card is found.
        /// </summary>
        void WinDetected()
        {
            m_State = State.WinDetected;
            tutorialManager.EndTuto();
            Card x = LevelFunc.FindX();
            if (x != null)
            {
                m_ActionAnimX.SetCard(x);
                m_ActionAnimX.StartAction();
                m_TimeWon = Time.time;
            }
        }

        /// <summary>
        /// Teardown is done in InternalOnDisable, so nothing runs here.
        /// </summary>
        public override void ScOnDestroy()
        {

        }

        #region OtherScenes

        /// <summary>
        /// Only raises IntroMenu.m_WasAwaken the first time.
        /// </summary>
        void AwakeOtherScenes()
        {
            if (!IntroMenu.m_WasAwaken)
            {
                IntroMenu.m_WasAwaken = true;
            }
        }

        #endregion

        #region GameSpecific_Avatar

        /// <summary>
        /// Only the Dream game has an avatar. For Kill0 it is first placed on the given card, then
        /// moved to the requested state.
        /// </summary>
        public override void SetAvatarState(MthDecorAvatar.State _state, Card _Card)
        {
            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                if (_state == MthDecorAvatar.State.Kill0)
                {
                    m_MthDecorAvatar.SetPosOnCard(_Card);
                }
                m_MthDecorAvatar.GoToState(_state);
            }
        }
        #endregion

        #region Exit
        protected override bool BackButtonReturnsWhereItBelongs()
        {
            return true;
        }
        #endregion

        #region Destroy

        /// <summary>
        /// Ends running animations and kills the action manager, level controller, decor, tutorial
        /// and the static error popup, then drops texture references. The static list of text cards
        /// is emptied so later scenes start without leftover cards, and unused assets are unloaded
        /// last, after the references are gone.
        /// </summary>
        protected override void InternalOnDisable()
        {
            if (m_ActionAnimX != null)
            {
                m_ActionAnimX.EndAction();
            }
            m_ActionAnimX = null;
            actionManager.kill();
            actionManager = null;
            if (m_ActionAnimWinSousLevel != null)
            {
                m_ActionAnimWinSousLevel.EndAction();
                m_ActionAnimWinSousLevel = null;
            }

            backButton = null;
            optionsButton = null;

            for (int i = 0; i < LevelController.m_LTxtToKill.Count; ++i)
            {
                Card lTxt = LevelController.m_LTxtToKill[i];
                if(lTxt != null)
                {
                    lTxt.Kill();
                    LevelController.m_LTxtToKill[i] = null;
                }
            }
            LevelController.m_LTxtToKill.Clear();
            levelController.kill();
            levelController = null;
            decor.OnDestroy();
            decor = null;
            tutorialManager.kill();
            tutorialManager = null;
            m_PopupXEliminationError.kill();
            m_PopupXEliminationError = null;
            m_TexBackButtonUp = null;
            m_TexBackButtonDown = null;
            m_TexUndoButtonUp = null;
            m_TexUndoButtonDown = null;

            m_TexHintButton = null;
            m_TexReportBugButton = null;
            m_TexOptionButtonDown = null;
            m_TexOptionButtonUp = null;
            m_TexReplayButtonDown = null;
            m_TexReplayButtonUp = null;
            Resources.UnloadUnusedAssets();
        }

        #endregion
    }
}
