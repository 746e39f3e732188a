/*
 * Base class for equation-play scenes. InternalAwake registers the instance as m_CurrentScene and
 * builds its action, mouse, level, result, decor and tutorial objects. Start then sets the static
 * history flags and the level type from the level prototype before calling the ScStart hook.
 * Unity's Update, FixedUpdate and OnGUI drive the frame and call the virtual Sc* hooks, which
 * subclasses override. While the tutorial blocks, the fixed-step simulation is paused but the
 * tutorial itself keeps ticking. InternalAwake has to run before Start, because Start reads
 * levelController.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Localization;
using UniRx;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{
    public class ScPlayBase : Menu
    {
        [Inject] public GamingStatsManager statManager = null;
        /// <summary>
        /// Handed to the LevelController built in InternalAwake.
        /// </summary>
        [Inject] protected ILevelBundleManager cn = null;
        
        /// <summary>
        /// The most recently awakened play scene; other code reaches the active scene through it,
        /// and it is not cleared in OnDestroy.
        /// </summary>
        static public ScPlayBase m_CurrentScene = null;
        /// <summary>
        /// The tap count of the master finger this frame, or 0 when that finger is not touching.
        /// </summary>
        static public int TouchCount = 0;
        
        public MouseController mouseController;
        public ActionManager actionManager;
        public MthDecor decor;
        public MthTutoMgr tutorialManager;
        public LevelController levelController;
        public LevelResult levelResult;
        
        /// <summary>
        /// While true, every Update checks each side of the equation for a lone zero; Start sets it
        /// back to true.
        /// </summary>
        public bool m_CheckZeroLock = true;
    
        /// <summary>
        /// Button sizes come from the texture sizes and are scaled by 1.5 on small screens, so a
        /// 64-pixel texture gives 96.
        /// </summary>
        protected int m_WidthUndo;
        protected int m_HeightUndo;
        protected int m_WidthReplay;
        protected int m_HeightReplay;

        public string m_CurrentLevelStringId = "";
        public int m_CurrentLevelIntIdx = 0;
        
        public CardLineHistory historyManager = null;
        /// <summary>
        /// Created in ScStart from the prototype's m_FxRadar; FixedUpdate and OnGUI skip it while
        /// it is null.
        /// </summary>
        protected ActionAnimX m_ActionAnimX = null;

        public virtual void Start()
        {
            // Static flags shared by every CardLineHistory user. History is active unless the mode
            // is No, and line checking is on for the three NextLine modes.
            CardLineHistory.m_Activated = levelController.levelPrototype.m_HistoryMode != LevelPrototype.HistoryMode.No;
            CardLineHistory.m_HistMode = levelController.levelPrototype.m_HistoryMode;
            CardLineHistory.m_CheckLine = (
                levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineAutomatic
                || levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineCorrection
                || levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineHighlighted
                );

            // Built only after the static flags above are set.
            historyManager = new CardLineHistory(this);
            
            if (!levelController.levelPrototype.m_Guidance)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.GameNoHelp;
                // Without guidance, automatic application is turned off for every rule of the
                // level.
                foreach (RlRuleMgr.RuleInfo lRule in levelController.levelPrototype.m_LRule)
                {
                    lRule.m_Auto = false;
                }
            }
            else
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }

            // Runs after the guidance branch so it can override GameNoHelp: an unguided level in
            // NextLineCorrection mode still counts as Game.
            if (!levelController.levelPrototype.m_Guidance && levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineCorrection)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }

            m_CheckZeroLock = true;

            // The subclass hook runs last, after history and level type are configured.
            ScStart();
        }
    
        
        public void Update()
        {
            // When InternalUpdate returns true, the history is killed and ScOnDestroy runs before
            // the rest of this frame is skipped.
            if (InternalUpdate()) {
                historyManager.Kill ();
                ScOnDestroy ();
                return;
            }
            // Reset every frame. If several touches carry the master finger id, the last one read
            // wins.
            TouchCount = 0;
            foreach (Touch touch in Input.touches)
                if (touch.fingerId == MouseFingerAdv.m_MasterFinger)
                    TouchCount = touch.tapCount;

            ScUpdate();

            if (CardLineHistory.m_Activated) {
                historyManager.Update ();
            }
            
            if(m_CheckZeroLock)
                LockZero();
        }
        
        /// <summary>
        /// Checks each side separately and queues ActionBlockAloneZero when all the side's
        /// descendant cards amount to a single unlocked number whose absolute value equals zero.
        /// Both sides are cast to CardGroupAdd.
        /// </summary>
        public void LockZero()
        {
            CardGroupAdd LeftSide = (CardGroupAdd)levelController.GetEqtLine().m_LeftSide;
            CardGroupAdd RightSide = (CardGroupAdd)levelController.GetEqtLine().m_RightSide;
            List<Card> children = new List<Card>();
            LeftSide.GetAllChildRecus(ref children);
            if (children.Count == 1 && children[0] is CardElementNumber && children[0].CompareAbsoluteValue(CardPrototypeBank.m_CardZero) == 0)
            {
                if (!((CardElementNumber)children[0]).m_Locked)
                    actionManager.Add(new ActionBlockAloneZero(children[0]));
            }

            // The list is reused, so it is cleared to keep left-side cards out of the right-side
            // count.
            children.Clear();
            RightSide.GetAllChildRecus(ref children);
            if (children.Count == 1 && children[0] is CardElementNumber && children[0].CompareAbsoluteValue(CardPrototypeBank.m_CardZero) == 0)
            {
                if (!((CardElementNumber)children[0]).m_Locked)
                    actionManager.Add(new ActionBlockAloneZero(children[0]));
            }
        }
        

        public void FixedUpdate()
        {
            // With a tutorial manager present, the scene hook, actions and level controller step
            // in this order, and only while the tutorial is not blocking. The tutorial's own
            // FixedUpdate runs either way.
            if (tutorialManager != null)
            {
                if (!tutorialManager.IsBlocking())
                {
                    ScFixedUpdate();
                    actionManager.FixedUpdate();
                    levelController.FixedUpdate();
                    levelController.FixedUpdateEnd();
                }
                tutorialManager.FixedUpdate();
            }

            if (m_ActionAnimX != null)
            {
                // The animation steps even while the tutorial blocks.
                m_ActionAnimX.DoAction();
            }
        }
        
        protected override void OnGUI()
        {
            base.OnGUI();

            if (!tutorialManager.IsBlocking())
            {
                if (m_ActionAnimX != null)
                {
                    m_ActionAnimX.OnGUI();
                }
            }

            ScOnGUI();
            if (CardLineHistory.m_Activated) {				
                historyManager.OnGUI ();
            }
            
            // Mouse state is drawn only in the Debug editor mode.
            if (AppStatusManager.editorMode == AppStatusManager.EditorMode.Debug)
            {
                mouseController.OnGui();
            }

            if (levelController != null)
            {
                // Draws the GUI of the solution reader and of the recorder.
                levelController.m_Reader.OnGUI();
                levelController.m_Recoder.OnGUI();
            }
        }
        
        public void OnDestroy()
        {
            ScOnDestroy();
        }

        protected virtual void OnReplayButtonClicked()
        {
            PlayClickButtonSound();
        }
        
        protected virtual void OnUndoMoveClicked()
        {
            PlayClickButtonSound();
        }
        
        protected override void InternalAwake()
        {
            base.InternalAwake();
            // Set first, so code running during construction below can already reach this scene.
            m_CurrentScene = this;
            
            actionManager = new ActionManager();
            actionManager.Start();
            mouseController = new MouseController(appStatusManager);
            mouseController.AdaptToScreen();
 
            levelController = new LevelController(this, appStatusManager, cn);
            // LevelResult takes the level controller, so it has to be built after it.
            levelResult = new LevelResult(levelController);
            
            decor = new MthDecor(chapterManager);
            tutorialManager = new MthTutoMgr(this);
            
            m_TexReplayButtonUp = (Texture2D)Resources.Load("Images/HUD/RestartBtnU");
            m_TexReplayButtonDown = (Texture2D)Resources.Load("Images/HUD/RestartBtnD");
            m_TexUndoButtonUp = (Texture2D)Resources.Load("Images/HUD/UndoBtnU");
            m_TexUndoButtonDown = (Texture2D)Resources.Load("Images/HUD/UndoBtnD");
            m_TexHintButton = (Texture2D)Resources.Load("Images/Fx/BTN05");

            // Sizes are read straight from the loaded textures.
            m_WidthUndo = m_TexUndoButtonUp.width;
            m_HeightUndo = m_TexUndoButtonUp.height;
            m_WidthReplay = m_TexReplayButtonUp.width;
            m_HeightReplay = m_TexReplayButtonUp.height;
            
            if (appStatusManager.screen == AppStatusManager.Screen.Small)
            {
                m_WidthUndo = (int)(m_WidthUndo * 1.5);
                m_HeightUndo = (int)(m_HeightUndo * 1.5);
                
                m_WidthReplay = (int)(m_WidthReplay * 1.5);
                m_HeightReplay = (int)(m_HeightReplay * 1.5);
            }
            
            // Both rects start where the replay button sits against the right edge in iPad units.
            // The undo rect is then moved left by its own adapted width, and the hint rect copies
            // it and moves another 1.2 of its width further left.
            m_RButtonReplay = GUIUtility.AdaptToScreenRect(new Rect(GUIUtility.IpadScreen.x - m_WidthReplay, 0, m_WidthReplay, m_HeightReplay));
            m_RButtonUndo = GUIUtility.AdaptToScreenRect(new Rect(GUIUtility.IpadScreen.x - m_WidthReplay, 0, m_WidthUndo, m_HeightUndo));

            m_RButtonUndo.x -= m_RButtonUndo.width;
            m_RButtonHint = m_RButtonUndo;
            m_RButtonHint.x -= m_RButtonHint.width * 1.2f;
        }

        public virtual void ScStart()
        {
            // Frees unused assets and clears debug output before the back button, decor and
            // animation are set up for this level.
            Resources.UnloadUnusedAssets();
            DebugManager.Clear();
            
            CreateBackButton("");

            decor.Start(m_CurrentLevelIntIdx);
            m_ActionAnimX = new ActionAnimX(levelController.levelPrototype.m_FxRadar);
        }

        /// <summary>
        /// The default restart only clears the buttons and their cache; subclasses extend it.
        /// </summary>
        public virtual void ScRestartLevel()
        {
            ButtonManager.Instance.ClearAllButtons();
            ButtonManager.Instance.ClearCache();
        }

        public virtual void ScUpdate()
        {
            // When event rects are forced, the list of touchable areas is rebuilt every frame and
            // given to MouseFingerAdv: both equation sides, the deck, the rule manager's rects,
            // every button, and the kill zones of bracket list 1.
            if (MouseFingerAdv.m_EventRectForced)
            {
                List<Rect> listEventRect = new List<Rect>();
                listEventRect.AddRange(((CardGroup)(LevelController.instance.GetEqtLine().m_RightSide)).GetLRectVisible());
                listEventRect.AddRange(((CardGroup)(LevelController.instance.GetEqtLine().m_LeftSide)).GetLRectVisible());
                listEventRect.AddRange(LevelController.instance.m_CardGroupDeck.GetLRectVisible());
                LevelController.instance.ruleManager.GetLEventRect(ref listEventRect);

                for (int i = 0; i < ButtonManager.Instance.buttons.Count; ++i)
                    listEventRect.Add(ButtonManager.Instance.buttons[i].GetTrueRect2());

                CardFuncBracket cardBracket = CardFuncBracket.GetInstance();
                listEventRect.AddRange(cardBracket.GetLKilZone(cardBracket.GetListBracket(1)));

                MouseFingerAdv.SetLEventRect(listEventRect);
            }

            mouseController.Update();
            // Slide handling runs only for multi-touch.
            if (MouseFinger.m_IsMultiTouch)
                MouseFingerAdv.UpdateToucheSlide();

            if (isLeavingScene)
                return;

            if (tutorialManager == null)
                return;
            // The tutorial's Update runs only while it blocks or when the current mouse event is a
            // drag end.
            if (tutorialManager.IsBlocking() || mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
                tutorialManager.Update();
        }

        public virtual void ScFixedUpdate()
        {
            decor.FixedUpdate();
        }

        public virtual void ScOnGUI()
        {
        }
        
        /// <summary>
        /// Shared cleanup, called from OnDestroy and from Update when InternalUpdate reports true.
        /// </summary>
        public virtual void ScOnDestroy()
        {
            ButtonManager.Instance.ClearAllButtons();
            ButtonManager.Instance.ClearCache();
        }
        
        /// <summary>
        /// Empty hook for subclasses that show an avatar.
        /// </summary>
        public virtual void SetAvatarState(MthDecorAvatar.State _state, Card _Card)
        {
        }
    }
}
