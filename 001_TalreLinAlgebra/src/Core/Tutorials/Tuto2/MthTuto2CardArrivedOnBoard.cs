/*
 * Plays the intro in which the left-side cards arrive on the board. StartAction hides the real
 * board cards, puts a happySquirrel card at each X card's level position and builds m_ActSerie:
 * waits, a texture fade of the first card of m_LCardInde, staggered zooms of clones of the other
 * cards from (0, -100), then CustomDoAction. DoAction runs m_ActSerie, then m_ActSerie2, and on
 * the call after both finish runs EndAction and returns false; OnGUI draws whichever series is
 * current.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;
namespace TalreLin.Algebra.Core.Tutorials.Tuto2 
{
	public class MthTuto2CardArrivedOnBoard : MthTutoBase
	{
		public bool m_DoAction = true;

		List<Card> m_LBoardCard;

		ActionParallel m_ActParaCardZoom;
		ActionSerie m_ActSerie;
		ActionSerie m_ActSerie2;
		ActionCardFadeTex m_ActFade;

		ActionDelegate m_ActionCustomDelegate;

		int m_NbrCard;

		public bool[] m_IndexChecked;
		/// <summary>
		/// m_LPtoPos and m_IndexChecked are parallel arrays sized by the board card count; a true
		/// flag marks a level position already handed out by GetCardPos.
		/// </summary>
		public LevelPrototype.StringPos[] m_LPtoPos;

		int m_ActStep;

		List<Card> m_LXCard;

		public MthTuto2CardArrivedOnBoard()
		{
		}
		public override void StartAction()
		{
			m_DoAction = true;
			m_LBoardCard = new List<Card>();
			(LevelController.instance.GetEqtLine().m_LeftSide as CardGroup).GetAllChildRecus(ref m_LBoardCard);


			m_ActSerie = new ActionSerie();
			m_ActSerie.AddAction(new ActionWait(1f));
			m_ActParaCardZoom = new ActionParallel();

			m_IndexChecked = new bool[m_LBoardCard.Count];
			for (int i = 0; i < m_IndexChecked.Length; i++)
			{
				m_IndexChecked[i] = false;

			}

			m_LPtoPos = new LevelPrototype.StringPos[m_LBoardCard.Count];
			LevelController.instance.levelPrototype.m_LLeftEqt.CopyTo(m_LPtoPos, 0);


			/////////////////////////////////////////////////
			//						X                      // 
			/////////////////////////////////////////////////
			m_LXCard = new List<Card>();

			// Replace X cards on board by happySquirrel
			for (int i = 0; i < m_LBoardCard.Count; i++)
			{
				// Each X card gets a happySquirrel card added to m_LCardInde at the X card's level
				// position; the X card itself is only recorded in m_LXCard.
				if (LevelFunc.IsCardX(m_LBoardCard[i]))
				{
					CardElementString CardHappySquirrel = CardPrototypeBank.m_CardKey.Clone() as CardElementString;
					CardHappySquirrel.m_Tex = Resources.Load("Images/Cartes/happySquirrel") as Texture2D;
					CardHappySquirrel.prototype.m_TexIma = Resources.Load("Images/Cartes/happySquirrel") as Texture2D;
					CardHappySquirrel.prototype.m_TexName = "happySquirrel";
					LevelController.instance.m_LCardInde.Add(CardHappySquirrel);

					Vector2 pos = GetCardPos(m_LBoardCard[i] as CardElementString);
					CardHappySquirrel.m_WG2.x = 0;
					CardHappySquirrel.m_WG2.y = 0;
					CardHappySquirrel.m_WL2.x = pos.x;
					CardHappySquirrel.m_WL2.y = pos.y;

					m_LXCard.Add(m_LBoardCard[i]);

				}
			}

            for (int i = 0; i < m_LBoardCard.Count; i++)
			{
				// Only cards that are, or derive from, CardElementString are animated.
				if (m_LBoardCard[i] is CardElementString || IsSubclassUtility.IsSubclassOf(m_LBoardCard[i].GetType(), typeof(CardElementString)))
				{
					if (!LevelFunc.IsCardX(m_LBoardCard[i]))
                    {
						Card currentCard = m_LBoardCard[i].Clone();
						
						currentCard.m_WG2.x = 0;
						currentCard.m_WG2.y = 0;
						currentCard.m_WL2.x = 0;
						currentCard.m_WL2.y = -100;

						ActionPlaySound actPlaySound = new ActionPlaySound("Sons/SndEff_missile", 0.4f);
						ActionSerie actionSerie = new ActionSerie();
						// m_NbrCard counts cards queued so far, so delays step by half a second:
						// the third card waits 1 s before its sound and zoom.
						actionSerie.AddAction(new ActionWait(0.5f * m_NbrCard));
						actionSerie.AddAction(actPlaySound);
						actionSerie.AddAction(new ActionCardZoom(currentCard, GetCardPos(m_LBoardCard[i] as CardElementString), Vector2.one, 1));
						m_ActParaCardZoom.AddAction(actionSerie);

						LevelController.instance.m_LCardInde.Add(currentCard);

						m_NbrCard++;
					}
				}
			}

			m_ActSerie.AddAction(new ActionWait(2.5f));
			// The fade targets index 0 of m_LCardInde, so that list must hold at least one card by
			// this point.
			m_ActSerie.AddAction(new ActionCardFadeTex(LevelController.instance.m_LCardInde[0], Resources.Load("Images/Cartes/SquirrelAllRight") as Texture2D, 1.5f, 1));
			m_ActSerie.AddAction(new ActionWait(1.2f));
			m_ActSerie.AddAction(m_ActParaCardZoom);

			m_ActionCustomDelegate = new ActionDelegate();
			m_ActionCustomDelegate.DoActionEvent += CustomDoAction;

			// The delegate runs after all zooms, swapping the animated clones out for the real
			// board cards.
			m_ActSerie.AddAction(m_ActionCustomDelegate);

			m_ActSerie2 = new ActionSerie();
			m_ActFade = new ActionCardFadeTex(LevelController.instance.m_LCardInde[0], Resources.Load("Images/Cartes/Squirrel") as Texture2D, 1.5f, 1);
			m_ActSerie2.AddAction(new ActionWait(1.4f));
			m_ActSerie2.AddAction(m_ActFade);
			m_ActSerie2.AddAction(new ActionCineStartDisappear());
         	m_ActSerie2.AddAction(new ActionWait(2.5f));
         


			m_ActSerie.StartAction();
			ShowCards(false);
			m_StartTime = Time.time;
			LevelController.instance.m_DrawX.XParticleShow(false);
			LevelController.instance.m_DrawX.FxBoxSetVisible(false);
			m_ActStep = 0;
		}

		/// <summary>
		/// Returns the position of the first unused level entry whose text equals the card name and
		/// marks it used, so two cards of the same name get successive positions; with no match
		/// left it returns Vector2.zero.
		/// </summary>
		Vector2 GetCardPos(CardElementString _card)
		{
			for (int i = 0; i < m_LPtoPos.Length; i++)
			{
				if (!m_IndexChecked[i])
				{
					if (_card.prototype.m_CardName == m_LPtoPos[i].m_Txt)
					{
						m_IndexChecked[i] = true;
						return m_LPtoPos[i].m_Pos;
					}
				}
			}
			return Vector2.zero;
		}

		void ShowCards(bool _value)
		{
			for (int i = 0; i < m_LBoardCard.Count; i++)
			{
				m_LBoardCard[i].m_ShowCard = _value;

			}
        }

		public override bool DoAction()
		{
			// m_DoAction turns false in the call where m_ActSerie2 finishes, so EndAction runs on
			// the following call.
			if (!m_DoAction)
			{
				EndAction();
				return false;
			}
			if (m_ActStep == 0)
			{
				if (!m_ActSerie.DoAction())
				{
					m_ActStep= 1;
					m_ActSerie2.StartAction();
					LevelController.instance.m_DrawX.FxBoxSetVisible(true);
				}
			}
			else
			{
				if (!m_ActSerie2.DoAction())
				{
					m_DoAction = false;
				}
			}
			return true;
		}

		/// <summary>
		/// ShowCards(true) runs before the non-X cards leave m_LBoardCard and ShowCards(false)
		/// after, so the real non-X board cards end up shown while X cards stay hidden.
		/// </summary>
		public bool CustomDoAction()
		{
			ShowCards(true);


			// removes cards that are not X, cards posed on board
			for (int i = 0; i < m_LBoardCard.Count; i++)
			{
				if (m_LBoardCard[i] is CardElementString || IsSubclassUtility.IsSubclassOf(m_LBoardCard[i].GetType(), typeof(CardElementString)))
				{
					if (!LevelFunc.IsCardX(m_LBoardCard[i]))
					{
						m_LBoardCard.Remove(m_LBoardCard[i]);
						// Stepping i back after Remove keeps the next element, which shifted into
						// slot i, from being skipped.
						i--;
					}
				}
			}

			// removes cards that are not X, cards inventory
			for (int i = 0; i < LevelController.instance.m_LCardInde.Count; i++)
			{
				if (LevelController.instance.m_LCardInde[i] is CardElementString || IsSubclassUtility.IsSubclassOf(LevelController.instance.m_LCardInde[i].GetType(), typeof(CardElementString)))
				{
					if (!LevelFunc.IsCardX(LevelController.instance.m_LCardInde[i]))
					{
						LevelController.instance.m_LCardInde.Remove(LevelController.instance.m_LCardInde[i]);
						i--;
					}
				}
			}

			ShowCards(false);
			// False follows the DoAction convention seen here, where false marks a finished
			// action.
			return false;
		}

		public override void EndAction()
		{
			ShowCards(true);
			// Everything placed in m_LCardInde for the animation is dropped, and the bank key
			// card's prototype is set to the Squirrel texture and name.
			LevelController.instance.m_LCardInde.Clear();
			CardPrototypeBank.m_CardKey.prototype.m_TexName = "Squirrel";
			CardPrototypeBank.m_CardKey.prototype.m_TexIma = Resources.Load("Images/Cartes/Squirrel") as Texture2D;
		}
		public override bool OnGUI()
		{
			if (m_ActStep == 0)
			{
				m_ActSerie.OnGUI();

			}
			if (m_ActStep == 1)
			{
				m_ActSerie2.OnGUI();
			}
			// Returns false once both series have finished.
			return m_DoAction;
		}
	}

}
