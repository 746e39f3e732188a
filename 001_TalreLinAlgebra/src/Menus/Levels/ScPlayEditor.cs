/*
 * Runs an equation level inside a debug editor scene. InternalAwake marks the level type as
 * Editor, always opens chapter 4, level 1, sublevel 0, and creates the verification manager.
 * ScStart turns off automatic rules, queues a deck rebuild and wires a rubber button that toggles
 * card destruction. When the editor mode is Debug, ScOnGUI draws a solver panel whose step and
 * rule toggles feed TestRuleApply. TestRuleApply runs a configurable simplification loop on the
 * current equation line and compares the result with the level's reference solution.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Levels
{

	public class ScPlayEditor : ScPlayBase
	{

		//-----------------------------------------------------------------------------------------------------
		// data field
		//-----------------------------------------------------------------------------------------------------
		public bool         m_SolverDebug = false;
		/// <summary>
		/// These flags are edited by the GUI.Toggle calls in ScOnGUI; when the input flag is on,
		/// ScOnGUI also draws the mouse controller's GUI.
		/// </summary>
		public bool			m_InputDebug = false;
		public bool			m_HistDebug = false;

		/// <summary>
		/// The LOAD Chpt button parses the chapter text with int.TryParse and ignores non-numeric
		/// text; the LOAD Lvl button does not load when the level id is empty.
		/// </summary>
		public string		m_LevelToLoad = "";
		public string		m_ChapterToLoad = "";

		/// <summary>
		/// Holds the value last applied by the "All Steps" button; the individual step toggles can
		/// later differ from it.
		/// </summary>
		public bool			AllSteps = true;
		/// <summary>
		/// Nine flags. Index i enables pipeline stage m_StepName[i] in TestRuleApply, and index 8
		/// lets that loop run more than once.
		/// </summary>
		private bool[]      m_Steps;

		public bool			AllRules = true;
		/// <summary>
		/// Eight flags. Index i adds rule m_RuleName[i] to the list that TestRuleApply passes to
		/// ApplyLEqtFunc.
		/// </summary>
		private bool[]      m_RulesSimplify;

		/// <summary>
		/// Toggle labels; they must keep the same length and order as m_RulesSimplify and m_Steps.
		/// </summary>
		private string[]    m_RuleName;
		private string[]    m_StepName;

		/// <summary>
		/// Clone of the reference solution of the level loaded with LOAD Lvl. It is null when no
		/// level was loaded or the level has none; TestRuleApply compares against it only when it
		/// is set.
		/// </summary>
		public CardGroupAdd m_BestSolution;

		/// <summary>
		/// Number of passes made by TestRuleApply's loop; it is reset at the start of each run and
		/// capped at 10.
		/// </summary>
		public int          m_NbrLoop = 0;
		public int          m_NbrLoop2 = 0;
        

		public CardPrototype.CardType m_EqtPtoCdType = CardPrototype.CardType.Transparent;

		/// <summary>
		/// These textures are loaded in ScStart, before the rubber button is created.
		/// </summary>
		public Texture2D m_txtRubber;
		public Texture2D m_txtRubberGreyed;

		public DBButton m_BtRubber;
		/// <summary>
		/// Grows while card destruction is on and is reset to 0 when it is turned off, so the pulse
		/// restarts from sin(0).
		/// </summary>
		public float	m_TimerRubber;

		/// <summary>
		/// Created in InternalAwake; ScOnGUI calls its OnGUI every frame.
		/// </summary>
		public VerificationManager m_VerifMgr;

		public ActionEncircleEq m_ActEn;
		public float			MyTimer = 0.0f;

		//-----------------------------------------------------------------------------------------------------
		// ctor(s)
		//-----------------------------------------------------------------------------------------------------
		public ScPlayEditor()
		{
			// Array sizes must match the name tables filled below: nine steps and eight rules, all
			// enabled at start.
			m_Steps = new bool[9];
			m_StepName = new string[9];
            
			for (int i = 0; i < m_Steps.Length; ++i)
			{
				m_Steps[i] = true;
			}

            
            
			m_RulesSimplify = new bool[8];

			for (int i = 0; i < m_RulesSimplify.Length; ++i)
			{
				m_RulesSimplify[i] = true;
			}

			m_RuleName = new string [8];
			m_RuleName[0] = "Kill1";
			m_RuleName[1] = "XDivX";
			m_RuleName[2] = "NXAddNX";
			m_RuleName[3] = "NMultN";
			m_RuleName[4] = "XminX";
			m_RuleName[5] = "NAddN";
			m_RuleName[6] = "Kill0";
			m_RuleName[7] = "Bracket";

			m_StepName[0] = "IsQuadratic";
			m_StepName[1] = "AllXDeno";
			m_StepName[2] = "ApplyEqtFunc";
			m_StepName[3] = "IsolateX";
			m_StepName[4] = "DoAllSimp";
			m_StepName[5] = "FreeX";
			m_StepName[6] = "AllXOnSameSide";
			m_StepName[7] = "Factorise";
			m_StepName[8] = "Loop";

			CardLineHistory.m_CheckLine = false;
		}

		//-----------------------------------------------------------------------------------------------------
		// interface
		//-----------------------------------------------------------------------------------------------------
		protected override void InternalAwake()
		{
            cn.SwitchToDefault();
            // setup
            LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
            
            // The level type is set to Editor before the base call runs.
            base.InternalAwake();

            // These numbers are hard-coded, so the editor always opens on the same level until a
            // LOAD button is used.
            int chapterNumber = 4;
            int levelNumber = 1;
            int subLevelNumber = 0;

            ScMenuChap.StartChapter_LL(chapterNumber);

            profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(levelNumber, subLevelNumber);

            levelController.Start(profileContext.LevelToLoad);
            CardPrototypeBank.FlushAllTexture();

            statManager.NotifyLevelStart(levelController);
            m_CurrentLevelStringId = profileContext.LevelToLoad;

            m_VerifMgr = new VerificationManager();

		}

		//-----------------------------------------------------------------------------------------------------
		// start
		//-----------------------------------------------------------------------------------------------------
		public override void ScStart()
		{
			base.ScStart();
			// Turns off m_Auto on each rule of the loaded level.
			foreach (RlRuleMgr.RuleInfo rle in levelController.levelPrototype.m_LRule)
			{
				rle.m_Auto = false;
			}

			// The same deck rebuild action is queued again after LOAD Lvl replaces the equation.
			actionManager.Add(new ActionComputeDeckFromEq(this));

			CardLineHistory.m_Activated = false;

			m_txtRubber = Resources.Load("Images/Fx/Rubber") as Texture2D;
			m_txtRubberGreyed = Resources.Load("Images/Fx/RubberGrey") as Texture2D;

			// Both texture slots get the greyed image, and the size is read from m_txtRubber, so
			// m_txtRubber must have loaded before this call.
			m_BtRubber = new DBButton("Rubber",
									  new Vector2(0.1f,.85f),
									  new Vector2(m_txtRubber.width, m_txtRubber.height), 
									  m_txtRubberGreyed, 
									  m_txtRubberGreyed, 
									  null);

			ButtonManager.Instance.AddButton(m_BtRubber);

			m_BtRubber.InputDown += () =>
				{
					// Flips the static flag and shows its state through the texture; turning it
					// off also resets the pulse timer.
					RlRuleCardDestruction.m_CardDestructionActivated = !RlRuleCardDestruction.m_CardDestructionActivated;

					if (RlRuleCardDestruction.m_CardDestructionActivated)
						m_BtRubber.m_Texture = m_txtRubber;
					else
					{
						m_BtRubber.m_Texture = m_txtRubberGreyed;
						m_TimerRubber = 0f;
					}
				};

			m_BtRubber.BTUpdate += () =>
			{
				if (RlRuleCardDestruction.m_CardDestructionActivated)
				{
					m_TimerRubber += Time.deltaTime;
					// The scale accumulates every frame instead of being set: at t = 0.1 s a frame
					// adds sin(1)·0.05 ≈ 0.042 to x. Y copies x, and both snap back to 1 when
					// destruction is off.
					m_BtRubber.m_Scale.x += Mathf.Sin(m_TimerRubber * 10f) * 0.05f;
					m_BtRubber.m_Scale.y = m_BtRubber.m_Scale.x;
				}
				else
				{
					m_BtRubber.m_Scale.y = m_BtRubber.m_Scale.x = 1f;
				}
			};

		}

		/// <summary>
		/// Used as a BTUpdate handler on BtKillCard. It destroys the first equation card whose
		/// visible rect gets an input-up, then unsubscribes itself and unblocks input. If no card
		/// is released it stays subscribed and checks again on the next update.
		/// </summary>
		public void KillUp()
		{
			foreach (Card i in levelController.GetEqtLine().GetEqCard())
			{
				if (MouseFingerAdv.InputButtonUp(i.GetVisibleCardRect()))
				{
					RlRuleCardDestruction u = new RlRuleCardDestruction();
					List<Card> zr = new List<Card>(); zr.Add(i);

					u.ApplyRule(levelController.GetEqtLine(), zr, false);
					ButtonManager.Instance.GetButton("BtKillCard").BTUpdate -= KillUp;
					levelController.m_BlockInput = false;
					// The break leaves the loop right after the card is destroyed, so the
					// destroyed card's list is no longer enumerated.
					break;
				}
			}
		}


		/// <summary>
		/// Takes the line by ref so a function can replace it, and returns true when it changed
		/// something.
		/// </summary>
		public delegate bool EqtFunction(ref CardLine _mcl);


		/// <summary>
		/// Repeats full passes over the list until one pass where no function returns true, and
		/// returns whether any pass had a change. Example: a rule fires on pass 1 and nothing fires
		/// on pass 2, so it returns true after two passes. An empty list gives one pass and false.
		/// The number of passes has no cap.
		/// </summary>
		public bool ApplyLEqtFunc(ref CardLine _Eqt, List<EqtFunction> _LEqtFunction)
		{
			bool res = false;
			bool res2 = false;
			do
			{
				res = false;
				foreach (EqtFunction ctx in _LEqtFunction)
				{
					if (ctx(ref _Eqt))
					{
						res = true;
						res2 = true;
					}
				}
			}
			while (res == true);

			return res2;
		}

		/// <summary>
		/// Walks the group recursively, logging each complex element and descending into every
		/// element that is itself a group.
		/// </summary>
		public void printCpx(CardGroup _gp)
		{
			for (int i = 0; i < _gp.m_LEqtGroupElt.Count; i++)
			{
				if (_gp.m_LEqtGroupElt[i].m_Value is CardElementComplex)
				{
					Debug.Log("CdCpx : " + _gp.m_LEqtGroupElt[i].m_Value.Print());
				}
				if (_gp.m_LEqtGroupElt[i].m_Value.IsAGroup())
				{
					printCpx(_gp.m_LEqtGroupElt[i].m_Value as CardGroup);
				}
			}
		}


		/// <summary>
		/// Runs the enabled steps in a fixed order on the live equation line, so the displayed
		/// equation is modified.
		/// </summary>
		public void TestRuleApply()
		{
			CardLine _Eqt = levelController.GetEqtLine();
			Debug.Log("Player : " + _Eqt.Print());

			// List order is rule index order, and each pass of ApplyLEqtFunc applies the rules in
			// that order.
			List<EqtFunction> LEqtFunction = new List<EqtFunction>();
			if (m_RulesSimplify[0])
				LEqtFunction.Add(FuncVerification.TrySimplifyKill1);
			if (m_RulesSimplify[1])
				LEqtFunction.Add(FuncVerification.TrySimplifyXDivX);
			if (m_RulesSimplify[2])
				LEqtFunction.Add(FuncVerification.TrySimplifyNXAddNX);
			if (m_RulesSimplify[3])
				LEqtFunction.Add(FuncVerification.TrySimplifyNmultN);
			if (m_RulesSimplify[4])
				LEqtFunction.Add(FuncVerification.TrySimplifyXminX);
			if (m_RulesSimplify[5])
				LEqtFunction.Add(FuncVerification.TrySimplifyNAddN);
			if (m_RulesSimplify[6])
				LEqtFunction.Add(FuncVerification.TrySimplifyKill0);
			if (m_RulesSimplify[7])
				LEqtFunction.Add(FuncVerification.TrySimplifyBracket);

			bool bSimplify = false;
			m_NbrLoop = 0;
			do
			{
				int st = 0;
				bSimplify = false;

                if (m_Steps[0])
				{
					// A result of 1 divides both sides by X, -1 multiplies both sides by X, and
					// any other value leaves the line unchanged.
					st = _Eqt.IsQuadratic(CardPrototypeBank.m_CardKey);
					if (st == 1)
					{
						_Eqt.ApplyDiv(FuncVerification.X_CARD);
					}
					else if (st == -1)
						_Eqt.ApplyMult(FuncVerification.X_CARD);
				}

					// Without braces, the step flag guards the whole AllXAreDeno block: gather X
					// on one side, simplify, multiply by X, then simplify recursively.
					if (m_Steps[1])
				if (_Eqt.AllXAreDeno())
				{
					FuncVerification.PutAllXOnSameSide(ref _Eqt);
					ApplyLEqtFunc(ref _Eqt, LEqtFunction);

					_Eqt.ApplyMult(FuncVerification.X_CARD);

					CardFunc.DoAllSimplificationRecursiv(_Eqt);
				}

				if (m_Steps[2])
				ApplyLEqtFunc(ref _Eqt, LEqtFunction);

				if (m_Steps[3])
				FuncVerification.IsolateX(ref _Eqt);

				if (m_Steps[4])
				CardFunc.DoAllSimplificationRecursiv(_Eqt);

				if (m_Steps[5])
				{
					ApplyLEqtFunc(ref _Eqt, LEqtFunction);

					if (FuncVerification.FreeX(ref _Eqt))
					{
						CardFunc.DoAllSimplificationRecursiv(_Eqt);
						// In a do-while, continue jumps to the loop condition. With bSimplify
						// false the loop ends here, skipping steps 6 and 7 and the pass counter.
						bSimplify = ApplyLEqtFunc(ref _Eqt, LEqtFunction);
						if (!bSimplify)
							continue;
					}
				}

					// The step flag guards only this if; a successful move of X terms requests
					// another pass.
					if (m_Steps[6])
				if (FuncVerification.PutAllXOnSameSide(ref _Eqt))
				{
					bSimplify = true;
				}
					if (m_Steps[7])
				{
					ApplyLEqtFunc(ref _Eqt, LEqtFunction);

					if (FuncVerification.TryFactorise(ref _Eqt))
					{
						bSimplify = true;
					}
				}

				m_NbrLoop++;
			}
			while ((bSimplify == true) && m_Steps[8] && (m_NbrLoop < 10));

			if (m_BestSolution != null)
			{
				// The solver and the comparison work on clones, not on the live equation line or
				// m_BestSolution.
				CardLine _test2 = _Eqt.Clone() as CardLine;
				CardGroupAdd _test3 = VerificationManager.EquationSolver(ref _test2);

				CardGroupAdd _test4 = m_BestSolution.Clone() as CardGroupAdd;

				Card.ComparedAbsoluteValue _Verdict = _test3.CompareAbsoluteValue(_test4);


				Debug.Log("Ref Result :" + _test4.Print());
				Debug.Log("Player Result:" + _test3.Print());
				Debug.Log("Verdict : " + _Verdict);
			}
		}


		//-----------------------------------------------------------------------------------------------------
		// update
		//-----------------------------------------------------------------------------------------------------
		public override void ScUpdate()
		{
			base.ScUpdate();
			// Leaving the scene clears every button, including the rubber button.
			if (this.isLeavingScene)
			{
				ButtonManager.Instance.ClearAllButtons();
			}

			
			this.levelController.Update();
			this.HandleGUIButtonClicks();
		}


		//-----------------------------------------------------------------------------------------------------
		// fixed update
		//-----------------------------------------------------------------------------------------------------
		public override void ScFixedUpdate()
		{
			base.ScFixedUpdate();
		}

		//-----------------------------------------------------------------------------------------------------
		// on GUI
		//-----------------------------------------------------------------------------------------------------
		public override void ScOnGUI()
		{
			base.ScOnGUI();
			decor.OnGUI();

			levelController.OnGUI();
			// The action manager's GUI is skipped while the tutorial blocks.
			if (!this.tutorialManager.IsBlocking())
				this.actionManager.OnGUI();
			decor.OnGUIFront();

			this.tutorialManager.OnGUI();
			if (AppStatusManager.editorMode == AppStatusManager.EditorMode.Debug)
			{
				// Positions are given on the iPad reference screen, 120 units from its right edge,
				// and adapted to the real screen.
				m_SolverDebug = GUI.Toggle(GUIUtility.AdaptToScreenRect(new Rect(GUIUtility.IpadScreen.x - 120, 100, 100, 20), false), m_SolverDebug, "SolverDebug");
				m_InputDebug = GUI.Toggle(GUIUtility.AdaptToScreenRect(new Rect(GUIUtility.IpadScreen.x - 120, 140, 100, 20), false), m_InputDebug, "InputDebug");
				m_HistDebug = GUI.Toggle(GUIUtility.AdaptToScreenRect(new Rect(GUIUtility.IpadScreen.x - 120, 180, 100, 20), false), m_HistDebug, "HistDebug");
				if (m_InputDebug)
				{
					this.mouseController.OnGui();
				}

				if (m_SolverDebug)
				{
					if (GUI.Button(GUIUtility.AdaptToScreenRect(new Rect(800, 50, 100, 40), false), "Run Test"))
					{
						TestRuleApply();
					}
					m_LevelToLoad = GUI.TextField(GUIUtility.AdaptToScreenRect(new Rect(150, 50, 100, 40), false), m_LevelToLoad);
					m_ChapterToLoad = GUI.TextField(GUIUtility.AdaptToScreenRect(new Rect(500, 50, 100, 40), false), m_ChapterToLoad);

					if (GUI.Button(GUIUtility.AdaptToScreenRect(new Rect(620, 50, 100, 40), false), "LOAD Chpt"))
					{
						int chapter;
						if (int.TryParse(m_ChapterToLoad, out chapter))
							ScMenuChap.StartChapter_LL(chapter);


					}

					// Clears the reference solution first. On a successful load it replaces the
					// last equation line with the level's line, queues a deck rebuild and keeps a
					// clone of the level's best solution. An empty id or a null load leaves the
					// line unchanged.
					if (GUI.Button(GUIUtility.AdaptToScreenRect(new Rect(270, 50, 100, 40), false), "LOAD Lvl"))
					{

						LevelPrototype _level = null;
						m_BestSolution = null;

						if (m_LevelToLoad != "")
						{

							_level = LevelBank.Instance.LoadLevelById(m_LevelToLoad, true);
						}

						if (_level != null)
						{
							levelController.m_EqtLineList.m_LEqtLine[levelController.m_EqtLineList.m_LEqtLine.Count - 1] = _level.m_EqtLine;
							actionManager.Add(new ActionComputeDeckFromEq(this));
							if (_level.m_BestSolution != null)
							{
								m_BestSolution = _level.m_BestSolution.Clone() as CardGroupAdd;
							}
							else
							{
								m_BestSolution = null;

							}
						}
					}

					// The label shows the value the button will set. The toggles below are drawn
					// after it, so they show the new values in the same frame.
					if (GUI.Button(GUIUtility.AdaptToScreenRect(new Rect(20, 260, 150, 30), false), "All Steps to " + (!AllSteps).ToString()))
					{
						AllSteps = !AllSteps;
						for (int i = 0; i < m_Steps.Length; ++i)
						{
							m_Steps[i] = AllSteps;
						}
					}

					for (int i = 0; i < m_Steps.Length; ++i)
					{
						m_Steps[i] = GUI.Toggle(GUIUtility.AdaptToScreenRect(new Rect(20, 300 + (i * 20), 200, 20), false), m_Steps[i], "Step -> " + m_StepName[i]);
					}

					if (GUI.Button(GUIUtility.AdaptToScreenRect(new Rect(20, 510, 150, 30), false), "All Rules to " + (!AllRules).ToString()))
					{
						AllRules = !AllRules;
						for (int i = 0; i < m_RulesSimplify.Length; ++i)
						{
							m_RulesSimplify[i] = AllRules;
						}
					}

					for (int i = 0; i < m_RulesSimplify.Length; ++i)
					{
						// Toggles are stacked from y = 550 in 20-unit rows; rule 7 sits at 690.
						m_RulesSimplify[i] = GUI.Toggle(GUIUtility.AdaptToScreenRect(new Rect(20, 550 + (i * 20), 100, 20), false), m_RulesSimplify[i], m_RuleName[i]);
					}

				}
			}

			m_VerifMgr.OnGUI();
			GUISelectLvl();
		}

		//-----------------------------------------------------------------------------------------------------
		// on destroy
		//-----------------------------------------------------------------------------------------------------
		public override void ScOnDestroy()
		{
			base.ScOnDestroy();
		}

		//-----------------------------------------------------------------------------------------------------
		// communication
		//-----------------------------------------------------------------------------------------------------
		protected override void OnReplayButtonClicked()
		{
			// Restarts the level by adding a fresh ScPlayEditor to the same GameObject and
			// destroying this one.
			base.OnReplayButtonClicked();
			Menu.PlayClickButtonSound();
			this.gameObject.AddComponent<ScPlayEditor>();
            Destroy(this);
		}

		//-----------------------------------------------------------------------------------------------------
		// events
		//-----------------------------------------------------------------------------------------------------
		protected void HandleGUIButtonClicks()
		{
            // On back, stats, tutorial, textures and history are closed first. Only the Game level
            // type returns to ScMenuLevel; the Editor type set in InternalAwake goes to Intro.
            if (IsUserTriggersBack())
			{
				statManager.NotifyLevelQuit();
                tutorialManager.EndTuto();
                Menu.PlayClickButtonSound();
                CardPrototypeBank.FlushAllTexture();
                historyManager.Kill();
                if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Game)
                {
                    LoadScene("ScMenuLevel");
                }
                else
                {
                    LoadScene("Intro");
                }

			}

			// The hint button is handled only when the tutorial has a hint to show.
			if (tutorialManager.HasHintTuto() && MouseFinger.TestButtonUp(m_RButtonHint))
			{
				this.tutorialManager.DoHintTuto();
				Menu.PlayClickButtonSound();
			}
		}

		public void GUISelectLvl()
		{
		}
	}
}
