/*
 * Runs a Unity scene that switches, through a static mode field, between editing an equation level
 * prototype and play-testing it. In edition mode ScStart builds the finder, rules, deck, params
 * and rubber buttons, and GUI_Editor draws the level fields. Before saving or testing,
 * ComputeLvlEditorPto writes the board back into the shared static prototype. In play-test mode
 * InitHist sets history and guidance from that prototype, and a win stores the move count and the
 * solved side. Every mode switch clears all buttons and then reruns InternalAwake followed by
 * ScStart, so those two calls must stay paired. A configurable solver keeps applying
 * simplification delegates to an equation until nothing changes or a loop cap is reached.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Core.Tutorials;
using TalreLin.Algebra.Core.Tutorials.Tuto2;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using ActionBlockInput = TalreLin.Algebra.Core.Actions.ActionMisc.ActionBlockInput;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using TalreLin.Algebra.Core.Player;

namespace TalreLin.Algebra.Menus.Levels
{
	public class ScPlayEditor2 : ScPlayBase
	{
		/// <summary>
		/// Static, so the mode survives scene restarts. InternalAwake, ScStart, ScUpdate and
		/// ScOnGUI all branch on it. It is set back to Edition when the scene is left or when a
		/// test returns to the editor.
		/// </summary>
		public static ScPlayEditor2.EditorMode m_EditorMode = ScPlayEditor2.EditorMode.Edition;

		public static string m_CurrentChapter = "";

		/// <summary>
		/// Set in ScStart to Screen.width / 1024, so every scaled offset doubles on a 2048-wide
		/// screen. Rects built before ScStart runs use the previous value.
		/// </summary>
		public static float m_AdaptToScreen = 0f;

		public static float m_AdaptToScreenY = 0f;

		/// <summary>
		/// Position in FuncVerification.m_LEqt shown by the play-test Next and Prec buttons; Solve
		/// resets it to 0.
		/// </summary>
		public int m_SolverIndex;

		/// <summary>
		/// While true, ScUpdate reopens the finder every frame it is closed. Selecting a file or a
		/// prototype sets it to false.
		/// </summary>
		public static bool m_StartScreen = true;

		/// <summary>
		/// These button fields are static so the finder and params instances outlive
		/// ClearAllButtons; ScStart re-adds them to ButtonManager instead of rebuilding them.
		/// ScUpdate nulls all five when the scene is left.
		/// </summary>
		public static BtFinder m_BtFinder;

		public static BtRules m_BtRules;

		public static BtDeck m_BtDeck;

		public static BtParams m_BtParams;

		public static BtRubber m_BtRubber;

		public Texture2D m_FondEditor;

		/// <summary>
		/// Four-state slide of the intro-text and card-delay panel. GUI_Editor moves Close to
		/// Opening and Open to Closing, and ScUpdate animates the two moving states until the panel
		/// reaches its edge.
		/// </summary>
		public ScPlayEditor2.NewPowerState m_NewPowState = ScPlayEditor2.NewPowerState.Close;

		public string m_BgPath = "Images/fond/";

		public string m_BgLevelName = "";

		/// <summary>
		/// Text mirror of the prototype's m_BestCountPossible. GUI_Editor parses it back only when
		/// the text changes, and the win branch in ScUpdate overwrites it.
		/// </summary>
		public string m_BestCountStr = "0";

		/// <summary>
		/// These zero rects are placeholders; ScStart replaces each one with a rect scaled to the
		/// current screen.
		/// </summary>
		public Rect m_RectBestCountField = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBestCountLabel = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectCurCountLabel = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBgTxtField = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectTutoLabelField = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectTutoBtField = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectTutoGridField = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtLoadBg = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtTester = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtSave = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtChapter = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtBackToEditor = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectNewPowerString = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectNewPowerFloat = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtNewPower = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtDelayCardApparition = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectBtSolver = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectNbrStarsRequired = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectPlayRecordSolution = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectRecordTest = new Rect(0f, 0f, 0f, 0f);

		public Rect m_RectCompareValue = new Rect(0f, 0f, 0f, 0f);

		public string m_NewPowerString = "";

		/// <summary>
		/// Nine flags aligned with m_StepName, each enabling one phase of TestSolverEqt. Index 8
		/// decides whether the solver's outer loop repeats at all.
		/// </summary>
		private bool[] m_Steps;

		/// <summary>
		/// Eight flags aligned with m_RuleName. TestSolverEqt turns indexes 0 to 6 into
		/// simplification delegates.
		/// </summary>
		private bool[] m_RulesSimplify;

		private string[] m_RuleName;

		private string[] m_StepName;

		/// <summary>
		/// Toggle buttons whose m_Toggle values ScUpdate copies into m_RulesSimplify and m_Steps
		/// every frame. They are activated only while the solver panel is shown.
		/// </summary>
		private BtToggle[] m_VfLBtRules;

		private BtToggle[] m_VfLBtSteps;

		public VerificationManager m_VfMgr;

		/// <summary>
		/// Guards InternalAwake so that only the first awake creates an empty prototype; later
		/// restarts keep the one being edited. Leaving the scene sets it back to true.
		/// </summary>
		public static bool m_once = true;

		public int m_NbrStarsRequired;

		public bool m_ShowSolver;

		/// <summary>
		/// Filled lazily by InitLBackground the first time the background picker opens.
		/// </summary>
		public Texture2D[] m_LBackgournd;

		public float m_FloatDelay;

		/// <summary>
		/// Entries of the tutorial selection grid. Index 0, "None", is stored on the prototype as
		/// an empty m_IntroTuto.
		/// </summary>
		public string[] m_LIntroTuto;

		private int m_CurrentTutoSel;

		private bool m_IsTutoSelOpened;

		private bool m_IsLoadBgSelOpened;

		/// <summary>
		/// Set by finder events and consumed at the start of the next ScUpdate, which calls
		/// RestartEditor, so the rebuild happens on the next update rather than inside the event
		/// handler.
		/// </summary>
		public bool m_RestartScene;

		/// <summary>
		/// When true, ScStart skips the simulated clicks on the all-rules and guidance buttons,
		/// then clears the flag.
		/// </summary>
		public bool m_ReloadPto;

		/// <summary>
		/// Prototype shared by every step of the editor. Finder events replace it,
		/// ComputeLvlEditorPto fills it from the board, SaveFile copies it into the finder list,
		/// and a test hands it to LevelController.
		/// </summary>
		public static LevelPrototype m_LvlPtoEdition;

		/// <summary>
		/// Holds Time.time + 2 when a warning is raised; GUI_Editor draws the warning while the
		/// current time is still before this value.
		/// </summary>
		public float m_WarningTimeStart;

		public bool m_AutoRecordLvl;

		/// <summary>
		/// Set once a test recording stops, so AutoRecordLvl does not start a second recording in
		/// the same test; ScStart clears it.
		/// </summary>
		public bool m_RecordDone;

		public enum EditorMode
		{
			Edition,
			PlayTest
		}

		public enum NewPowerState
		{
			Open,
			Close,
			Opening,
			Closing
		}

		/// <summary>
		/// One solver simplification step. It edits the line in place through the ref parameter and
		/// returns true when it changed something.
		/// </summary>
		public delegate bool EqtFunction(ref CardLine _mcl);

		/// <summary>
		/// Line checking starts off; InitHist turns it back on only for the NextLine history modes.
		/// </summary>
		public ScPlayEditor2()
		{
			CardLineHistory.m_CheckLine = false;
		}

		protected override void InternalAwake()
		{
			this.cn.SwitchToDefault();
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
			// Rule activation is forced only while editing; ScStart clears the flag for play-test.
			if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.Edition)
			{
				RlRuleBase.m_ForceActivation = true;
			}
			// Only the first awake creates an empty inline prototype, before base.InternalAwake
			// runs and the level controller starts.
			if (ScPlayEditor2.m_once)
			{
				ScPlayEditor2.m_LvlPtoEdition = LevelPrototype.CreateEmptyLvlPto();
				ScPlayEditor2.m_LvlPtoEdition.m_FormatInLine = true;
				ScPlayEditor2.m_once = false;
			}
			base.InternalAwake();
			ScMenuChap.StartChapter_LL(0);
			this.levelController.Start("");
			CardPrototypeBank.FlushAllTexture();
			this.statManager.NotifyLevelStart(this.levelController);
		}

		/// <summary>
		/// Derives the static history settings from the prototype's HistoryMode. Any non-default
		/// mode activates history, and only the three NextLine modes enable line checking.
		/// </summary>
		public void InitHist()
		{
			CardLineHistory.m_Activated = (this.levelController.levelPrototype.m_HistoryMode != default(LevelPrototype.HistoryMode));
			CardLineHistory.m_HistMode = this.levelController.levelPrototype.m_HistoryMode;
			CardLineHistory.m_CheckLine = (this.levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineAutomatic || this.levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineCorrection || this.levelController.levelPrototype.m_HistoryMode == LevelPrototype.HistoryMode.NextLineHighlighted);
			// Without guidance the level type becomes GameNoHelp and every rule in the prototype's
			// list has m_Auto turned off.
			if (!this.levelController.levelPrototype.m_Guidance)
			{
				LevelTypeUtility.levelType = LevelTypeUtility.LevelType.GameNoHelp;
				foreach (RlRuleMgr.RuleInfo ruleInfo in this.levelController.levelPrototype.m_LRule)
				{
					ruleInfo.m_Auto = false;
				}
			}
			else
			{
				LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
			}
			// NoHelp overrides the settings above. It disables every normal tool, then re-enables
			// six deck, turn and destruction rules, and forces history on without line checking.
			if (CardLineHistory.m_HistMode == LevelPrototype.HistoryMode.NoHelp)
			{
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.DisableAll();
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_IsAvalaible = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToDiv.m_IsActive = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToAdd.m_IsActive = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToBubble.m_IsActive = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleDeckToMult.m_IsActive = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleTurnInDeck.m_IsActive = true;
				this.levelController.ruleManager.m_ToolMgr.m_ToolNormal.m_RuleCardDestruction.m_IsActive = true;
				CardLineHistory.m_Activated = true;
				CardLineHistory.m_CheckLine = false;
			}
			// The history manager is created after all the statics above have been set.
			this.historyManager = new CardLineHistory(this);
		}

		public override void ScStart()
		{
			base.ScStart();
			ButtonManager.Instance.ClearCache();
			base.CreateBackButton("ScCreateChapter");
			if (this.m_FondEditor == null)
			{
				this.m_FondEditor = (Resources.Load("Images/Editor/fond") as Texture2D);
				GameObject.Find("Fond").GetComponent<GUITexture>().texture = this.m_FondEditor;
			}
			// Every rect built below scales with this ratio. Example: on a 1536-wide screen it is
			// 1.5, so an offset of 180 becomes 270 pixels.
			ScPlayEditor2.m_AdaptToScreen = (float)Screen.width / 1024f;
			if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.Edition)
			{
				RlRuleBase.m_ForceActivation = true;
				CardLineHistory.m_Activated = false;
				this.levelController.ruleManager.m_ToolMgr.m_ShowToolBar = true;
				// Places the create-card tool 180 units above the bottom of GUIUtility.IpadScreen.
				this.levelController.ruleManager.m_ToolMgr.GetTool("RlToolCreateCard").m_Where.y = (float)GUIUtility.IpadScreen.y - 180f;
				// On the first start the finder is built and its file, directory and prototype
				// events are wired to this scene. Later starts only re-add the kept instance to
				// ButtonManager, which avoids adding the handlers a second time.
				if (ScPlayEditor2.m_BtFinder == null)
				{
					ScPlayEditor2.m_BtFinder = new BtFinder(ScPlayEditor2.m_CurrentChapter);
					ScPlayEditor2.m_BtFinder.m_SelectFileSelectionFunc += new BtFinder.FinderFunc(this.EventFileSelected);
					ScPlayEditor2.m_BtFinder.m_NewFile += new BtFinder.FinderFunc(this.EventNewFile);
					ScPlayEditor2.m_BtFinder.m_DuplicateFile += new BtFinder.FinderFunc(this.EventDuplicateFile);
					ScPlayEditor2.m_BtFinder.m_DelFile += new BtFinder.FinderFunc(this.EventDelFile);
					ScPlayEditor2.m_BtFinder.m_NewDirectory += new BtFinder.FinderFunc(this.EventNewDirectory);
					ScPlayEditor2.m_BtFinder.m_DelDirectory += new BtFinder.FinderFunc(this.EventDelDirectory);
					ScPlayEditor2.m_BtFinder.m_DuplicateDirectory += new BtFinder.FinderFunc(this.EventDuplicateDirectory);
					ScPlayEditor2.m_BtFinder.m_BlockRootDirectory = true;
					ScPlayEditor2.m_BtFinder.m_SelectLvlPto += new BtFinder.FinderFuncPto(this.EventLvlPtoSelected);
				}
				else
				{
					ButtonManager.Instance.AddButton(ScPlayEditor2.m_BtFinder);
				}
				ScPlayEditor2.m_BtFinder.m_EditionOption = true;
				// Rules, deck and rubber are rebuilt on every start, while finder and params
				// persist between starts.
				ScPlayEditor2.m_BtRules = new BtRules();
				ButtonManager.Instance.AddButton(ScPlayEditor2.m_BtRules);
				ScPlayEditor2.m_BtDeck = new BtDeck();
				ScPlayEditor2.m_BtDeck.m_DeckMode = ScPlayEditor2.m_LvlPtoEdition.m_DeckMode;
				if (ScPlayEditor2.m_BtParams == null)
				{
					ScPlayEditor2.m_BtParams = new BtParams();
				}
				else
				{
					ButtonManager.Instance.AddButton(ScPlayEditor2.m_BtParams);
				}
				ScPlayEditor2.m_BtRubber = new BtRubber();
				// On a fresh start the all-rules button is clicked by simulation, with m_Activated
				// raised only for the click. The guidance button is clicked only when its toggle
				// is on, and is deactivated again afterwards.
				if (!this.m_ReloadPto)
				{
					ScPlayEditor2.m_BtRules.m_BtAllRules.m_Activated = true;
					ScPlayEditor2.m_BtRules.m_BtAllRules.SimulClicked();
					ScPlayEditor2.m_BtRules.m_BtAllRules.m_Activated = false;
					ScPlayEditor2.m_BtParams.m_BtGuidance.m_Activated = true;
					if (ScPlayEditor2.m_BtParams.m_BtGuidance.m_Toggle)
					{
						ScPlayEditor2.m_BtParams.m_BtGuidance.SimulClicked();
					}
					ScPlayEditor2.m_BtParams.m_BtGuidance.m_Activated = false;
				}
				this.m_BestCountStr = ScPlayEditor2.m_LvlPtoEdition.m_BestCountPossible.ToString();
			}
			else
			{
				RlRuleBase.m_ForceActivation = false;
				this.levelController.ruleManager.m_ToolMgr.m_ShowToolBar = true;
			}
			// Right-hand column, 180 scaled units from the right edge and stacked by bottom
			// offsets. Example: at 1024x768 the save rect is (844, 698, 150, 40). The
			// back-to-editor rect equals the save rect, and the play-solution rect equals the
			// tester rect, because each pair is drawn in a different mode.
			this.m_RectRecordTest = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 150f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 20f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBtTester = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 120f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBtSave = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 70f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBtChapter = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 170f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBtBackToEditor = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 70f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectPlayRecordSolution = new Rect((float)Screen.width - 180f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 120f * ScPlayEditor2.m_AdaptToScreen, 150f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBestCountField = new Rect(515f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 40f * ScPlayEditor2.m_AdaptToScreen, 50f, 25f);
			this.m_RectBestCountLabel = new Rect(400f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 40f * ScPlayEditor2.m_AdaptToScreen, 110f, 40f);
			this.m_RectCurCountLabel = new Rect(400f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height - 80f * ScPlayEditor2.m_AdaptToScreen, 110f, 40f);
			this.m_RectBgTxtField = new Rect(60f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen, 60f * ScPlayEditor2.m_AdaptToScreen, 20f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectBtLoadBg = new Rect(150f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen, 75f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectNbrStarsRequired = new Rect(260f * ScPlayEditor2.m_AdaptToScreen, 10f * ScPlayEditor2.m_AdaptToScreen, 75f * ScPlayEditor2.m_AdaptToScreen, 50f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectTutoLabelField = new Rect((float)Screen.width - 270f * ScPlayEditor2.m_AdaptToScreen, 20f, 200f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectTutoBtField = new Rect((float)Screen.width - 450f * ScPlayEditor2.m_AdaptToScreen, 10f, 160f * ScPlayEditor2.m_AdaptToScreen, 60f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectTutoGridField = new Rect((float)Screen.width - 450f * ScPlayEditor2.m_AdaptToScreen, 70f, 380f * ScPlayEditor2.m_AdaptToScreen, (float)(Screen.height - 70));
			// The panel starts 40 scaled units from the right edge, mostly off screen; ScUpdate
			// slides it in and out.
			this.m_RectBtNewPower = new Rect((float)Screen.width - 40f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height / 2f, 190f, 30f);
			this.m_RectBtDelayCardApparition = new Rect((float)Screen.width - 40f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height / 2f + 70f, 190f, 30f);
			this.m_RectNewPowerString = new Rect((float)Screen.width - 40f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height / 2f + 30f, 190f, 40f);
			this.m_RectNewPowerFloat = new Rect((float)Screen.width - 40f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height / 2f + 100f, 190f, 40f);
			this.m_RectBtSolver = new Rect((float)Screen.width - 250f * ScPlayEditor2.m_AdaptToScreen, 10f, 80f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			this.m_RectCompareValue = new Rect((float)Screen.width - 140f * ScPlayEditor2.m_AdaptToScreen, 10f, 80f * ScPlayEditor2.m_AdaptToScreen, 40f * ScPlayEditor2.m_AdaptToScreen);
			if (ScPlayEditor2.m_LvlPtoEdition != null)
			{
				this.m_BgLevelName = ScPlayEditor2.m_LvlPtoEdition.m_BackgroundImage;
			}
			// Rebuilt on every start; the grid shows these names in this order.
			this.m_LIntroTuto = new string[]
			{
				"None",
				typeof(MthTutoCleanBothSides).Name,
				typeof(MthTutoKill0s).Name,
				typeof(MthTutoGoal2).Name,
				typeof(MthTutoTurn).Name,
				typeof(MthTutoTurnInMult).Name,
				typeof(MthTutoXmXTo0).Name,
				typeof(MthTutoXdivXTo1).Name,
				typeof(MthTutoKill1).Name,
				typeof(MthTutoAppears1).Name,
				typeof(MthTutoNMultN).Name,
				typeof(MthTutoNAddN).Name,
				typeof(MthTutoADivA).Name,
				typeof(MthTutoNAAddNA).Name,
				typeof(MthTutoDeckToAdd).Name,
				typeof(MthTutoDeckToMult).Name,
				typeof(MthTutoDeckToDiv).Name,
				typeof(MthTutoOnlyBox).Name,
				typeof(MthTutoTooManyBoxes).Name,
				typeof(MthTutoTurnInMult).Name,
				typeof(MthTutoTurnOnlyCard).Name,
				typeof(MthTutoNaddNToN).Name,
				typeof(MthTutoAddOnWrongSide).Name,
				typeof(MthTutoXTransformation).Name,
				typeof(MthTuto2SeeBothSide).Name,
				typeof(MthTutoNinja2Sides).Name,
				typeof(MthTutoDistribute).Name,
				typeof(MthTutoDistribute2).Name,
				typeof(MthTutoFactorize).Name,
				typeof(MthTutoFactorizeDiv).Name,
				typeof(MthTutoCreateCard).Name,
				typeof(MthTutoCreateCard2).Name,
				typeof(MthTutoAntiCreateCard).Name,
				typeof(MthTutoChangeSide).Name,
				typeof(MthTutoSplitN).Name,
				typeof(MthTutoKillBubble).Name,
				typeof(MthTutoDeckToBubble).Name,
				typeof(MthTutoMoveToBubble).Name,
				typeof(MthTutoCreateAOnA).Name
			};
			// Only play-test sets up history; in edition mode history stays off (set earlier in
			// ScStart).
			if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest)
			{
				this.InitHist();
			}
			if (this.m_ReloadPto)
			{
				this.m_ReloadPto = false;
			}
			// Loads the panel fields from the prototype, so ComputeLvlEditorPto writes the same
			// values back unless they are edited.
			this.m_NewPowerString = ScPlayEditor2.m_LvlPtoEdition.m_NewPowerKey;
			this.m_FloatDelay = ScPlayEditor2.m_LvlPtoEdition.m_DelayBeforeCardApparition;
			// Runs after the rects above are set, because the solver toggles are positioned
			// relative to m_RectBtSolver.
			this.InitVerifDebugger();
			this.m_RecordDone = false;
			this.decor.LoadLevelBackground();
		}

		/// <summary>
		/// Builds the solver debug toggles. Each starts enabled and each is registered with
		/// ButtonManager, so it must run again after any ClearAllButtons.
		/// </summary>
		private void InitVerifDebugger()
		{
			this.m_VfMgr = new VerificationManager();
			this.m_Steps = new bool[9];
			this.m_StepName = new string[9];
			for (int i = 0; i < this.m_Steps.Length; i++)
			{
				this.m_Steps[i] = true;
			}
			this.m_RulesSimplify = new bool[8];
			for (int j = 0; j < this.m_RulesSimplify.Length; j++)
			{
				this.m_RulesSimplify[j] = true;
			}
			this.m_RuleName = new string[8];
			this.m_RuleName[0] = "Kill1";
			this.m_RuleName[1] = "XDivX";
			this.m_RuleName[2] = "NXAddNX";
			this.m_RuleName[3] = "NMultN";
			this.m_RuleName[4] = "XminX";
			this.m_RuleName[5] = "NAddN";
			this.m_RuleName[6] = "Kill0";
			this.m_RuleName[7] = "Bracket";
			this.m_StepName[0] = "IsQuadratic";
			this.m_StepName[1] = "AllXDeno";
			this.m_StepName[2] = "ApplyEqtFunc";
			this.m_StepName[3] = "IsolateX";
			this.m_StepName[4] = "DoAllSimp";
			this.m_StepName[5] = "FreeX";
			this.m_StepName[6] = "AllXOnSameSide";
			this.m_StepName[7] = "Factorise";
			this.m_StepName[8] = "Loop";
			this.m_VfLBtRules = new BtToggle[8];
			for (int k = 0; k < this.m_VfLBtRules.Length; k++)
			{
				this.m_VfLBtRules[k] = new BtToggle(this.m_RuleName[k], this.m_RulesSimplify[k]);
				this.m_VfLBtRules[k].m_Position = Vector2.zero;
				// The rule toggles sit in a column 15 scaled units from the right edge, and the
				// step toggles in a column 200 scaled units from it. Each row is 30 below the
				// previous one. Example: with the solver button at y 10, row 0 is at 90 and row 1
				// at 120.
				this.m_VfLBtRules[k].m_BtPixelInset = new Vector2((float)Screen.width - 15f * ScPlayEditor2.m_AdaptToScreen, this.m_RectBtSolver.y + 50f + (float)(k + 1) * 30f);
				this.m_VfLBtRules[k].m_Activated = this.m_ShowSolver;
				ButtonManager.Instance.AddButton(this.m_VfLBtRules[k]);
			}
			this.m_VfLBtSteps = new BtToggle[9];
			for (int l = 0; l < this.m_StepName.Length; l++)
			{
				this.m_VfLBtSteps[l] = new BtToggle(this.m_StepName[l], this.m_Steps[l]);
				this.m_VfLBtSteps[l].m_Position = Vector2.zero;
				this.m_VfLBtSteps[l].m_BtPixelInset = new Vector2((float)Screen.width - 200f * ScPlayEditor2.m_AdaptToScreen, this.m_RectBtSolver.y + 50f + (float)(l + 1) * 30f);
				this.m_VfLBtSteps[l].m_Activated = this.m_ShowSolver;
				ButtonManager.Instance.AddButton(this.m_VfLBtSteps[l]);
			}
		}

		/// <summary>
		/// Called when ScUpdate finds m_RestartScene set. It clears all buttons, forces edition
		/// mode and closes the panel, then reruns awake and start. The star count is read from the
		/// prototype last, after the rebuild.
		/// </summary>
		private void RestartEditor()
		{
			ButtonManager.Instance.ClearAllButtons();
			ScPlayEditor2.m_EditorMode = ScPlayEditor2.EditorMode.Edition;
			this.m_NewPowState = ScPlayEditor2.NewPowerState.Close;
			this.m_NewPowerString = "";
			this.m_FloatDelay = 0f;
			this.InternalAwake();
			this.ScStart();
			ScPlayEditor2.m_BtFinder.m_RestartScene = false;
			this.m_NbrStarsRequired = ScPlayEditor2.m_LvlPtoEdition.m_NbrStarsRequired;
		}

		public override void ScUpdate()
		{
			// Restart is handled before anything else, so the rest of this update runs on the
			// rebuilt scene.
			if (this.m_RestartScene)
			{
				this.m_RestartScene = false;
				this.RestartEditor();
			}
			// Leaving drops the static buttons and resets m_once and the mode, so the next entry
			// into the scene starts with a fresh prototype and new buttons.
			if (this.isLeavingScene)
			{
				ButtonManager.Instance.ClearAllButtons();
				ScPlayEditor2.m_BtDeck = null;
				ScPlayEditor2.m_BtFinder = null;
				ScPlayEditor2.m_BtParams = null;
				ScPlayEditor2.m_BtRubber = null;
				ScPlayEditor2.m_BtRules = null;
				ScPlayEditor2.m_once = true;
				ScPlayEditor2.m_EditorMode = ScPlayEditor2.EditorMode.Edition;
			}
			base.ScUpdate();
			// Forces the finder open while nothing is selected (index -1) or while the start
			// screen flag is still set.
			if (ScPlayEditor2.m_BtFinder != null && (BtFinder.m_IndexSelected == -1 || ScPlayEditor2.m_StartScreen) && !ScPlayEditor2.m_BtFinder.m_Open)
			{
				ScPlayEditor2.m_BtFinder.SimulClicked();
			}
			if (this.isLeavingScene)
			{
				ButtonManager.Instance.ClearAllButtons();
			}
			// Slides the panel at 100 pixels per second until its x reaches 200 scaled units from
			// the right edge. Example: on a 1024 screen it moves from 984 to 824, which takes
			// about 1.6 seconds.
			if (this.m_NewPowState == ScPlayEditor2.NewPowerState.Opening)
			{
				if (this.m_RectBtNewPower.x > (float)Screen.width - 200f * ScPlayEditor2.m_AdaptToScreen)
				{
					this.m_RectBtNewPower.x = this.m_RectBtNewPower.x - Time.deltaTime * 100f;
					this.m_RectBtDelayCardApparition.x = this.m_RectBtDelayCardApparition.x - Time.deltaTime * 100f;
					// The text area and the delay field follow the new-power button's x.
					this.m_RectNewPowerString.x = (this.m_RectNewPowerFloat.x = this.m_RectBtNewPower.x);
				}
				else
				{
					this.m_NewPowState = ScPlayEditor2.NewPowerState.Open;
				}
			}
			// Closing moves the panel the other way at the same speed until it is back at 40
			// scaled units from the right edge.
			if (this.m_NewPowState == ScPlayEditor2.NewPowerState.Closing)
			{
				if (this.m_RectBtNewPower.x < (float)Screen.width - 40f * ScPlayEditor2.m_AdaptToScreen)
				{
					this.m_RectBtNewPower.x = this.m_RectBtNewPower.x + Time.deltaTime * 100f;
					this.m_RectBtDelayCardApparition.x = this.m_RectBtDelayCardApparition.x + Time.deltaTime * 100f;
					this.m_RectNewPowerString.x = (this.m_RectNewPowerFloat.x = this.m_RectBtNewPower.x);
				}
				else
				{
					this.m_NewPowState = ScPlayEditor2.NewPowerState.Close;
				}
			}
			this.levelController.Update();
			this.HandleGUIButtonClicks();
			// A win during a test records the current move count as the best count possible, for
			// both the prototype and the displayed text.
			if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest && LevelFunc.IsWon())
			{
				ScPlayEditor2.m_LvlPtoEdition.m_BestCountPossible = LevelController.GetNbMove();
				this.m_BestCountStr = ScPlayEditor2.m_LvlPtoEdition.m_BestCountPossible.ToString();
				// Both sides are cast to CardGroupAdd, and each complex card on them is exploded
				// before the solved side is chosen.
				Card leftSide = LevelController.instance.GetEqtLine().m_LeftSide;
				Card rightSide = LevelController.instance.GetEqtLine().m_RightSide;
				List<Card> list = new List<Card>();
				((CardGroupAdd)leftSide).GetAllChildRecus(ref list);
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] is CardElementComplex)
					{
						((CardElementComplex)list[i]).Explose();
					}
				}
				list.Clear();
				((CardGroupAdd)rightSide).GetAllChildRecus(ref list);
				for (int j = 0; j < list.Count; j++)
				{
					if (list[j] is CardElementComplex)
					{
						((CardElementComplex)list[j]).Explose();
					}
				}
				// Counts key cards on the left side. If any remain there, the right side is stored
				// as the best solution; otherwise the left side is stored. Example: for x = 3 the
				// left side still holds x, so the group holding 3 is kept.
				int num = 0;
				leftSide.CountCard(ref num, CardPrototypeBank.m_CardKey, false);
				if (num > 0)
				{
					ScPlayEditor2.m_LvlPtoEdition.m_BestSolution = (CardGroupAdd)rightSide;
				}
				else
				{
					ScPlayEditor2.m_LvlPtoEdition.m_BestSolution = (CardGroupAdd)leftSide;
				}
				if (this.m_AutoRecordLvl && !this.m_RecordDone && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest && this.levelController.m_Recoder.m_State == LevelRecorder.RecordState.RECORDING)
				{
					this.levelController.m_Recoder.StopRecord();
					this.m_RecordDone = true;
				}
			}
			// Copies each debug toggle into the solver flags every frame, so TestSolverEqt always
			// reads the current UI state.
			for (int k = 0; k < this.m_RulesSimplify.Length; k++)
			{
				this.m_RulesSimplify[k] = this.m_VfLBtRules[k].m_Toggle;
			}
			for (int l = 0; l < this.m_Steps.Length; l++)
			{
				this.m_Steps[l] = this.m_VfLBtSteps[l].m_Toggle;
			}
			this.AutoRecordLvl();
			// Key L replays a stored recording. The id is "Ch" plus m_BtFinder.dI.Name plus "-Lvl"
			// plus the selected index; for example, name 3 and index 2 give "Ch3-Lvl2".
			if (Input.GetKeyDown(KeyCode.L))
			{
				string levelId = "Ch" + ScPlayEditor2.m_BtFinder.dI.Name + "-Lvl" + BtFinder.m_IndexSelected.ToString();
				this.levelController.m_Reader.Start(this.levelController.m_Recoder.Load(levelId, true));
			}
		}

		/// <summary>
		/// Starts a recording during a test only when auto-record is on, no recording has finished
		/// yet, and the recorder is stopped. Because ScUpdate calls it each frame, recording begins
		/// on the first frame these conditions hold.
		/// </summary>
		public void AutoRecordLvl()
		{
			if (this.m_AutoRecordLvl && !this.m_RecordDone && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest && this.levelController.m_Recoder.m_State == LevelRecorder.RecordState.STOP)
			{
				this.levelController.m_Recoder.StartRecord();
			}
		}

		public override void ScFixedUpdate()
		{
			base.ScFixedUpdate();
		}

		/// <summary>
		/// Immediate-mode GUI for edition mode, redrawn every OnGUI pass. Each field reads and
		/// writes its state in the same call.
		/// </summary>
		private void GUI_Editor()
		{
			GUI.skin = FontManager.instance.m_SkinCBOGreen;
			GUI.Label(this.m_RectBestCountLabel, "Best Count");
			// The prototype changes only when the edited text parses as an int. Text such as "abc"
			// stays displayed, while the prototype keeps the last valid number.
			string text = GUI.TextField(this.m_RectBestCountField, this.m_BestCountStr);
			if (text != this.m_BestCountStr)
			{
				this.m_BestCountStr = text;
				int bestCount;
				if (int.TryParse(this.m_BestCountStr, out bestCount))
				{
					ScPlayEditor2.m_LvlPtoEdition.m_BestCountPossible = bestCount;
				}
			}
			this.m_BgLevelName = GUI.TextField(this.m_RectBgTxtField, this.m_BgLevelName);
			// One rect serves both the label and the field. It is 100 wide for the label, then
			// moved 100 right and narrowed to 50 for the field, then moved back. Its width is set
			// to 100 again on the next pass.
			this.m_RectNbrStarsRequired.width = 100f * ScPlayEditor2.m_AdaptToScreen;
			GUI.Label(this.m_RectNbrStarsRequired, "Nbr Stars Required :");
			this.m_RectNbrStarsRequired.x = this.m_RectNbrStarsRequired.x + 100f * ScPlayEditor2.m_AdaptToScreen;
			this.m_RectNbrStarsRequired.width = 50f * ScPlayEditor2.m_AdaptToScreen;
			// int.TryParse writes 0 when parsing fails, so clearing the field sets the star count
			// to 0.
			int.TryParse(GUI.TextField(this.m_RectNbrStarsRequired, this.m_NbrStarsRequired.ToString()), out this.m_NbrStarsRequired);
			this.m_RectNbrStarsRequired.x = this.m_RectNbrStarsRequired.x - 100f * ScPlayEditor2.m_AdaptToScreen;
			if (GUI.Button(this.m_RectBtLoadBg, "Load Bg"))
			{
				this.m_IsLoadBgSelOpened = !this.m_IsLoadBgSelOpened;
			}
			if (this.m_IsLoadBgSelOpened)
			{
				if (this.m_LBackgournd == null)
				{
					this.InitLBackground("Images/fond");
				}
				GUIStyle style = new GUIStyle();
				int d = 0;
				int num = 51;
				int num2 = 38;
				for (int i = 0; i < this.m_LBackgournd.Length; i++)
				{
					// The thumbnail list stops at the first null texture.
					if (!(this.m_LBackgournd[i] != null))
					{
						break;
					}
					Rect rect = this.m_RectBtLoadBg;
					rect.width = (float)num;
					rect.height = (float)num2;
					// Thumbnails of 51 by 38 fill a column under the Load Bg button, and d is the
					// column index. The usable height is the screen height minus the button's
					// bottom minus 150. Example: at 768 height with the button at y 10 and height
					// 40, that is 568, so i = 15 gives d = 1, y 52 and x shifted 51 right.
					d = (int)((float)(i * num2) / ((float)Screen.height - (this.m_RectBtLoadBg.y + this.m_RectBtLoadBg.height) - 150f));
					rect.y += this.m_RectBtLoadBg.height;
					rect.y += (float)(i * num2);
					rect.y -= ((float)Screen.height - (this.m_RectBtLoadBg.y + this.m_RectBtLoadBg.height) - 150f) * (float)d;
					rect.x += (float)num * (float)d;
					// Picking a thumbnail writes its texture name to the prototype, reloads the
					// decor and closes the picker; the break stops drawing the list for this
					// frame.
					if (GUI.Button(rect, this.m_LBackgournd[i], style))
					{
						this.m_FondEditor = this.m_LBackgournd[i];
						ScPlayEditor2.m_LvlPtoEdition.m_BackgroundImage = this.m_FondEditor.name;
						this.m_BgLevelName = this.m_FondEditor.name;
						this.decor.LoadLevelBackground();
						this.m_IsLoadBgSelOpened = false;
						break;
					}
				}
			}
			// Either button toggles the panel. Clicks during Opening or Closing change nothing,
			// and the checks run in sequence so a Close click does not reach the Open check.
			if (GUI.Button(this.m_RectBtNewPower, " - Text Intro -") || GUI.Button(this.m_RectBtDelayCardApparition, " - CardDelay -"))
			{
				if (this.m_NewPowState == ScPlayEditor2.NewPowerState.Close)
				{
					this.m_NewPowState = ScPlayEditor2.NewPowerState.Opening;
				}
				if (this.m_NewPowState == ScPlayEditor2.NewPowerState.Open)
				{
					this.m_NewPowState = ScPlayEditor2.NewPowerState.Closing;
				}
			}
			if (this.m_NewPowState == ScPlayEditor2.NewPowerState.Open)
			{
				this.m_NewPowerString = GUI.TextArea(this.m_RectNewPowerString, this.m_NewPowerString);
				float delay;
				// The delay keeps its previous value while the typed text is not a valid float.
				if (float.TryParse(GUI.TextArea(this.m_RectNewPowerFloat, this.m_FloatDelay.ToString()), out delay))
				{
					this.m_FloatDelay = delay;
				}
			}
			string text2 = "";
			// A null or empty m_IntroTuto shows "None"; any other name is shortened with
			// Substring(7) before display.
			if (ScPlayEditor2.m_LvlPtoEdition.m_IntroTuto == null)
			{
				text2 = "None";
			}
			else
			{
				text2 = ((ScPlayEditor2.m_LvlPtoEdition.m_IntroTuto != "") ? ScPlayEditor2.m_LvlPtoEdition.m_IntroTuto : "None");
				if (text2 != "None")
				{
					text2 = text2.Substring(7);
				}
			}
			text2 = "Tutorial : \n" + text2;
			if (GUI.Button(this.m_RectTutoBtField, text2))
			{
				this.m_IsTutoSelOpened = !this.m_IsTutoSelOpened;
			}
			// While the tutorial grid is open, the record, test and save controls are hidden.
			// Picking "None" stores an empty string, and any other entry stores its type name.
			if (this.m_IsTutoSelOpened)
			{
				int num3 = GUI.SelectionGrid(this.m_RectTutoGridField, this.m_CurrentTutoSel, this.m_LIntroTuto, 2);
				if (num3 != this.m_CurrentTutoSel)
				{
					this.m_CurrentTutoSel = num3;
					ScPlayEditor2.m_LvlPtoEdition.m_IntroTuto = ((this.m_LIntroTuto[this.m_CurrentTutoSel] == "None") ? "" : this.m_LIntroTuto[this.m_CurrentTutoSel]);
				}
			}
			else
			{
				this.m_AutoRecordLvl = GUI.Toggle(this.m_RectRecordTest, this.m_AutoRecordLvl, "Record Test");
				// A test needs at least one key card on a clone of the board; otherwise a
				// two-second warning is raised. A valid test turns off card destruction and forced
				// activation, writes the board into the prototype, hands it to LevelController,
				// and rebuilds the scene in PlayTest mode.
				if (GUI.Button(this.m_RectBtTester, "Tester"))
				{
					CardLine cardLine = this.levelController.GetEqtLine().Clone() as CardLine;
					int num4 = 0;
					cardLine.CountCard(ref num4, CardPrototypeBank.m_CardKey, false);
					if (num4 > 0)
					{
						RlRuleCardDestruction.m_CardDestructionActivated = false;
						ScPlayEditor2.m_EditorMode = ScPlayEditor2.EditorMode.PlayTest;
						RlRuleBase.m_ForceActivation = false;
						this.ComputeLvlEditorPto();
						LevelController.instance.levelPrototype = ScPlayEditor2.m_LvlPtoEdition;
						ButtonManager.Instance.ClearAllButtons();
						this.InternalAwake();
						this.ScStart();
						this.m_NewPowState = ScPlayEditor2.NewPowerState.Close;
					}
					else
					{
						this.m_WarningTimeStart = Time.time + 2f;
					}
				}
				// Saving copies the star count, and with at least one key card on the board writes
				// the board into the prototype and stores it in the finder list.
				// ScCreateLvl.SaveAndGenerateFiles runs whether or not that check passed.
				if (GUI.Button(this.m_RectBtSave, "Sauvegarder"))
				{
					CardLine cardLine2 = this.levelController.GetEqtLine().Clone() as CardLine;
					ScPlayEditor2.m_LvlPtoEdition.m_NbrStarsRequired = this.m_NbrStarsRequired;
					int num5 = 0;
					cardLine2.CountCard(ref num5, CardPrototypeBank.m_CardKey, false);
					if (num5 > 0)
					{
						this.ComputeLvlEditorPto();
						this.SaveFile(ScPlayEditor2.m_LvlPtoEdition, BtFinder.m_SelectedPath);
					}
					else
					{
						this.m_WarningTimeStart = Time.time + 2f;
					}
					ScCreateLvl.SaveAndGenerateFiles(ScCreateLvl.m_DataChapterPath, ScCreateLvl.m_FondLevelName, ScCreateLvl.m_ForegroundName);
				}
			}
			// Input is unblocked before the toggle, and it is blocked again on every frame while
			// the panel stays shown.
			if (GUI.Button(this.m_RectBtSolver, "Solver"))
			{
				ActionBlockInput.ForceUnblockInput();
				this.m_ShowSolver = !this.m_ShowSolver;
				this.ActivateBTSolver(this.m_ShowSolver);
			}
			if (GUI.Button(this.m_RectCompareValue, "Compare"))
			{
				CardGroupAdd cardGroupAdd = (CardGroupAdd)this.levelController.GetEqtLine().m_LeftSide;
				CardGroupAdd arg = (CardGroupAdd)this.levelController.GetEqtLine().m_RightSide;
				Debug.Log(cardGroupAdd.CompareAbsoluteValue(arg).ToString());
			}
			// The Solve button is drawn half a screen lower by moving the shared rect and then
			// restoring it. It solves the live equation line rather than a clone, so the board is
			// edited directly.
			if (this.m_ShowSolver)
			{
				ActionBlockInput.ForceBlockInput();
				GUI.Box(new Rect((float)Screen.width - 350f * ScPlayEditor2.m_AdaptToScreen, 60f, 340f * ScPlayEditor2.m_AdaptToScreen, (float)Screen.height / 1.8f), "");
				this.m_RectBtSolver.y = this.m_RectBtSolver.y + (float)Screen.height / 2f;
				if (GUI.Button(this.m_RectBtSolver, "Solve"))
				{
					this.TestSolverEqt(this.levelController.GetEqtLine());
					this.m_ShowSolver = false;
					ActionBlockInput.ForceUnblockInput();
					this.ActivateBTSolver(this.m_ShowSolver);
				}
				this.m_RectBtSolver.y = this.m_RectBtSolver.y - (float)Screen.height / 2f;
			}
			// The warning box is shown until m_WarningTimeStart, which is two seconds after the
			// warning was raised.
			if (Time.time - this.m_WarningTimeStart < 0f)
			{
				GUI.DrawTexture(GUIUtility.AdaptToScreenRect(new Rect((float)Screen.width / 2f - 200f, (float)Screen.height / 2f - 100f, 400f, 200f), false), Resources.Load("Images/Fx/black64") as Texture2D);
				GUI.Label(GUIUtility.AdaptToScreenRect(new Rect((float)Screen.width / 2f - 150f, (float)Screen.height / 2f, 400f, 200f), false), "WARNING NO X IN EQUATION");
			}
		}

		/// <summary>
		/// Shows or hides every solver rule and step toggle together.
		/// </summary>
		private void ActivateBTSolver(bool _value)
		{
			for (int i = 0; i < this.m_VfLBtRules.Length; i++)
			{
				this.m_VfLBtRules[i].m_Activated = _value;
			}
			for (int j = 0; j < this.m_VfLBtSteps.Length; j++)
			{
				this.m_VfLBtSteps[j].m_Activated = _value;
			}
		}

		/// <summary>
		/// Immediate-mode GUI for play-test mode: move counters, solution replay, return to the
		/// editor, and stepping through the solver's results.
		/// </summary>
		private void GUI_PlayTest()
		{
			GUI.skin = FontManager.instance.m_SkinCBOBlue;
			GUI.Label(this.m_RectCurCountLabel, "Count " + LevelController.GetNbMove().ToString());
			GUI.Label(this.m_RectBestCountLabel, "Best Count");
			GUI.Label(this.m_RectBestCountField, this.m_BestCountStr);
			// Play Solution is offered only while auto-record is off. It starts a replay only
			// outside read mode and only when Target/Records/<id>.txt exists beside the data path.
			if ((!this.m_AutoRecordLvl && GUI.Button(this.m_RectPlayRecordSolution, "Play Solution")) && !this.levelController.m_ReadMode)
			{
				string text = "Ch" + ScPlayEditor2.m_BtFinder.dI.Name + "-Lvl" + BtFinder.m_IndexSelected.ToString();
				if (File.Exists(Application.dataPath + "/../Target/Records/" + text + ".txt"))
				{
					this.levelController.m_Reader.Start(this.levelController.m_Recoder.LoadFromTarget(text));
				}
			}
			// Returning stops and saves any auto-recording and kills the history manager. It then
			// flips back to edition with m_ReloadPto set, so ScStart skips the default button
			// clicks.
			if (GUI.Button(this.m_RectBtBackToEditor, "Retour Editor"))
			{
				if (this.m_AutoRecordLvl)
				{
					if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest && this.levelController.m_Recoder.m_State == LevelRecorder.RecordState.RECORDING)
					{
						this.levelController.m_Recoder.StopRecord();
						this.m_RecordDone = true;
					}
					string dataPath = "Ch" + ScPlayEditor2.m_BtFinder.dI.Name + "-Lvl" + BtFinder.m_IndexSelected.ToString();
					this.levelController.m_Recoder.Save(dataPath);
				}
				if (this.historyManager != null)
				{
					this.historyManager.Kill();
				}
				ButtonManager.Instance.ClearAllButtons();
				ScPlayEditor2.m_EditorMode = ScPlayEditor2.EditorMode.Edition;
				this.m_ReloadPto = true;
				// Rebuilds m_LBestSolution as string positions from the top-level elements of
				// m_BestSolution, after exploding its complex cards. With no stored solution the
				// list stays empty.
				if (ScPlayEditor2.m_LvlPtoEdition.m_LBestSolution != null)
				{
					ScPlayEditor2.m_LvlPtoEdition.m_LBestSolution.Clear();
				}
				ScPlayEditor2.m_LvlPtoEdition.m_LBestSolution = new List<LevelPrototype.StringPos>();
				List<Card> list = new List<Card>();
				if (ScPlayEditor2.m_LvlPtoEdition.m_BestSolution != null)
				{
					ScPlayEditor2.m_LvlPtoEdition.m_BestSolution.GetAllChildRecus(ref list);
				}
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] is CardElementComplex)
					{
						((CardElementComplex)list[i]).Explose();
					}
				}
				if (ScPlayEditor2.m_LvlPtoEdition.m_BestSolution != null)
				{
					for (int j = 0; j < ScPlayEditor2.m_LvlPtoEdition.m_BestSolution.m_LEqtGroupElt.Count; j++)
					{
						ScPlayEditor2.m_LvlPtoEdition.m_LBestSolution.Add(ScPlayEditor2.m_LvlPtoEdition.m_BestSolution.m_LEqtGroupElt[j].m_Value.ToStrPos());
					}
				}
				this.levelController.levelPrototype = ScPlayEditor2.m_LvlPtoEdition;
				this.InternalAwake();
				this.ScStart();
				this.m_AutoRecordLvl = false;
			}
			// Clears FuncVerification.m_LEqt and solves a clone, so the live board stays untouched
			// until Next or Prec shows an entry.
			if (GUI.Button(new Rect((float)(Screen.width - 200), 20f, 80f, 40f), "Solve"))
			{
				FuncVerification.m_LEqt.Clear();
				this.TestSolverEqt(this.levelController.GetEqtLine().Clone() as CardLine);
				this.m_SolverIndex = 0;
			}
			// Next replaces the last line of m_EqtLineList with the entry at the new index. Past
			// the end the index is clamped and nothing is replaced; for example, with 3 entries
			// and index 2, pressing Next leaves the index at 2.
			if (GUI.Button(new Rect((float)(Screen.width - 100), 20f, 80f, 40f), "Next") && this.m_SolverIndex < FuncVerification.m_LEqt.Count)
			{
				this.m_SolverIndex++;
				if (this.m_SolverIndex < FuncVerification.m_LEqt.Count)
				{
					this.levelController.m_EqtLineList.m_LEqtLine[this.levelController.m_EqtLineList.m_LEqtLine.Count - 1] = FuncVerification.m_LEqt[this.m_SolverIndex];
				}
				else
				{
					this.m_SolverIndex = FuncVerification.m_LEqt.Count - 1;
				}
				this.levelController.ActivateDplMgr(false);
			}
			// Prec mirrors Next. Below 0 the index is clamped back to 0 and the line is left as it
			// was.
			if (GUI.Button(new Rect((float)(Screen.width - 300), 20f, 80f, 40f), "Prec") && this.m_SolverIndex >= 0)
			{
				this.m_SolverIndex--;
				if (this.m_SolverIndex >= 0)
				{
					this.levelController.m_EqtLineList.m_LEqtLine[this.levelController.m_EqtLineList.m_LEqtLine.Count - 1] = FuncVerification.m_LEqt[this.m_SolverIndex];
				}
				else
				{
					this.m_SolverIndex = 0;
				}
				this.levelController.ActivateDplMgr(false);
			}
			GUI.Label(new Rect((float)(Screen.width - 200), 70f, 80f, 40f), this.m_SolverIndex.ToString() + "/" + FuncVerification.m_LEqt.Count.ToString());
		}

		/// <summary>
		/// The skin is saved before the mode-specific GUI and restored afterwards, so ButtonManager
		/// draws last with the original skin.
		/// </summary>
		public override void ScOnGUI()
		{
			base.ScOnGUI();
			this.levelController.OnGUI();
			this.actionManager.OnGUI();
			GUISkin skin = GUI.skin;
			if (ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.Edition)
			{
				this.GUI_Editor();
			}
			else
			{
				this.GUI_PlayTest();
			}
			GUI.skin = skin;
			ButtonManager.Instance.OnGUI();
		}

		/// <summary>
		/// Clears the static force-activation flag so it does not carry into later scenes.
		/// </summary>
		public override void ScOnDestroy()
		{
			base.ScOnDestroy();
			RlRuleBase.m_ForceActivation = false;
		}

		/// <summary>
		/// On the back trigger, the create-card rule's list is cleared before the chapter scene
		/// loads.
		/// </summary>
		protected void HandleGUIButtonClicks()
		{
			if (base.IsUserTriggersBack())
			{
				RlRuleCreateCard.ClearList();
				base.LoadScene("ScCreateChapter", true, false, null);
			}
		}

		/// <summary>
		/// Rewrites the prototype from the board. The left and right string lists come from each
		/// side's top-level elements, and a clone of the whole line is stored. It also clears the
		/// level id, sets a disabled timer, copies the panel and star fields, and updates the deck
		/// strings. Both sides must be CardGroupAdd; otherwise the as casts give null and the loops
		/// throw.
		/// </summary>
		private void ComputeLvlEditorPto()
		{
			List<Card> list = new List<Card>();
			CardGroupAdd cardGroupAdd = this.levelController.GetEqtLine().m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = this.levelController.GetEqtLine().m_RightSide as CardGroupAdd;
			cardGroupAdd.GetLCardInGroup(ref list);
			ScPlayEditor2.m_LvlPtoEdition.m_LLeftEqt.Clear();
			for (int i = 0; i < cardGroupAdd.m_LEqtGroupElt.Count; i++)
			{
				ScPlayEditor2.m_LvlPtoEdition.m_LLeftEqt.Add(cardGroupAdd.m_LEqtGroupElt[i].m_Value.ToStrPos());
			}
			list.Clear();
			cardGroupAdd2.GetLCardInGroup(ref list);
			ScPlayEditor2.m_LvlPtoEdition.m_LRightEqt.Clear();
			for (int j = 0; j < cardGroupAdd2.m_LEqtGroupElt.Count; j++)
			{
				ScPlayEditor2.m_LvlPtoEdition.m_LRightEqt.Add(cardGroupAdd2.m_LEqtGroupElt[j].m_Value.ToStrPos());
			}
			ScPlayEditor2.m_LvlPtoEdition.m_EqtLine = (this.levelController.GetEqtLine().Clone() as CardLine);
			ScPlayEditor2.m_LvlPtoEdition.m_LevelId = "";
			ScPlayEditor2.m_LvlPtoEdition.m_Timer = new LevelPrototype.TimerData(false, 10, false);
			ScPlayEditor2.m_LvlPtoEdition.m_NewPowerKey = this.m_NewPowerString;
			ScPlayEditor2.m_LvlPtoEdition.m_DelayBeforeCardApparition = this.m_FloatDelay;
			ScPlayEditor2.m_LvlPtoEdition.m_NbrStarsRequired = this.m_NbrStarsRequired;
			CardGroupDeck.UpdateDeckListCardStr(this.levelController.m_CardGroupDeck);
		}

		/// <summary>
		/// Loads a level file as JSON and reads its "config" object into a new prototype; a missing
		/// key throws KeyNotFoundException. It restarts the level controller, rebuilds the rule and
		/// param buttons, and flags a restart with reload for the next update.
		/// </summary>
		private void EventFileSelected(string _sz)
		{
			RlRuleCreateCard.ClearList();
			Dictionary<string, object> dictionary = (Dictionary<string, object>)Json.Deserialize(FileUtility.LoadFileInTxt(_sz, false));
			Dictionary<string, object> dictionary2 = (Dictionary<string, object>)dictionary["config"];
			ScPlayEditor2.m_LvlPtoEdition = new LevelPrototype();
			ScPlayEditor2.m_LvlPtoEdition.SetDataFromJson(dictionary2, true);
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
			LevelController.instance.levelPrototype = ScPlayEditor2.m_LvlPtoEdition;
			LevelController.instance.Start("");
			RlRuleMgr.PreferedCardType = ScPlayEditor2.m_LvlPtoEdition.GetPreferedCardType();
			ScPlayEditor2.m_BtRules.m_LBtToggleRules.Clear();
			ScPlayEditor2.m_BtRules.m_LBtToggleRules = new List<BtToggleRules>();
			ScPlayEditor2.m_BtRules.Init();
			ScPlayEditor2.m_BtParams.m_LBtParam.Clear();
			ScPlayEditor2.m_BtParams.m_LBtParam = new List<DBButton>();
			ScPlayEditor2.m_BtParams.InitParam();
			this.m_RestartScene = true;
			ScPlayEditor2.m_StartScreen = false;
			this.m_ReloadPto = true;
			this.decor.LoadLevelBackground();
		}

		/// <summary>
		/// Same flow as EventFileSelected, but the source is an in-memory prototype copied through
		/// CopyTo. This path neither clears the create-card list nor sets the preferred card type.
		/// </summary>
		private void EventLvlPtoSelected(LevelPrototype _lvlPto)
		{
			_lvlPto.CopyTo(ref ScPlayEditor2.m_LvlPtoEdition);
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
			LevelController.instance.levelPrototype = ScPlayEditor2.m_LvlPtoEdition;
			LevelController.instance.Start("");
			ScPlayEditor2.m_BtRules.m_LBtToggleRules.Clear();
			ScPlayEditor2.m_BtRules.m_LBtToggleRules = new List<BtToggleRules>();
			ScPlayEditor2.m_BtRules.Init();
			ScPlayEditor2.m_BtParams.m_LBtParam.Clear();
			ScPlayEditor2.m_BtParams.m_LBtParam = new List<DBButton>();
			ScPlayEditor2.m_BtParams.InitParam();
			this.m_RestartScene = true;
			ScPlayEditor2.m_StartScreen = false;
			this.m_ReloadPto = true;
			this.decor.LoadLevelBackground();
		}

		/// <summary>
		/// Creates a prototype whose left side holds one key card. With the index at -1, SaveFile
		/// appends it, and the new last entry is then selected.
		/// </summary>
		private void EventNewFile(string _sz)
		{
			RlRuleCreateCard.ClearList();
			ScPlayEditor2.m_LvlPtoEdition = LevelPrototype.CreateEmptyLvlPto();
			ScPlayEditor2.m_LvlPtoEdition.m_DisplayHorizontaly = true;
			ScPlayEditor2.m_LvlPtoEdition.m_ShowStarYum = true;
			ScPlayEditor2.m_LvlPtoEdition.m_ShowStarNbCoup = true;
			ScPlayEditor2.m_LvlPtoEdition.m_LLeftEqt.Add(CardPrototypeBank.m_CardKey.ToStrPos());
			BtFinder.m_IndexSelected = -1;
			this.SaveFile(ScPlayEditor2.m_LvlPtoEdition, "");
			BtFinder.m_IndexSelected = BtFinder.m_LPto.Count - 1;
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
			LevelController.instance.Start("");
			ScPlayEditor2.m_BtRules.m_LBtToggleRules.Clear();
			ScPlayEditor2.m_BtRules.m_LBtToggleRules = new List<BtToggleRules>();
			ScPlayEditor2.m_BtRules.Init();
			ScPlayEditor2.m_BtParams.m_LBtParam.Clear();
			ScPlayEditor2.m_BtParams.m_LBtParam = new List<DBButton>();
			ScPlayEditor2.m_BtParams.InitParam();
			this.m_RestartScene = true;
			this.m_ReloadPto = true;
		}

		/// <summary>
		/// Removes the selected prototype and clears the selection; with nothing selected it does
		/// nothing.
		/// </summary>
		private void EventDelFile(string _sz)
		{
			if (BtFinder.m_IndexSelected != -1)
			{
				BtFinder.m_LPto.RemoveAt(BtFinder.m_IndexSelected);
				BtFinder.m_IndexSelected = -1;
			}
		}

		/// <summary>
		/// Appends a copy of the selected prototype and selects the copy.
		/// </summary>
		private void EventDuplicateFile(string _sz)
		{
			if (BtFinder.m_IndexSelected != -1)
			{
				LevelPrototype lvlPto = new LevelPrototype();
				BtFinder.m_LPto[BtFinder.m_IndexSelected].CopyTo(ref lvlPto);
				BtFinder.m_LPto.Add(lvlPto);
				BtFinder.m_IndexSelected = BtFinder.m_LPto.Count - 1;
			}
		}

		/// <summary>
		/// Creates the first free folder named Dossier_lvl_N under _sz. For example, when _0 and _1
		/// exist it creates _2. The finder then selects the new folder's position in GetDirectories
		/// order.
		/// </summary>
		private void EventNewDirectory(string _sz)
		{
			int num = 0;
			string text = "Dossier_lvl_";
			text += num.ToString();
			DirectoryInfo directoryInfo = new DirectoryInfo(_sz);
			while (Directory.Exists(directoryInfo.FullName + "/" + text))
			{
				num++;
				text = "Dossier_lvl_" + num.ToString();
			}
			text = directoryInfo.FullName + "/" + text;
			text = Directory.CreateDirectory(text).FullName;
			DirectoryInfo[] directories = directoryInfo.GetDirectories();
			for (int i = 0; i < directories.Length; i++)
			{
				if (directories[i].FullName == text)
				{
					ScPlayEditor2.m_BtFinder.setIndex(i);
					break;
				}
			}
		}

		/// <summary>
		/// Treats the selected index as a position in _sz's subdirectory list, deletes that folder
		/// recursively, and clears the selection.
		/// </summary>
		private void EventDelDirectory(string _sz)
		{
			DirectoryInfo[] directories = new DirectoryInfo(_sz).GetDirectories();
			for (int i = 0; i < directories.Length; i++)
			{
				if (i == BtFinder.m_IndexSelected)
				{
					Directory.Delete(directories[i].FullName, true);
					ScPlayEditor2.m_BtFinder.setIndex(-1);
					break;
				}
			}
		}

		/// <summary>
		/// Records the selected folder and then creates a new one through EventNewDirectory, which
		/// selects it. After listing again, it copies the top-level files of the old folder into
		/// the new one and reselects it by full name.
		/// </summary>
		private void EventDuplicateDirectory(string _sz)
		{
			DirectoryInfo directoryInfo = new DirectoryInfo(_sz);
			DirectoryInfo[] directories = directoryInfo.GetDirectories();
			DirectoryInfo directoryInfo2 = null;
			DirectoryInfo directoryInfo3 = null;
			for (int i2 = 0; i2 < directories.Length; i2++)
			{
				if (i2 == BtFinder.m_IndexSelected)
				{
					directoryInfo2 = new DirectoryInfo(directories[i2].FullName);
					break;
				}
			}
			this.EventNewDirectory(_sz);
			directories = directoryInfo.GetDirectories();
			for (int i = 0; i < directories.Length; i++)
			{
				if (i == BtFinder.m_IndexSelected)
				{
					directoryInfo3 = new DirectoryInfo(directories[i].FullName);
					break;
				}
			}
			if (directoryInfo2 != null && directoryInfo3 != null)
			{
				foreach (FileInfo fileInfo in directoryInfo2.GetFiles())
				{
					File.Copy(fileInfo.FullName, directoryInfo3.FullName + "/" + fileInfo.Name);
				}
				for (int j = 0; j < directories.Length; j++)
				{
					if (directories[j].FullName == directoryInfo3.FullName)
					{
						ScPlayEditor2.m_BtFinder.setIndex(j);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Stores a copy of the prototype in BtFinder.m_LPto. It replaces the selected entry, or
		/// appends when the selection is -1.
		/// </summary>
		public void SaveFile(LevelPrototype _LvlPto, string _path)
		{
			LevelPrototype item = new LevelPrototype();
			_LvlPto.CopyTo(ref item);
			if (BtFinder.m_IndexSelected != -1)
			{
				BtFinder.m_LPto[BtFinder.m_IndexSelected] = item;
			}
			else
			{
				BtFinder.m_LPto.Add(item);
			}
		}

		/// <summary>
		/// Every asset in the Resources folder is copied into a Texture2D array, so the folder must
		/// hold only textures or Array.CopyTo throws.
		/// </summary>
		public void InitLBackground(string _Directory)
		{
			UnityEngine.Object[] array = Resources.LoadAll(_Directory);
			this.m_LBackgournd = new Texture2D[array.Length];
			array.CopyTo(this.m_LBackgournd, 0);
		}

		/// <summary>
		/// Builds the delegate list from the rule flags, then runs passes over the enabled phases.
		/// A pass repeats only while some phase reports a change, step 8 is on, and fewer than 100
		/// passes have run.
		/// </summary>
		public void TestSolverEqt(CardLine _EqtToSolve)
		{
			List<ScPlayEditor2.EqtFunction> list = new List<ScPlayEditor2.EqtFunction>();
			if (this.m_RulesSimplify[0])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyKill1));
			}
			if (this.m_RulesSimplify[1])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyXDivX));
			}
			if (this.m_RulesSimplify[2])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyNXAddNX));
			}
			if (this.m_RulesSimplify[3])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyNmultN));
			}
			if (this.m_RulesSimplify[4])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyXminX));
			}
			if (this.m_RulesSimplify[5])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyNAddN));
			}
			if (this.m_RulesSimplify[6])
			{
				list.Add(new ScPlayEditor2.EqtFunction(FuncVerification.TrySimplifyKill0));
			}
			bool flag = false;
			int num = 0;
			do
			{
				int num2 = 0;
				flag = false;
				// IsQuadratic returning 1 divides both sides by X, and returning -1 multiplies
				// them by X; any other result leaves the line unchanged.
				if (this.m_Steps[0])
				{
					num2 = _EqtToSolve.IsQuadratic(CardPrototypeBank.m_CardKey);
					if (num2 == 1)
					{
						_EqtToSolve.ApplyDiv(FuncVerification.X_CARD);
					}
					else if (num2 == -1)
					{
						_EqtToSolve.ApplyMult(FuncVerification.X_CARD);
					}
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				}
				// No step flag gates this block; it runs whenever some X is not in a denominator.
				if (!_EqtToSolve.AllXAreDeno())
				{
					FuncVerification.PutAllXOnSameSide(ref _EqtToSolve);
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					// Factorises until TryFactorise reports no change, simplifying after each
					// attempt.
					bool flag2 = true;
					while (flag2)
					{
						flag2 = FuncVerification.TryFactorise(ref _EqtToSolve);
						this.ApplyLEqtFunc(ref _EqtToSolve, list);
					}
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					num2 = _EqtToSolve.IsQuadratic(CardPrototypeBank.m_CardKey);
					if (num2 == 1)
					{
						_EqtToSolve.ApplyDiv(FuncVerification.X_CARD);
					}
					else if (num2 == -1)
					{
						_EqtToSolve.ApplyMult(FuncVerification.X_CARD);
					}
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					// When an X sits inside a nested sum, brackets are simplified until none
					// change, the line is developed, and brackets are simplified again.
					if (this.FreeXWithDev(_EqtToSolve))
					{
						bool flag3;
						for (flag3 = true; flag3; flag3 = FuncVerification.TrySimplifyBracket(ref _EqtToSolve))
						{
						}
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						FuncVerification.TryDevelop(ref _EqtToSolve);
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						flag3 = true;
						while (flag3)
						{
							flag3 = FuncVerification.TrySimplifyBracket(ref _EqtToSolve);
						}
					}
				}
				this.ApplyLEqtFunc(ref _EqtToSolve, list);
				// Both sides are multiplied by each X denominator that still appears in the line,
				// with simplification after each multiplication.
				if (this.m_Steps[1])
				{
					if (_EqtToSolve.AllXAreDeno() || this.m_Steps[1])
					{
						this.ApplyLEqtFunc(ref _EqtToSolve, list);
						List<Card> allXDen = FuncVerification.GetAllXDen(_EqtToSolve);
						for (int i = 0; i < allXDen.Count; i++)
						{
							if (allXDen[i].IsDeno() && _EqtToSolve.ContainCardRecurs(allXDen[i]))
							{
								_EqtToSolve.ApplyMult(allXDen[i]);
								CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
								this.ApplyLEqtFunc(ref _EqtToSolve, list);
								CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
							}
						}
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					}
				}
				if (this.m_Steps[2])
				{
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
				}
				if (this.m_Steps[3])
				{
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					FuncVerification.IsolateX(ref _EqtToSolve);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				}
				if (this.m_Steps[4])
				{
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				}
				// FreeX is retried up to 30 times. Reaching that cap returns from the whole solve
				// at once, skipping the remaining phases.
				if (this.m_Steps[5])
				{
					bool flag4 = true;
					bool flag5 = false;
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					flag5 = FuncVerification.FreeX(ref _EqtToSolve);
					if (flag5)
					{
						flag = true;
					}
					int num3 = 0;
					while (flag5 && num3 < 30)
					{
						CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
						this.ApplyLEqtFunc(ref _EqtToSolve, list);
						flag5 = FuncVerification.FreeX(ref _EqtToSolve);
						num3++;
					}
					if (num3 >= 30)
					{
						return;
					}
					FuncVerification.ExploseAllCreateCard(ref _EqtToSolve);
					this.ApplyLEqtFunc(ref _EqtToSolve, list);
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
					flag4 = true;
					FuncVerification.UpdateBracket(ref _EqtToSolve);
					while (flag4)
					{
						flag4 = FuncVerification.TrySimplifyBracket(ref _EqtToSolve);
						if (flag4)
						{
							flag = true;
						}
					}
					CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				}
				// Step 7 sets the repeat flag when gathering, simplification or factorising
				// changes the line.
				if (this.m_Steps[7])
				{
					if (FuncVerification.PutAllXOnSameSide(ref _EqtToSolve))
					{
						flag = true;
					}
					if (this.ApplyLEqtFunc(ref _EqtToSolve, list))
					{
						flag = true;
					}
					if (FuncVerification.TryFactorise(ref _EqtToSolve))
					{
						flag = true;
					}
				}
				// Development is tried only when no earlier phase in this pass changed anything,
				// and X-gathering only when development also made no change.
				if (!flag)
				{
					flag = FuncVerification.TryDevelop(ref _EqtToSolve);
				}
				if (!flag && this.m_Steps[6] && FuncVerification.PutAllXOnSameSide(ref _EqtToSolve))
				{
					flag = true;
				}
				// When exactly one key card remains and its m_IsRecto is false, both sides are
				// multiplied by -1.
				if (!flag)
				{
					List<Card> list2 = new List<Card>();
					_EqtToSolve.CountCard(list2, CardPrototypeBank.m_CardKey, false);
					if (list2.Count == 1 && !list2[0].m_IsRecto)
					{
						((CardGroup)_EqtToSolve.m_LeftSide).ApplyMult(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
						((CardGroup)_EqtToSolve.m_RightSide).ApplyMult(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
					}
				}
				CardFunc.DoAllSimplificationRecursiv(_EqtToSolve);
				if (this.ApplyLEqtFunc(ref _EqtToSolve, list))
				{
					flag = true;
				}
				num++;
			}
			while (flag && this.m_Steps[8] && num < 100);
		}

		/// <summary>
		/// Runs every delegate once per round and repeats while any of them changed the line, for
		/// at most 50 rounds. It returns true when any round changed something.
		/// </summary>
		public bool ApplyLEqtFunc(ref CardLine _Eqt, List<ScPlayEditor2.EqtFunction> _LEqtFunction)
		{
			bool flag = false;
			bool result = false;
			int num = 0;
			do
			{
				flag = false;
				foreach (ScPlayEditor2.EqtFunction eqtFunction in _LEqtFunction)
				{
					if (eqtFunction(ref _Eqt))
					{
						flag = true;
						result = true;
					}
				}
				num++;
			}
			while (flag && num < 50);
			if (num >= 50)
			{
				Debug.Log("Solver failed solving eqt");
			}
			return result;
		}

		/// <summary>
		/// Returns true when some key card has a CardGroupAdd between itself and its board parent,
		/// meaning it sits inside a nested sum. Each board parent must be a CardGroupAdd, or the
		/// cast throws.
		/// </summary>
		public bool FreeXWithDev(CardLine _eqt)
		{
			List<Card> list = new List<Card>();
			_eqt.CountCard(list, CardPrototypeBank.m_CardKey, false);
			bool result = false;
			for (int i = 0; i < list.Count; i++)
			{
				CardGroupAdd cardGroupAdd = (CardGroupAdd)list[i].GetBoardParent();
				Card card = list[i];
				while (card != cardGroupAdd)
				{
					card = card.parent;
					if (card is CardGroupAdd && card != cardGroupAdd)
					{
						result = true;
						break;
					}
				}
			}
			return result;
		}
	}
}
