/*
 * Runs one level of the equation-card game. Start loads the level prototype, either the editor's
 * copy or one from the level bank, then builds the board, the equation line, the deck, the rules,
 * the timer and the effects, and queues the deck's intro animation. Each frame, Update lays things
 * out and drives a two-state machine: Waiting passes mouse events, or recorded input in read mode,
 * to the rule manager. ActionRunning waits for input to be unblocked, then re-runs the display
 * manager. FixedUpdateEnd simplifies both sides of the equation, and OnGUI draws everything. The
 * static instance is set by the constructor and cleared by kill, and the static helpers depend on
 * it.
 */
using UnityEngine;
using System;
using System.Diagnostics;
using System.Collections.Generic;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Core.Modes;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Tests;
using TalreLin.Algebra.Menus.Levels;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using System.Linq;
using TalreLin.Algebra.Core.Equations.History;
using ActionStandard = TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Levels
{
	public class LevelController
	{
		/// <summary>
		/// Waiting accepts player input; ActionRunning is entered after an input that triggers a
		/// rule, and Update leaves it once input is unblocked again.
		/// </summary>
		public enum State
		{
			Waiting,
			ActionRunning
		};

		public static List<Card> m_LTxtToKill = new List<Card> ();

		/// <summary>
		/// Set by the constructor and nulled by kill; static helpers and animation delegates reach
		/// the level through it.
		/// </summary>
		public static LevelController instance;

		public ScPlayBase root;

		public readonly AppStatusManager appStatusManager;
		public readonly ILevelBundleManager levelBundleManager;
 
		public LevelPrototype levelPrototype;

		/// <summary>
		/// Scroll offset of the equation list; Update resets its y to 40 whenever the number of
		/// equation lines changes.
		/// </summary>
		public Vector2 scrollPosition = new Vector2 (0, 800);
		public Vector2 scrollMax = Vector2.zero;

		/// <summary>
		/// Last seen count of equation lines, compared with m_EqtLineList in Update to detect a new
		/// line.
		/// </summary>
		public int equationLineCount = 2;

		public Board board = new Board ();
		public readonly MouseController mouseController;


		public RlRuleMgr ruleManager;
		public DisplayManager displayManager;
		public Timer timer = new Timer ();

		
		public CardLineList m_EqtLineList = new CardLineList(Vector2.zero);
		public bool m_DeckIsVisible = true;
		public CardGroupDeck m_CardGroupDeck = new CardGroupDeck();
		public MthDrawX m_DrawX;
		/// <summary>
		/// Cards drawn on their own in OnGUI, outside the equation and the deck; Start clears it.
		/// </summary>
		public List<Card> m_LCardInde = new List<Card> ();
		public State m_State;
		public Texture2D m_TexNbHitOverLimit;
		public Texture2D m_TexNbHitLimitOk;

		public LevelRecorder.InputInfoReader m_Reader;
		/// <summary>
		/// m_CountPass counts Update calls; OnGUI copies it into m_CountPassGUI, so both being at
		/// least 1 proves one Update and one GUI pass have run.
		/// </summary>
		int m_CountPass;
		int m_CountPassGUI;
		/// <summary>
		/// Guards the one-time first layout done in Update.
		/// </summary>
		bool m_FirstMoveDone;
		/// <summary>
		/// Refreshed every Update from LevelFunc.FindAllX and fed to the particle, box, radar and
		/// chain effects.
		/// </summary>
		List<Card> m_LCardX = new List<Card>();
		/// <summary>
		/// Ensures the display manager runs only once per action while leaving ActionRunning.
		/// </summary>
		public bool m_DplMgrMoveDone;
		public bool m_ReadMode;
		/// <summary>
		/// Update passes spent in ActionRunning; the state is left only after more than two, so at
		/// least three frames pass.
		/// </summary>
		public int countPassActionRunning;
		public bool m_BlockInput;
		public float m_TimeStart;

		public LevelRecorder m_Recoder;


		//constructor
		public LevelController (ScPlayBase _root, AppStatusManager appStatusManager, ILevelBundleManager levelBundleManager)
		{
			instance = this;
			root = _root;
			this.appStatusManager = appStatusManager;
			this.levelBundleManager = levelBundleManager;
			mouseController = root.mouseController;

			//Ne pas relancer un rulemanager par la suite
			if( RlRuleMgr.m_Inst == null )
				ruleManager = new RlRuleMgr ();
			// ruleManager always ends up as the shared RlRuleMgr.m_Inst, so a rule manager is only
			// constructed when none exists yet.
			ruleManager = RlRuleMgr.m_Inst;
		}


		/// <summary>
		/// Rescales the x and y of the local and global rects of every card and group in the line
		/// by the standard-to-iPad ratio; width and height are untouched. With a ratio of (2, 1.5),
		/// a card at (100, 40) moves to (200, 60).
		/// </summary>
		public void PatchCardPosition( CardLine _mel )
		{
			List<Card> l_Card = _mel.GetEqCard();
			Vector2 l_Ratio = ScreenManager.ScreenStandardToIpadRatio;
			for( int i = 0 ; i < l_Card.Count ; i++ )
			{
				if( l_Card[i] != null )
				{
					l_Card[i].m_WL2.x *= l_Ratio.x;
					l_Card[i].m_WL2.y *= l_Ratio.y;
					l_Card[i].m_WG2.x *= l_Ratio.x;
					l_Card[i].m_WG2.y *= l_Ratio.y;
				}
			}

			List<CardGroup> l_Group = _mel.GtAllGpInEqt();
			for( int i = 0 ; i < l_Group.Count ; i++ )
			{
				if(l_Group[i] != null)
				{
					l_Group[i].m_WL2.x *= l_Ratio.x;
					l_Group[i].m_WL2.y *= l_Ratio.y;
					l_Group[i].m_WG2.x *= l_Ratio.x;
					l_Group[i].m_WG2.y *= l_Ratio.y;
				}
			}
		}

		public void Start(string _LevelName)
		{
			displayManager = new DisplayManager(this);

			//Test pour la synchro, il faut déjà récupérer le levelName
			if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Editor)
			{
				levelPrototype = ScPlayEditor2.m_LvlPtoEdition;
			}
			else 
			{
                // The second argument to LoadLevelById is passed as true here.
                levelPrototype = LevelBank.Instance.LoadLevelById ( _LevelName, true );
			}

			m_DrawX = new MthDrawX(this);
			if( levelPrototype.m_FxDrawXParticles )
				m_DrawX.XParticleKill();
			if( levelPrototype.m_FxDrawBox)
				m_DrawX.FxBoxKill();


			

			// Without guidance, every rule of the level is switched to non-automatic.
			if( !levelPrototype.m_Guidance )
			{
				foreach( var l_RuleNotExistOrStandard in levelPrototype.m_LRule )
				{
					l_RuleNotExistOrStandard.m_Auto = false;
				}
			}

			//Board
			board.m_DisplayLeftSideOnly = levelPrototype.m_DisplayLeftSideOnly;
			board.m_DisplayHorizontaly = levelPrototype.m_DisplayHorizontaly;
			board.Start( levelPrototype.m_FormatInLine );
			// Works on a clone of the prototype's equation line, which is then rescaled and gets
			// the board rects for its two sides.
			CardLine l_EqtLine = (CardLine)levelPrototype.m_EqtLine.Clone();
			PatchCardPosition( l_EqtLine );
			m_EqtLineList.Start( l_EqtLine );
			m_LCardInde.Clear();
			m_State = State.Waiting;
			
			l_EqtLine.m_LeftSide.m_WG2 = l_EqtLine.m_LeftSide.m_WL2 = board.m_RectBoard1;
			l_EqtLine.m_RightSide.m_WG2 = l_EqtLine.m_RightSide.m_WL2 = board.m_RectBoard2;
			
			m_CardGroupDeck.m_WG2 = m_CardGroupDeck.m_WL2 = board.m_RectDeck;

			//Rule
			PrepareRules();

			m_DeckIsVisible = true;
			ruleManager.m_ToolMgr.SetTool("RlToolNormal");
			m_CardGroupDeck.Clear();
			RlRuleCreateCard.ClearList();
			RlSnapMgr.StopSnap();
			RlSnapMgr.m_SnapFx.ShowFx(false);
			RlRuleMgr.m_Inst.CleanStateDrag();

			RlRuleMgr.m_Inst.SetNonAutoMode(null);

			RlRuleMgr.m_Inst.CleanCardDrag();


			//Put cards in m_CardGroupDeck
			CardGroupDeck.setFullDeckValue(false);
			if(levelPrototype.m_DeckMode == LevelPrototype.DeckMode.All)
				CardGroupDeck.setFullDeckValue(true);
			else if(levelPrototype.m_DeckMode == LevelPrototype.DeckMode.Selected)
			{
                for (int i = 0; i < levelPrototype.m_LDeckCardStr.Count; i++)
					{
						bool b = true;
						// The "-Bubble" entry is rewritten to "Bubble" in the prototype's own list
						// before decoding, so later loads of the same prototype already see
						// "Bubble".
						if (levelPrototype.m_LDeckCardStr[i] == "-Bubble")
							levelPrototype.m_LDeckCardStr[i] = "Bubble";
						Card l_new_c = CardDecoder.Decode(ref b, levelPrototype.m_LDeckCardStr [i]) as Card;
					m_CardGroupDeck.Add(l_new_c);
				}
			}
			else if (levelPrototype.m_DeckMode == LevelPrototype.DeckMode.Board)
			{ 
				// In Board mode the deck is not filled here; an action computed from the equation
				// is queued instead.
				ScPlayBase.m_CurrentScene.actionManager.Add(new ActionComputeDeckFromEq(ScPlayBase.m_CurrentScene));
			}

			//Position in m_CardGroupDeck
			CreateDeckPosition();
			// With a full deck, a simulated click on the deck's next button is done after
			// positions are computed.
			if(levelPrototype.m_DeckMode == LevelPrototype.DeckMode.All)
				CardGroupDeck.m_BtDeckNext.SimulClicked();

			

			//Check and Correct
			{
				int l_NbCardBubble = 0;
				m_CardGroupDeck.CountCard(ref l_NbCardBubble, (typeof(CardElementBubble)));
				//Bubble are necessary
				if( levelPrototype.m_DeckMode != LevelPrototype.DeckMode.All && l_NbCardBubble == 0)
				{
					for (int i = 0; i < levelPrototype.m_LRule.Count; i++)
					{
						if(levelPrototype.m_LRule[i].m_Txt.Contains("DeckToBubble") && levelPrototype.m_LRule[i].m_Used) {
							List<Card> l_dcklist = new List<Card> ();
								l_dcklist = m_CardGroupDeck.GetLCardDeck ();
								l_dcklist.Add(CardPrototypeBank.m_CardBubble);
							CardGroupDeck.ChangeDeck(l_dcklist);
							break;
						}
					}
				}
			}

			bool l_TurningCardsInDeck = RlRuleMgr.m_Inst.m_ToolMgr.m_ToolNormal.m_RuleTurnInDeck.IsActive();
			ActionDelegate l_EndAction = new ActionDelegate();

			// The intro tutorial starts disabled; l_EndAction re-enables it once the deck
			// animation finishes. It is skipped while testing solutions, in the editor scene,
			// while showing a solution, or when tutorials are turned off.
			if(!ScTest2.TestSolutions && ScPlayBase.m_CurrentScene.GetType() != typeof(ScPlayEditor2) && levelPrototype.m_IntroTuto != null && appStatusManager.GetShowTutorial() && !ScPlayHelp.m_IsShowingSolution)
            {
				root.tutorialManager.StartTuto(levelPrototype.m_IntroTuto);
				root.tutorialManager.m_CurrentTuto.SetEnabled(false);
				l_EndAction.StartActionEvent += delegate
				{
					if (root.tutorialManager.m_CurrentTuto != null)
						root.tutorialManager.m_CurrentTuto.SetEnabled(true);
				};
            }

			//Deck Animation
			if(!ScTest2.TestSolutions && !ScPlayHelp.m_IsShowingSolution && !(ScPlayBase.m_CurrentScene is ScPlayEditor2))
			{
				// CreateDeckPosition runs a second time here to get the targets the animation
				// flies the cards to.
				CreateDeckPositionAnim(l_TurningCardsInDeck, CreateDeckPosition(), l_EndAction);
			}

			CardMultiplicationDivisionUtility.ChooseMultAndDivTexture( levelPrototype.GetPreferedCardType() );

			CardLineList.m_ShowEqual = true;
			StartTimer();

			m_CountPass = 0;
			m_CountPassGUI = 0;
			m_FirstMoveDone = false;
			m_LCardX = LevelFunc.FindAllX();
			if( levelPrototype.m_FxDrawXParticles )
				m_DrawX.XParticleCompute(m_LCardX);
			if( levelPrototype.m_FxDrawBox )
				m_DrawX.FxBoxInit(m_LCardX);

			CardFuncBracket.GetInstance().Start();

			if(PrefMgr.m_Game == PrefMgr.Game.CaisseMagique )
				MthLevelCaisseEyes.StartEyes();
			if (AppStatusManager.editorMode == AppStatusManager.EditorMode.Debug)
				mouseController.m_TouchPosTex = Resources.Load("Images/Fx/DebugRect") as Texture2D;
			m_TexNbHitOverLimit = (Resources.Load("Images/HUD/CoupRouge") as Texture2D);
			m_TexNbHitLimitOk = (Resources.Load("Images/HUD/CoupVert") as Texture2D);

			m_Reader = new LevelRecorder.InputInfoReader(this);
			m_Recoder = new LevelRecorder(mouseController);

			// && binds tighter than ||, so cards are hidden in the help scene when no solution is
			// being shown, or in the editor's PlayTest mode. These are the scenes for which
			// Update's first pass queues ActionAnimEqtStart (the help case only when not testing
			// solutions).
			if( root is ScPlayHelp && !ScPlayHelp.m_IsShowingSolution || ( root is ScPlayEditor2 && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest ))
			{
				GetEqtLine().m_LeftSide.ShowCard( false );
				GetEqtLine().m_RightSide.ShowCard( false );
			}
		}

		/// <summary>
		/// Rules are reset, then the level's rule info is applied, then availability is computed,
		/// in that order. Any pending non-automatic rule is aborted and cleared.
		/// </summary>
		private void PrepareRules()
		{
			ruleManager.DisableAll();
			ruleManager.ApplyLRuleInfo( levelPrototype.m_LRule );
			ruleManager.ComputeAvailability();
			RlRuleMgr.PreferedCardType = levelPrototype.GetPreferedCardType();

			if( ruleManager.m_NonAutoRule != null )
				ruleManager.m_NonAutoRule.Abort();
			ruleManager.m_NonAutoRule = null;
		}

		private void StartTimer()
		{
			timer.StartTimer();
			// A maximum time is only taken from the prototype when its gauge is displayed.
			if( levelPrototype.IsGaugeDisplayed() ) {
				timer.m_TimeMax = levelPrototype.m_Timer.m_TimeMax;
			}
		}

		/// <summary>
		/// Sets the local position of each deck card and returns those positions in deck order,
		/// bubble entries included. Non-bubble cards go in rows of ten, centred on the deck; the
		/// bubble sits right of the tool bar.
		/// </summary>
		public List<Vector2> CreateDeckPosition()
		{
			// Only the first bubble found is taken out of the count, because of the break.
			int l_Count = m_CardGroupDeck.m_LEqtGroupElt.Count;
			for (int i = 0; i < l_Count; i++)
			{
				if (m_CardGroupDeck.m_LEqtGroupElt[i].m_Value is CardElementBubble)
				{
					l_Count--;
					break;
				}
			}
			// Centring offsets: with 4 cards l_Decalage = 4/2 - 0.5 = 1.5, so indices 0..3 sit at
			// -1.5, -0.5, 0.5 and 1.5 spacings. With 13 cards the first row uses 4.5 and the
			// second row uses l_Decalage2 = 3/2 - 0.5 = 1, so indices 10..12 sit at -1, 0 and 1.
			float l_Decalage = ((l_Count > 10)?10:l_Count)/2f - 0.5f; 
			float l_Decalage2 = 0;
			if (l_Count > 10)
				l_Decalage2 = (l_Count - 10) / 2f - 0.5f;


			// The wanted width uses every non-bubble card on one row, not capped at ten.
			float l_DeckWidth = (AppStatusManager.CardSize + 20) * l_Count;

			float DeckWidth = 0;
			if (ScPlayBase.m_CurrentScene is ScPlayEditor2 && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.Edition )
				board.m_RectDeck.width = GUIUtility.IpadScreen.x * 35/100;
			else
				board.m_RectDeck.width = GUIUtility.IpadScreen.x * 65/100;

			

			DeckWidth = board.m_RectDeck.width;

			// When the cards need more room than the deck rect, they are zoomed down: a wanted
			// 1200 against an available 600 gives a zoom of 0.5.
			if (l_DeckWidth > DeckWidth)
			{
				CardGroupDeck.m_DeckZoom = DeckWidth / l_DeckWidth;
			}
			else
				CardGroupDeck.m_DeckZoom = 1;

			board.m_RectDeck.x = GUIUtility.IpadScreen.x / 2 - DeckWidth / 2 + AppStatusManager.CardSize / 2 * CardGroupDeck.m_DeckZoom;

			float l_XElt = board.m_RectDeck.x - AppStatusManager.CardSize * CardGroupDeck.m_DeckZoom; 
			float l_EcartX = (((int)AppStatusManager.CardSize) + 20) * CardGroupDeck.m_DeckZoom;

			int l_Ind = 0;
			List<Vector2> res= new List<Vector2>();
			for (int i = 0; i < m_CardGroupDeck.m_LEqtGroupElt.Count; i++)
			{
				Card l_Card = m_CardGroupDeck.m_LEqtGroupElt[i].m_Value;
				Vector2 l_PosCardDeck = new Vector2 (0, 0);

				if( l_Card is CardElementBubble )
				{
					Rect l_Rect = RlToolMgr.m_Inst.m_RToolBar;
					l_PosCardDeck.x = l_Card.m_WL2.x = l_Rect.x + l_Rect.width + 10;
					l_PosCardDeck.y = l_Card.m_WL2.y = l_Rect.y + (l_Card.m_WG2.height / 3);
				}
				else
				{
					l_PosCardDeck.x = l_Card.m_WL2.x =  l_XElt + (DeckWidth / 2) + ((l_Ind >= 10)?(l_Ind - 10 - l_Decalage2):(l_Ind - l_Decalage)) * l_EcartX;
					// Cards of the second row (index 10 and up) are raised by one card spacing
					// above the first row.
					l_PosCardDeck.y = l_Card.m_WL2.y = board.m_RectDeck.y + 5 + (AppStatusManager.CardSize - AppStatusManager.CardSize * CardGroupDeck.m_DeckZoom) - ((l_Ind >= 10)?l_EcartX:0);
					l_Ind++;
				}

				res.Add(l_PosCardDeck);
			}
			return res;
		}

		/// <summary>
		/// Builds one serial animation: a blocker counter, then for each non-bubble card a 0.1 s
		/// wait and a flight from the left edge to its target, then two parallel groups of turns
		/// when turning is on, then an end counter, then input unlock, then the end step.
		/// </summary>
		private void CreateDeckPositionAnim(bool turnCardsInDeck, List<Vector2>_lpos, ActionStandard.ActionBase _endAction = null)
		{
			ActionCounter l_action_blocker = new ActionCounter(true, RlRuleMgr.m_Inst.m_ShowHandCounter);
			ActionCounter l_action_endblocker = new ActionCounter(0, RlRuleMgr.m_Inst.m_ShowHandCounter);
			ActionSerie l_actiondeck = new ActionSerie();


			ActionParallel l_parallele1 = new ActionParallel();
			ActionParallel l_parallele2 = new ActionParallel();


			l_actiondeck.AddAction(l_action_blocker);
			for (int i = 0; i < m_CardGroupDeck.Count(); i++)
			{
				Card l_card = m_CardGroupDeck.Get(i);
				// Every deck card, bubble included, has its input blocked until l_unlockAction
				// runs.
				l_card.m_InputCardBlocked = true;
				
				if (!(l_card is CardElementBubble))
				{
					// _lpos is read with the same index i as the deck card, so it must come from
					// CreateDeckPosition on the same deck.
					float l_S2PJP = _lpos[i].x;
					float l_S2PJP3 = _lpos[i].y;

					l_card.m_WL2.x = 0;
					l_card.m_WL2.y = GUIUtility.IpadScreen.y / 2;

					ActionWait l_waitdeck = new ActionWait(0.1f);
					l_actiondeck.AddAction(l_waitdeck);

					ActionCardGoTo l_actimove = new ActionCardGoTo(l_card, new Vector2(l_S2PJP, l_S2PJP3), 2500);
					l_actiondeck.AddAction(l_actimove);
					if (turnCardsInDeck)
					{
						ActionBase l_acturn1 = new ActionCardTurn(l_card, 0.5f);
						ActionBase l_acturn2 = new ActionCardTurn(l_card, 0.5f);

						l_parallele1.AddAction(l_acturn1);
						l_parallele2.AddAction(l_acturn2);
					}
				}
			}
			l_actiondeck.AddAction(l_parallele1);
			l_actiondeck.AddAction(l_parallele2);

			l_actiondeck.AddAction(l_action_endblocker);

			ActionDelegate l_unlockAction = new ActionDelegate();
			l_unlockAction.StartActionEvent += delegate
			{
				for (int i = 0; i < instance.m_CardGroupDeck.m_LEqtGroupElt.Count; i++)
				{
					instance.m_CardGroupDeck.m_LEqtGroupElt[i].m_Value.m_InputCardBlocked = false;
				}
			};
			l_actiondeck.AddAction(l_unlockAction);

			ActionDelegate l_EndAction = new ActionDelegate();
			// Returns true while an ActionAnimEqtStart is still in the action manager. Once it is
			// gone, _endAction (such as the tutorial re-enable) is appended to the end of this
			// series.
			l_EndAction.DoActionEvent += delegate
			{
				if (instance.root.actionManager.actions.Find(o => (o is ActionAnimEqtStart)) != null)
					return true;

				if( _endAction != null )
					l_actiondeck.AddAction(_endAction);
				return false;
			};
			l_actiondeck.AddAction(l_EndAction);

			root.actionManager.Add(l_actiondeck);
		}

		public void FixedUpdate()
		{
			timer.UpdateTime();

			// The cast to UnityEngine.Object uses Unity's null check, which also treats a
			// destroyed scene as null.
			if( (UnityEngine.Object)root != null )
				m_EqtLineList.FixedUpdate();

			if( PrefMgr.m_Game == PrefMgr.Game.CaisseMagique )
				MthLevelCaisseEyes.FixedUpdate();

			CardFuncBracket.GetInstance().FixedUpdate();
		}

		/// <summary>
		/// Runs after the fixed step: parenthood is computed first, and the equation is only
		/// simplified while no action blocks input. On each side SimplifyAddAdd runs before the
		/// recursive simplification.
		/// </summary>
		public void FixedUpdateEnd()
		{
			LevelFunc.ComputeParentHood();

			CardLine l_CLine = m_EqtLineList.GetEqtLine();

			if( l_CLine != null && ActionBlockInput.IsUnblockedInput() )
			{
				//Simplification qui ne détruise pas de composante (de type Add ou Add de Var)
				CardFunc.SimplifyAddAdd( l_CLine.m_LeftSide );
				CardFunc.DoAllSimplificationRecursiv( l_CLine.m_LeftSide );

				CardFunc.SimplifyAddAdd( l_CLine.m_RightSide );
				CardFunc.DoAllSimplificationRecursiv( l_CLine.m_RightSide );


				CardFunc.SetLocalTo0( l_CLine.m_LeftSide );
				CardFunc.SetLocalTo0( l_CLine.m_RightSide );
			}
		}

		/// <summary>
		/// Searches the left side, then the right side, then the deck when it is visible. DistMin
		/// is passed by reference through every search, and a later non-null hit replaces the
		/// earlier one, so the last hit returned is the result; null means nothing was in range.
		/// </summary>
		public Card FindNearestCardAtPos( Vector2 P, float DistMin )
		{
			Card Res = null;
			Card Res2 = null;

			CardLine l_Line = GetEqtLine();

			foreach( CardGroup.EqtGroupElt l_ElT in l_Line.m_LeftSide.m_LEqtGroupElt )
			{
				Res2 = l_ElT.m_Value.FindNearestCardAtPos( ref DistMin, P );
				if( Res2 != null )
					Res = Res2;
			}

			foreach( CardGroup.EqtGroupElt l_ElT in l_Line.m_RightSide.m_LEqtGroupElt )
			{
				Res2 = l_ElT.m_Value.FindNearestCardAtPos( ref DistMin, P );
				if( Res2 != null )
					Res = Res2;
			}

			if( m_DeckIsVisible )
			{
				foreach( CardGroup.EqtGroupElt l_ElT in m_CardGroupDeck.m_LEqtGroupElt )
				{
					Res2 = l_ElT.m_Value.FindNearestCardAtPos( ref DistMin, P );
					if( Res2 != null )
						Res = Res2;
				}
			}

			return Res;
		}

		/// <summary>
		/// Returns the enclosing add group only when it cannot simplify, has a bracket,
		/// _IgnoreArmored is set and the bracket is not armored; every other case returns null.
		/// </summary>
		public CardGroupAdd FindNearestCardWithBracketAtPos( Vector2 P, float DistMin, bool _IgnoreArmored = false )
		{
			Card Res = FindNearestCardAtPos( P, DistMin );
			if( Res != null )
			{
				CardGroupAdd Res2 = Res.GetParent( typeof(CardGroupAdd) ) as CardGroupAdd;
				if( Res2 != null && !Res2.m_CanSimplify && Res2.m_Bracket != null )
				{
					if( _IgnoreArmored && !Res2.m_Bracket.IsArmored() )
						return Res2;
				}
			}
			return null;
		}

		public void UpdateWaiting()
		{
			// In read mode the recorded input is replayed by m_Reader instead of the live mouse
			// event.
			if( !m_ReadMode ) { UpdateWaiting_LL( mouseController.m_CurrentEvt, mouseController.m_DoEmit ); }
			else	{ m_Reader.Read(); }
		}

		public void ActivateDplMgr(bool _Immediat = false)
		{
			if( levelPrototype.m_FormatInLine )
				displayManager.InlineProcess( instance.GetEqtLine(), _Immediat );
			else
				displayManager.FullBoardProcess();
		}

		public void Update()
		{
			// The history offset beyond 150 shifts the equation and the deck down by the excess:
			// an offset of 200 shifts them by 50.
			if( EquationTile.m_HistDecalage.y > 150 )
			{
				GetEqtLine().ComputeEqtPosZoom(Vector2.one, new Vector2(0, EquationTile.m_HistDecalage.y - 150));
				m_CardGroupDeck.ComputeEqtPosZoom(Vector2.one, new Vector2(0, EquationTile.m_HistDecalage.y - 150));
			}
			else
			{
				GetEqtLine().ComputeEqtPosZoom(Vector2.one, new Vector2(0, 0));
				m_CardGroupDeck.ComputeEqtPosZoom(Vector2.one, new Vector2(0, 0));
			}

			m_CountPass++;


			if( Input.GetAxis("Mouse ScrollWheel") != 0 )
			{
				if( scrollPosition.y < 0 )
					scrollPosition.y = 0;

				// On wheel input the position is first set to scrollMax, then the wheel delta
				// times 100 is subtracted.
				if( scrollPosition.y != scrollMax.y )
					scrollPosition.y = scrollMax.y;

				scrollPosition.y -= (Input.GetAxis("Mouse ScrollWheel") * 100);
			}


			if( equationLineCount != m_EqtLineList.m_LEqtLine.Count )
			{
				equationLineCount = m_EqtLineList.m_LEqtLine.Count;
				scrollPosition.y = 40f;
			}
			RlSnapMgr.Update();

			// The first layout waits for one Update and one OnGUI pass, so the display manager
			// works on cards that have already been drawn once.
			if( m_CountPass >= 1 && m_CountPassGUI >= 1 && !m_FirstMoveDone )
			{
				m_FirstMoveDone = true;
				ActivateDplMgr();

				if( (!ScTest2.TestSolutions && 
					root is ScPlayHelp && !ScPlayHelp.m_IsShowingSolution) || 
					(root is ScPlayEditor2 && ScPlayEditor2.m_EditorMode == ScPlayEditor2.EditorMode.PlayTest))
				{
					root.actionManager.Add( new ActionAnimEqtStart(levelPrototype.m_DelayBeforeCardApparition, TextManager.Instance.Get(levelPrototype.m_NewPowerKey)) );
				}
			}

			m_Recoder.Update();
			ruleManager.m_ToolMgr.Update();

			switch( m_State )
			{
			case State.Waiting:
				// Input is ignored during the first half second of the level.
				if( timer.GetCurrentTimeSinceStart() > 0.5f )
					UpdateWaiting();

				if( levelPrototype.m_FxDrawXParticles )
					m_DrawX.XParticleMove(m_LCardX);
				m_DrawX.UpdateRadar(GetNbMove(), levelPrototype.m_BestCountPossible,m_LCardX);
				break;
			case State.ActionRunning:
				countPassActionRunning++;
				// Back to Waiting once actions have released input and more than two passes have
				// gone by. With guidance, a settled equation is stored as a new line (adding a
				// rule line) when no non-automatic rule is pending; otherwise the current line is
				// only marked changed.
				if( ActionBlockInput.IsUnblockedInput() && countPassActionRunning > 2)
				{
					m_State = State.Waiting;
					if( !m_DplMgrMoveDone )
					{
						m_DplMgrMoveDone = true;
						ActivateDplMgr();
					}

					if( levelPrototype.m_Guidance )
					{
						if( RlRuleMgr.m_Inst.m_NonAutoRule == null )
						{
							if( m_EqtLineList.PutEqtLineInMemory() )
								RlRuleMgr.m_Inst.AddOneLine();
						}
						else
						{
							m_EqtLineList.CurrentHasChanged();
						}
					}

					if( levelPrototype.m_FxDrawXParticles )
						m_DrawX.XParticleCompute(m_LCardX);
				}
				break;
			default:

				break;
			}

			m_LCardX = LevelFunc.FindAllX();
			if( levelPrototype.m_FxDrawBox )
				m_DrawX.FxBoxUpdate(m_LCardX);


			CardFuncBracket.GetInstance().Update();

			// Board cleaning is not queued while a recording is being replayed.
			if( !m_ReadMode )
				CleanBoard();

			// The emitted event is consumed here, after CleanBoard has read it, so each event is
			// handled in one frame only.
			mouseController.m_DoEmit = false;
		}

		/// <summary>
		/// Queues a clean-up only when no action is running, the tutorial is absent or finished,
		/// and no mouse event is pending.
		/// </summary>
		void CleanBoard()
		{
			if( root.actionManager.actions.Count == 0 )
				if( root.tutorialManager.m_CurrentTuto == null || root.tutorialManager.m_CurrentTuto.IsFinished() )
					if( !mouseController.m_DoEmit )
						root.actionManager.Add( new ActionCleanBoard() );
		}

		public void UpdateWaiting_LL( MouseController.Evt _evt, bool _doEmit )
		{
			// The event is forced into the mouse controller so that tools and rules read the same
			// event, live or replayed.
			instance.root.mouseController.OverrideCurrentEvent( _evt );

			ruleManager.m_ToolMgr.UpdateWaiting();

			// In read mode, input is force-unblocked once the cinematic is over, so replay is not
			// held up.
			if( m_ReadMode && ScPlayBase.m_CurrentScene.decor.m_CineState == CinManager.CineState.AfterCine )
				ActionBlockInput.ForceUnblockInput();

			if( m_BlockInput == false )
			{
				if( _doEmit )
				{
					Vector2 P = new Vector2();

					//Detect P before Drag
					switch( _evt.m_Type )
					{
					case MouseController.Type.Clic:
					case MouseController.Type.DoubleClic:
					case MouseController.Type.LongHold:
					case MouseController.Type.DragStart:
						P = _evt.m_StartPos;
						break;
					case MouseController.Type.DragMove:
					case MouseController.Type.DragEnd:
						P = _evt.m_Pos;
						break;
					}

					// A card is hit only within half a card size of the point.
					float l_DistInCardSize = AppStatusManager.CardSize / 2;
					Card l_NearestCard = FindNearestCardAtPos( P, l_DistInCardSize );

					switch(_evt.m_Type)
					{
					case MouseController.Type.Clic:
						ruleManager.ReceiveClic( _evt, l_NearestCard );
						// A click only starts ActionRunning when the rule it triggered has blocked
						// input; double clicks, drag ends and long holds start it unconditionally.
						if( ActionBlockInput.IsBlockedInput() )
						{ 
							m_State = State.ActionRunning;
							countPassActionRunning = 0;
							m_DplMgrMoveDone = false;
						}
						break;
					case MouseController.Type.DoubleClic:
						ruleManager.ReceiveDoubleClic( _evt, l_NearestCard );
						m_State = State.ActionRunning;
						countPassActionRunning = 0;
						m_DplMgrMoveDone = false;
						break;
					case MouseController.Type.DragStart:
						Vector2 l_Pb =_evt.m_StartPos;

						#region getting the right card in case of two opposed cards on the mouse.
						// A press inside a tool gets no card, so the tool rather than a card under
						// it receives the drag.
						if( RlRuleMgr.m_Inst.m_ToolMgr.ClicIsInsideATool( _evt ) )
						{
							l_NearestCard = null;
						}
						else
						{
							l_NearestCard = FindNearestCardAtPos( l_Pb, l_DistInCardSize );
						}
						#endregion

						ruleManager.ReceiveDragStart( _evt, l_NearestCard );
						break;
					case MouseController.Type.DragMove:
						ruleManager.ReceiveDragMove( _evt );
						break;
					case MouseController.Type.DragEnd:
						ruleManager.ReceiveDragEnd( _evt, l_NearestCard );
						m_State = State.ActionRunning; 
						countPassActionRunning = 0;
						m_DplMgrMoveDone = false;
						break;
					case MouseController.Type.LongHold:
						ruleManager.ReceiveLongClic( _evt, l_NearestCard );
						m_State = State.ActionRunning; 
						countPassActionRunning = 0;
						m_DplMgrMoveDone = false;
						break;
					}
				}
				else
				{
					// Without an emitted event, the rule manager is still told a frame has passed
					// with no input.
					ruleManager.ReceiveNoEvent();
				}
			}
		}


		public void ReadLvl( List<LevelRecorder.InputInfo> _LInIf )
		{
			m_Reader.Start(_LInIf);
		}

		public void OnGUI()
		{
			// Positions are recomputed here as in Update, so drawing uses the same history offset.
			if( GetEqtLine() != null )
			{
				if( EquationTile.m_HistDecalage.y > 150 )
					GetEqtLine().ComputeEqtPosZoom(Vector2.one, new Vector2(0, EquationTile.m_HistDecalage.y - 150));
				else
					GetEqtLine().ComputeEqtPosZoom(Vector2.one, new Vector2(0, 0));
			}

			board.OnGUI();
			m_DrawX.DrawRadar();
			m_EqtLineList.DrawMainEqt( board );

			if( levelPrototype.m_FxShowChains )
				m_DrawX.OnGUIDrawBoxChain(m_LCardX);
			

			if( m_DeckIsVisible )
				m_CardGroupDeck.DrawCard();

			// Independent cards compute local then global positions before each draw, since no
			// group lays them out.
			foreach (Card l_Card in m_LCardInde)
			{
				if (l_Card != null)
				{
					l_Card.ComputeLocal();
					l_Card.ComputeGlobal(Vector2.one, Vector2.zero);
					l_Card.DrawCard();
				}
			}

			//The nb of move does not appear in Package & Playlist, but it appears in the helper
			if( root is ScPlayHelp && levelPrototype.m_ShowStarNbCoup )
			{
				OnGUINbMove(GetNbMove(), levelPrototype.m_BestCountPossible);
			}


			

			ruleManager.GUIShow();
			// Syncing the GUI counter with the Update counter is what lets the first layout in
			// Update run.
			m_CountPassGUI = m_CountPass;

			CardFuncBracket.GetInstance().OnGUI();
			RlSnapMgr.DrawGUI();
			mouseController.OnGui();
		}

		/// <summary>
		/// Draws the move counter as "moves/best" over a green texture, or a red one when moves
		/// exceed the best count (5/4 is red). The label is shifted down by 15% of the texture
		/// height.
		/// </summary>
		private void OnGUINbMove(int _NbMove, int _NbBest)
		{
			Texture2D l_Tex = m_TexNbHitLimitOk;
			if( GetNbMove() > levelPrototype.m_BestCountPossible )
				l_Tex = m_TexNbHitOverLimit;
			if( l_Tex == null )
				return;

			Rect l_Rect = GUIUtility.AdaptToScreenRect( new Rect( GUIUtility.IpadScreen.x / 2 - l_Tex.width / 2, 0, l_Tex.width, l_Tex.height ) );
			GUI.DrawTexture( l_Rect, l_Tex );
			l_Rect.y += l_Rect.height * 0.15f;
            FontManager.GUILabelCenteredInRect( l_Rect, GetNbMove().ToString() + "/" + levelPrototype.m_BestCountPossible.ToString(), FontManager.Type.Tuto, 2 );
		}

		public CardLine GetEqtLine()
		{
			return m_EqtLineList.GetEqtLine();
		}

		/// <summary>
		/// Both static helpers go through instance, so they need a controller that is constructed
		/// and not yet killed.
		/// </summary>
		public static int GetNbMove()
		{
			return instance.m_EqtLineList.GetNbMove();
		}

		public static void AddAMove()
		{
			instance.m_EqtLineList.AddOneMove();
		}

		/// <summary>
		/// Drops the level's references and the static instance; the object is not meant to be used
		/// afterwards.
		/// </summary>
		public void kill()
		{
			board = null;
			m_CardGroupDeck = null;
			m_DrawX = null;
			instance = null;
			levelPrototype = null;
			m_Reader = null;
			m_Recoder = null;
			root = null;
			m_TexNbHitLimitOk = null;
			m_TexNbHitOverLimit = null;
		}
	}
}
