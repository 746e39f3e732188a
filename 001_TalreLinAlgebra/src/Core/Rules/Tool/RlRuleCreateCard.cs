using System;
using System.Collections.Generic;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules.Tool
{
	public class RlRuleCreateCard : RlRuleBase
	{
		public static RlRuleCreateCard m_Inst = null;

		public static List<Card> m_LCardCpx = new List<Card>();
		
		public static Texture2D m_CardSelectionTex = null;
		private Card m_GroupeParent = null;
		public List<Card> m_LCard = new List<Card>();

		private CardElementComplex m_CardCpx;

		// Petite gymnastique pour avoir des positions relatives aux cartes.
		// Relative à quoi? Attention c'est tricky, je me sert d'une rectangle sous forme de texture calquer sur le deck.
		private Rect m_RectOK;
		private Rect m_RectCancel;
		private Rect m_RectWindowOKCancel;
		private Texture2D m_TexCancel;
		private Texture2D m_TexWindowOKCancel;

		private float m_LastCanExecuteTime;

		public bool m_AddToList;

		public CardElementComplex GetCardCpx()
		{
			return m_CardCpx;
		}
		public Vector2 GetPosRectOK()
		{
			return new Vector2(m_RectOK.x, m_RectOK.y);
		}

		public RlRuleCreateCard()
			: base()
		{

			// On assigne les Textures.
			m_TexCancel = (Texture2D)Resources.Load("Images/Fx/Cross64");
		}

		public void Start()
		{
			if (m_CardSelectionTex == null) m_CardSelectionTex = (Texture2D)Resources.Load("Images/Fx/select");

			m_Inst = this;
			m_LCard.Clear();
			m_GroupeParent = null;

			// On position correctement le rectangle OK/Cancel
			m_RectWindowOKCancel=LevelController.instance.board.m_RectDeck;
			m_RectWindowOKCancel.y = LevelController.instance.board.m_RectDeck.y;

			// On positionne les rectangle au bon endroit
			m_RectCancel = m_RectWindowOKCancel;
			m_RectCancel.width = m_TexCancel.width;
			m_RectCancel.x += m_RectCancel.width / 2;
			m_RectCancel.y += (m_RectCancel.height - m_TexCancel.height) / 2;

			m_RectOK = m_RectCancel;
			m_RectOK.x = m_RectWindowOKCancel.x + m_RectWindowOKCancel.width - m_RectCancel.width *3 /2 ;
			// Cancel rect is pushed far off-screen so it never catches a click; GetLEventRect
			// still reports it.
			m_RectCancel.y -= 10000;	// On le met hors position pour l'instant, on la rajoute à la liste des rectangles, quand on est sûr de la création de la carte.
			// This overwrites the OK rect computed just above; the OK position used for hit tests
			// is always the tool's shared m_TexRect.
			m_RectOK = RlToolCreateCard.m_TexRect;

			m_LastCanExecuteTime = Time.time;
		}

		public static void ClearList()
		{
			m_LCardCpx.Clear();
		}

		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			// Several input paths can query this rule in the same frame; only the first query per
			// frame is evaluated, the rest return false.
			if (m_LastCanExecuteTime == Time.time)
			{
				return false;
			}
			m_LastCanExecuteTime = Time.time;

			m_AddToList = true;
			// Clicks on the OK or Cancel areas are always accepted, whatever card lies under them.
			if (m_RectCancel.Contains(_Evt.m_Pos) == true)
			{
				return true;
			}
			if (m_RectOK.Contains(_Evt.m_Pos) == true)
			{
				return true;
			}

			if (_Card is CardHole) return false;
			if (_Card == null) return false;
			if (m_GroupeParent != null)
			{
				if (_Card.GetBoardParent() != m_GroupeParent.GetBoardParent()) return false;
				// A card three or more nesting levels away from the current common root is
				// refused, so a selection cannot mix distant depths.
				if (Mathf.Abs(_Card.CountLevel() - m_GroupeParent.CountLevel()) >= 3) return false;
			}

			
			// The selection is normalised and the common root recomputed before testing
			// membership, so the check sees whole groups rather than loose children.
			UpdateSelectedCard();
			m_GroupeParent = GetCommunRoot(m_LCard);
			m_CardCpx = null;

			

			if (m_GroupeParent != null)
			{
				if (_Card.GetBoardParent() != m_GroupeParent.GetBoardParent()) return false;

				List<Card> LCard = new List<Card>();
				LCard.AddRange(m_LCard);

				

				// Accept when the root group is already fully selected, or when the clicked card
				// lies somewhere inside it.
				if (AllGpCardInList((CardGroup)m_GroupeParent) == true) return true;
				if (((CardGroup)m_GroupeParent).ContainCardRecurs(_Card) == true) return true;
				return false;

			}
			return true;
		}

		public bool CanValidate()
		{
			bool l_CanValidate = true;

			if (m_LCard.Count == 0) return false;
			// A single selected card is only confirmable when it is a group; a lone leaf term
			// cannot become a composite card.
			if (m_LCard.Count == 1 && m_LCard[0].IsAGroup())
				return true;
			if (m_LCard.Count == 1 && m_LCard[0].IsAGroup() == false)
				return false;




			return l_CanValidate;
		}


		public bool IsSpecialCase_AllCardAreBelowAMult(List<Card> _LCard)
		{
			if (_LCard.Count < 1) return false;
			// Assumes the first card's parent is a CardGroup; the answer is true only when every
			// card is a non-positive factor (e.g. all in the denominator) of a CardGroupMult.
			CardGroup l_Mult = (CardGroup)(_LCard[0].parent);
			if (l_Mult is CardGroupMult == false) return false;

			for (int i = 0; i < _LCard.Count; i++)
			{
				if (l_Mult.CardIsPositiv(_LCard[i]) == true) return false;
			}
			return true;
		}
		public static void DoCancel()
		{
			m_Inst.DoCancel_LL();
		}
		public void DoCancel_LL()
		{
			m_LCard.Clear();
			RlToolMgr.m_Inst.SetTool(RlToolMgr.m_Inst.m_ToolNormal.GetType().Name);
			AudioManager.PlayClip2D("Sons/SndEff_CreateCard_abort");

			m_GroupeParent = null;
		}

		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			// A drag end is handled as a click; returning false reports that no drag-specific work
			// was done.
			ExecuteClic(_Evt, _Card);
			return false;
		}

		public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
		{
			if (m_RectCancel.Contains(_Evt.m_Pos) == true)
			{
				DoCancel_LL();
				return;
			}
			if (RlToolCreateCard.m_TexRect.Contains(_Evt.m_Pos) == true)
			{
				// On veut vérifier qu'on est en bon état de validation.
				if (CanValidate() == false)
				{
					// On simule l'annulation.
					DoCancel_LL();
					return;
				}

			}


			// Cas d'une validation
			if (RlToolCreateCard.m_TexRect.Contains(_Evt.m_Pos) == true && CanValidate())
			{
				if (m_LCard.Count == 1)
				{
					// A single selected group is unwrapped into its direct children, so
					// CreateCardCpx clones the group's terms with their signs.
					CardGroup l_CardGP = m_LCard[0] as CardGroup;
					if (l_CardGP == null)
					{
						Debug.Log("Error in RlRuleCreateCard");
						m_GroupeParent = null;
						return;
					}
					m_LCard.Clear();
					foreach(CardGroup.EqtGroupElt l_Elt in l_CardGP.m_LEqtGroupElt)
					{
						m_LCard.Add(l_Elt.m_Value);
					}
				}



				bool l_InvertMult = IsSpecialCase_AllCardAreBelowAMult(m_LCard);
				// _DoReplace is false here: the equation is left untouched and the replacement is
				// done by the animated actions built below.
				m_CardCpx = CreateCardCpx(m_LCard, l_InvertMult, false);
				RlToolMgr.m_Inst.SetTool(RlToolMgr.m_Inst.m_ToolNormal.GetType().Name);

				AddCardCpxInDeck(m_CardCpx);
				// A clone is kept in the static list, separate from the instance added to the
				// deck.
				m_LCardCpx.Add(m_CardCpx.Clone());

				// Maintenant que tout est verouuillé, on creer l'action qui gerera les cartes à enlever
				List<List<Card>> l_LLCard = new List<List<Card>>();
				List<bool> l_LLIsMult = new List<bool>();

				// Every occurrence matching the new card is searched on both sides of the
				// equation; each found set becomes one replacement animation.
				CardFuncComplex.FindCpxCard_recursiv(ref l_LLCard, ref l_LLIsMult, LevelController.instance.GetEqtLine().m_LeftSide as CardGroup, m_CardCpx);	// On va chercher les carte complexe en fonction de bord gauche de l'EQT
				CardFuncComplex.FindCpxCard_recursiv(ref l_LLCard, ref l_LLIsMult, LevelController.instance.GetEqtLine().m_RightSide as CardGroup, m_CardCpx);	// On va chercher les carte complexe en fonction de bord droit de l'EQT
				DisplayManager.ComputeEquationRect(LevelController.instance.GetEqtLine());

				ActionBlockInput l_ActBIP= new ActionBlockInput("createCard");

				ActionSerie l_ActSerie = new ActionSerie();
				ActionParallel l_ActPara = new ActionParallel();

				for (int i = 0; i < l_LLCard.Count; i++)
				{

					// Animations start staggered: the i-th set begins at 0.1 + 0.3*i seconds, e.g.
					// the third at 0.7 s.
					ActionCreateCardCpx l_Action = new ActionCreateCardCpx(l_LLCard[i], l_LLIsMult[i], 0.1f + i * 0.3f);
					l_Action.m_TexBgId = m_CardCpx.m_TexBgId;
					l_ActPara.AddAction(l_Action);
				}

				l_ActSerie.AddAction(l_ActPara);
				// Input stays blocked until all parallel animations finish; the move is counted
				// only after them, in the delegate that follows.
				l_ActSerie.AddAction(l_ActBIP);

				// Effet mort:
				ActionDelegate l_ActEffMort = new ActionDelegate();
				l_ActEffMort.StartActionEvent +=
					delegate()
					{
						LevelController.AddAMove();
						LevelController.instance.m_EqtLineList.AddNewLine();
						LevelController.instance.m_CardGroupDeck.AddOneLine();
					};
				l_ActSerie.AddAction(l_ActEffMort);


				StartAction(l_ActSerie);
				AudioManager.PlayClip2D("Sons/SndEff_CreateCard_create");
				return;
			}

			if (_Card == null) return;
			if (m_LCard.Count == 0)
			{
				// The first clicked card seeds the root with its parent so that level comparisons
				// in AutoSelecGroup and RemoveFromList have a reference.
				m_GroupeParent = _Card.parent;
			}

			// Membership here also covers cards inside a selected group; such a group is broken
			// into its other children as a side effect.
			if (CardEventInList(_Card))	// Cas où la carte est dans la liste, on l'enlève!
			{
				RemoveFromList(_Card);
				m_AddToList = false;

			}
			else if (CardEventInList(_Card) == false)	// Cas où on créer une carte.
			{


				AutoSelecGroup(_Card);
				m_AddToList = true;

				UpdateSelectedCard();
				m_GroupeParent = GetCommunRoot(m_LCard);
				// When the whole root group is selected and its parent is still at or below board
				// level, the root climbs one step.
				if (AllGpCardInList((CardGroup)m_GroupeParent) && m_GroupeParent.parent != null && m_GroupeParent.parent.CountLevel() >= Card.m_BoardLevel)
				{
					m_GroupeParent = m_GroupeParent.parent;
				}
			}



			if (m_AddToList == false)
			{
				UpdateSelectedCard();
				m_GroupeParent = GetCommunRoot(m_LCard);



				AudioManager.PlayClip2D("Sons/SndEff_CreateCard_Select");
			}

			


			RemoveDoublon();

			// The root itself is dropped from the selection when other cards sit beside it, so a
			// group is never selected together with its own root.
			if (m_GroupeParent != null && m_LCard.Contains(m_GroupeParent) && m_LCard.Count>1)
			{
				m_LCard.Remove(m_GroupeParent);
			}
			



		}

		/// <summary>
		/// Détecte what a du etre clicker, jusqu'ou sélectionné la carte.
		/// </summary>
		/// <param name="_card">La carte que l'on vient de cliquer.</param>
		private void AutoSelecGroup(Card _card)
		{
			// Petite vérification d'abord, si la carte cliquer est dans un group Add, alors on veut pas le séléctionner entièrement.
			CardGroup l_Parent;
			// A clicked group is its own starting point; a leaf starts from its parent.
			if (_card.IsAGroup())
			{
				l_Parent = (CardGroup)_card;
			}
			else
			{
				l_Parent = (CardGroup)_card.parent;
			}
			CardGroup l_LeftSide = (CardGroup)_card.GetBoardParent();
			if (l_Parent != l_LeftSide)
			{
				// on trouve le groupe racine
				while ((l_Parent is CardGroupAdd == false)
					&& (l_Parent.parent != l_LeftSide))
																l_Parent = (CardGroup)l_Parent.parent;

				bool l_DoAutoSelect = true;

				if (l_Parent is CardGroupAdd)
				{
					List<Card> l_Lc = new List<Card>();
					l_Parent.GetAllChildRecus(ref l_Lc);

					for (int i = 0; i < l_Lc.Count; i++)
					{
						// Auto-selection of the whole sum is skipped when any part of it is
						// already selected.
						if (LCardSelectedContain(l_Lc[i]) == true)
						{
							l_DoAutoSelect = false;
						}
					}

					if ((_card.IsAGroup() == false) && (l_DoAutoSelect == true))
					{
						// Clicking a leaf in a sum that contains a nested sum also disables
						// auto-selection.
						for (int i = 0; i < l_Parent.m_LEqtGroupElt.Count; i++)
						{
							if (l_Parent.m_LEqtGroupElt[i].m_Value is CardGroupAdd == true)
							{
								l_DoAutoSelect = false;
							}
						}
					}
				}
				else
				{
					l_DoAutoSelect = false;
				}

				if (l_DoAutoSelect == true)
				{
					m_LCard.Add(l_Parent);
				}
				else
				{
					// A card two or more levels below the root selects its enclosing group instead
					// of itself.
					if (_card.CountLevel() - m_GroupeParent.CountLevel() >= 2)
						m_LCard.Add(l_Parent);
					else
						m_LCard.Add(_card);
				}
			}
			else
			{
				m_LCard.Add(_card);
			}

			// Si le nouveaux groupe est encore plus grand, on le prend (cas d'auto Selection)
			m_GroupeParent = GetCommunRoot(m_LCard);
			
		}

		/// <summary>
		/// Retourne le Group parent pour permettre la création complexe de carte.
		/// S'il retourne null, on a choisi un niveau spécifique trop différent.
		/// </summary>
		/// <returns></returns>
		public Card GetCommunRoot(List<Card> _LCard)
		{
			CardGroup l_Parent = null;
			if (m_LCard.Count > 0)
			{
				// Premier passage, on choisi un parent.
				
				for (int i = 0; i < m_LCard.Count; i++)
				{
					// Prefers the parent of the first card at least one level below board level.
					if (_LCard[i].CountLevel() >= Card.m_BoardLevel + 1)
					{
						l_Parent = (CardGroup)_LCard[i].parent;
						break;
					}
				}
				// Si on n'a pas trouver de groupe, on choisi le premier groupe que l'on voit en partant de la droite
				if (l_Parent == null)
				{
					for (int i = 0; i < m_LCard.Count; i++)
					{
						if (_LCard[i].IsAGroup() == true)
						{
							l_Parent = (CardGroup)_LCard[i];
							break;
						}
					}
				}


				// On remonte le niveau si besoin:
				if (l_Parent != null)
				{
					bool l_Escape = false;
					// This loop runs at most once: it returns on either outcome, so the root is
					// never actually raised.
					while (l_Escape == false)
					{
						l_Escape = true;
						List<Card> l_ListCard = new List<Card>();
						for (int i = 0; i < m_LCard.Count; i++)
						{
							if (m_LCard[i].IsAGroup() == true)
							{
								List<Card> l_LCardTempo = new List<Card>();
								((CardGroup)m_LCard[i]).GetAllChildRecus(ref l_LCardTempo);
								l_ListCard.AddRange(l_LCardTempo);
							}
							else
							{
								l_ListCard.Add(m_LCard[i]);
							}
						}

						for (int i = 0; i < l_ListCard.Count; i++)
						{
							if (l_Parent.ContainCardRecurs(l_ListCard[i]) == false)
							{
								l_Escape = false;
								break;
							}
						}
						if (l_Escape == false)
						{
							return l_Parent;
						}
					}
					return l_Parent;
				}

			}
			return null;
		}

		public void GUIDraw()
		{
			// Cas spécial ou je sélectionne une addition entière, je l'also seulement sur les card group add.
			bool l_DrawSubFrame = false;
			// When a whole equation side is selected, each of its terms is framed separately
			// instead of one frame around the side.
			if (m_LCard.Count == 1 && m_LCard[0] is CardGroupAdd)
			{
				if (m_LCard[0] == LevelController.instance.GetEqtLine().m_LeftSide || m_LCard[0] == LevelController.instance.GetEqtLine().m_RightSide)
				{
					l_DrawSubFrame = true;
					for (int i = 0; i < ((CardGroupAdd)m_LCard[0]).m_LEqtGroupElt.Count; i++)
					{
						Rect l_TexRect = ((CardGroupAdd)m_LCard[0]).m_LEqtGroupElt[i].m_Value.m_WG2.ZoomRect(1.1f);
						// Drawing only happens on the repaint pass; other IMGUI event passes would
						// draw for nothing.
						if (Event.current.type.Equals(EventType.Repaint))
						{
							Graphics.DrawTexture(l_TexRect.AdaptToScreenRect(), m_CardSelectionTex, 20, 20, 20, 20);
						}

					}

				}
			}

			if (l_DrawSubFrame == false)
			{
				for (int i = 0; i < m_LCard.Count; i++)
				{

					Rect l_TexRect = m_LCard[i].m_WG2.ZoomRect(1.1f);
					if (Event.current.type.Equals(EventType.Repaint))
					{
						Graphics.DrawTexture(l_TexRect.AdaptToScreenRect(), m_CardSelectionTex, 20, 20, 20, 20);
					}
				}
			}
		}
		public override void GetLEventRect(ref List<Rect> _LR)
		{
			_LR.Add(m_RectOK);
			_LR.Add(m_RectCancel);
		}

		public static CardElementComplex CreateCardCpx(List<Card> _LCard, bool _InvertMult, bool _DoReplace)
		{

			int l_IndMin = 0;
			bool l_Need_Cancel_autosimplification = false;

			// On créer un group Add avec les carte de _LCard
			if (_LCard.Count <= 0) return null;

			// The new group copies the type of the first card's parent; only sum and product
			// parents are supported, others return null.
			CardGroup l_ClonedParent = _LCard[0].parent as CardGroup;
			CardGroup l_GpNew = null;

			if (l_ClonedParent is CardGroupAdd)
			{
				l_GpNew = new CardGroupAdd();
				l_GpNew.m_CanSimplify = l_ClonedParent.m_CanSimplify;

				if (LevelController.instance.GetEqtLine() != null)
				{
					// A composite taken from a whole equation side gets brackets and is kept from
					// simplifying itself away.
					if ((l_ClonedParent == LevelController.instance.GetEqtLine().m_LeftSide) || (l_ClonedParent == LevelController.instance.GetEqtLine().m_RightSide))
					{
						l_GpNew.m_ShowBracket = true;
						l_GpNew.m_CanSimplify = false;
						l_Need_Cancel_autosimplification = true;
					}
				}
			}

			if (l_ClonedParent is CardGroupMult)
			{
				l_GpNew = new CardGroupMult();
			}

			if (l_GpNew == null)
			{
				Debug.Log("Type non prévu dans CreateCardCpx()");
				return null;
			}

			// On remplis le card group de carte à cloner.
			CardGroup l_GpToClone = l_ClonedParent;
			// Cloning follows the parent's order, not the selection's order, so the composite
			// keeps the terms as written in the equation.
			for (int i = 0; i < l_GpToClone.m_LEqtGroupElt.Count; i++)
			{
				Card l_CardTest = l_GpToClone.m_LEqtGroupElt[i].m_Value;
				for (int j = 0; j < _LCard.Count; j++)
				{
					if (_LCard[j] == l_CardTest)
					{
						l_GpNew.Add(l_CardTest.Clone(), l_GpToClone.m_LEqtGroupElt[i].m_Positiv, false);

						// With _InvertMult, l_IndMin ends on the last selected negative factor;
						// its position is used for the new card and for the replacement.
						if (_InvertMult == true && l_GpToClone.m_LEqtGroupElt[i].m_Positiv == false)
							l_IndMin = j;
					}
				}
			}

			// Cas spécial: cas d'un gros Cpx Card
			if (l_Need_Cancel_autosimplification == true)
			{
				((CardGroupAdd)l_GpNew).m_Bracket = new CardFuncBracket.Bracket((CardGroupAdd)l_GpNew);
				((CardGroupAdd)l_GpNew).m_Bracket.SetArmoredStyle(false);
				l_GpNew.m_ShowBracket = true;
				l_GpNew.m_CanSimplify = false;
			}

			// Cas où on veut factoriser un mult
			if (_InvertMult == true)
			{
				for (int i = 0; i < l_GpNew.m_LEqtGroupElt.Count; i++)
				{
					// Flipping every sign turns the selected denominator factors into positive
					// factors of the composite.
					l_GpNew.m_LEqtGroupElt[i].m_Positiv = !l_GpNew.m_LEqtGroupElt[i].m_Positiv;
				}
			}

			// On partage:
			CardElementComplex l_NewCardCpx = new CardElementComplex(l_GpNew, _LCard[0].m_CardType, !_DoReplace);
			if (l_ClonedParent.parent != null)
			{
				// Si Board Left ou right: on prend m_WG2
				if (LevelFunc.CardIsLeftOrRightBoard(l_ClonedParent.parent) == true)
				{
					// Under a board side the global position doubles as the local one, because the
					// card sits directly on the board.
					l_NewCardCpx.m_WL2 = _LCard[l_IndMin].m_WG2;
					l_NewCardCpx.m_ZL2 = _LCard[l_IndMin].m_ZG2;
				}
				else
				{
					l_NewCardCpx.m_WL2 = _LCard[l_IndMin].m_WL2;
					l_NewCardCpx.m_ZL2 = _LCard[l_IndMin].m_ZL2;
				}
				l_NewCardCpx.m_WG2 = _LCard[l_IndMin].m_WG2;
				l_NewCardCpx.m_ZG2 = _LCard[l_IndMin].m_ZG2;
			}



			// On remplace si besoin était.
			if (_DoReplace == true)
			{
				for (int i = 0; i < _LCard.Count; i++)
				{
					// Each replaced card keeps its global position as local, so the move animation
					// starts from where it was.
					_LCard[i].m_WL2 = _LCard[i].m_WG2;
					_LCard[i].m_ZL2 = _LCard[i].m_ZG2;
				}

				// Remplacer les carte selectionner, sauf la position _LCard[l_IndMin] (elle est déjà remplacer)
				// Toutes les cartes doivent garder une copie de leur position (pour le move)

				if (_InvertMult == true)
				{
					l_ClonedParent.ReplaceChild(_LCard[l_IndMin], l_NewCardCpx);
					for (int i = 0; i < _LCard.Count; i++)
					{
						l_ClonedParent.RemoveChild(_LCard[i]);
					}

					// Ajouter un 1 si le parent est à vide (si aucune carte positione n'est dans le group)
					CardGroupMult l_GpMult = l_ClonedParent as CardGroupMult;
					// A product left with no positive factor gets a 1 so it still has a numerator.
					if (l_GpMult!=null && l_GpMult.CountPositiv() == 0) l_GpMult.Add(new CardElementNumber(1, LevelController.instance.levelPrototype.GetPreferedCardType()));
				}
				else
				{
					// When every child is replaced and the group is not on top of the board, the
					// whole group is swapped for the composite.
					if (l_ClonedParent.m_LEqtGroupElt.Count == _LCard.Count && LevelFunc.CardIsOnTopOfBoard(_LCard[0]) == false)
					{
						l_ClonedParent.parent.ReplaceChild(l_ClonedParent, l_NewCardCpx);
					}
					else
					{
						l_ClonedParent.ReplaceChild(_LCard[l_IndMin], l_NewCardCpx);
						for (int i = 0; i < _LCard.Count; i++)
						{
							l_ClonedParent.RemoveChild(_LCard[i]);
						}
					}
				}
			}

			return l_NewCardCpx;
		}

		public static void AddCardCpxInDeck(CardElementComplex _CardCpx)
		{
			List<Card> l_Lc = LevelController.instance.m_CardGroupDeck.GetLCardDeck();
			bool l_AlreadyHere = false;
			for (int i = 0; i < l_Lc.Count; i++)
			{
				if (l_Lc[i] is CardElementComplex)
				{
					// On vérifie l'équivalence avec la valeur:  (on fait pas une equivalence stricte, si je crée une factorisation juste en dessous la case, on ne veut pas de cette carte.
					if (l_Lc[i].CompareAbsoluteValue(_CardCpx) != Card.ComparedAbsoluteValue.DifferentValue)
					{
						l_AlreadyHere = true;
					}

				}
			}

			if (l_AlreadyHere == false)
			{
				LevelController.instance.m_CardGroupDeck.Add(_CardCpx.Clone());
				LevelController.instance.CreateDeckPosition();
			}
		}


		private void CreateFinalAction()
		{

		}

		private bool CanValidateGP(CardGroup _gp)
		{
			List<Card> l_Lc = new List<Card>();
			_gp.GetAllChildRecus(ref l_Lc);

			if (_gp is CardGroupAdd)
			{
				if (LCardSelectedContainLCard(l_Lc) == false) return false;
			}
			else if (_gp is CardGroupMult)
			{
				List<Card> l_LcNum = new List<Card>();
				List<Card> l_LcDeno = new List<Card>();
				for (int i = 0; i < l_Lc.Count; i++)
				{
					if (l_Lc[i].IsDeno())
					{
						l_LcDeno.Add(l_Lc[i]);
					}
					else
					{
						l_LcNum.Add(l_Lc[i]);
					}
				}

				// Cas d'un mutlt pur sans denominateur.
				if (l_LcDeno.Count == 0)
				{
					// A pure product is always confirmable; the return value of this call is
					// unused.
					LCardSelectedContainLCard(l_Lc);
					return true;
				}


				// Deux cas viables: soit tout les numerateur sont selec, soit tout les dénominateur.
				bool l_AllNumSelectable = true;
				bool l_AllDenoSelectable = true;

				for (int i = 0; i < l_LcNum.Count; i++)
				{
					// Despite the name, the flag turns false once any numerator card is selected.
					if (LCardSelectedContain(l_LcNum[i])) l_AllNumSelectable = false;
				}

				for (int i = 0; i < l_LcDeno.Count; i++)
				{
					if (LCardSelectedContain(l_LcDeno[i])) l_AllDenoSelectable = false;
				}

				// Numérateur:
				if (LCardSelectedContainLCard(l_LcNum) == true && l_AllDenoSelectable == true) return true;
				if (LCardSelectedContainLCard(l_LcNum) == true && l_AllDenoSelectable == false) return false;

				// Dénominateur
				if (LCardSelectedContainLCard(l_LcDeno) == true && l_AllNumSelectable == true) return true;
				if (LCardSelectedContainLCard(l_LcDeno) == true && l_AllNumSelectable == false) return false;

				LCardSelectedContainLCard(l_Lc);
				return true;
			}
			return true;
		}

		public bool LCardSelectedContain(Card _card)
		{
			if (m_LCard.Contains(_card))	return true;

			for (int i = 0; i < m_LCard.Count; i++)
			{
				if (m_LCard[i].IsAGroup() == true && ((CardGroup)m_LCard[i]).ContainCardRecurs(_card))	return true;
			}
			return false;
		}

		public bool LCardSelectedContainLCard(List<Card> _Lcard)
		{
			for (int i = 0; i < _Lcard.Count; i++)
			{
				if (LCardSelectedContain(_Lcard[i]) == false) return false;
			}
			return true;
		}

		public bool AllGpCardInList(CardGroup _gp)
		{
			List<Card> l_LcardInGp = new List<Card>();
			_gp.GetAllChildRecus(ref l_LcardInGp);

			if (LCardSelectedContainLCard(l_LcardInGp) == true) return true;
			return false;
		}

		public void UpdateCardSelectionInGP(CardGroup _gp)
		{
			CardGroup l_gp = _gp;
			if (l_gp != null)
			{
				if (AllGpCardInList(l_gp))
				{
					List<Card> l_Lc = new List<Card>();
					List<CardGroupAdd> l_GC = new List<CardGroupAdd>();
					List<CardGroupMult> l_GM = new List<CardGroupMult>();
					l_gp.GetAllChildRecus(ref l_Lc);
					l_gp.GetLGpAddRecursiv(ref l_GC);
					l_gp.GetLGpMultRecursiv(ref l_GM);
					for (int i = 0; i < l_GC.Count; i++) l_Lc.Add(l_GC[i]);
					for (int i = 0; i < l_GM.Count; i++) l_Lc.Add(l_GM[i]);

					// A fully selected group replaces all its descendants, including nested sums
					// and products, with one entry.
					RemoveListFromList(l_Lc);
					m_LCard.Add(l_gp);
					return;
				}
				else
				{
					for (int i = 0; i < l_gp.m_LEqtGroupElt.Count; i++)
					{
						if (l_gp.m_LEqtGroupElt[i].m_Value is CardGroup)
						{
							// Otherwise recurse so fully selected subgroups still collapse.
							UpdateCardSelectionInGP((CardGroup)l_gp.m_LEqtGroupElt[i].m_Value);
						}
					}
				}
			}
		}

		public void UpdateSelectedCard()
		{
			UpdateCardSelectionInGP((CardGroup)m_GroupeParent);

			// On enleve les cartes seules d'un group maintenant complet
			List<Card> l_LcardToRemove = new List<Card>();
			for (int i = 0; i < m_LCard.Count; i++)
			{
				if (!m_LCard[i].IsAGroup())
				{
					List<Card> l_LCTemp = new List<Card>();
					CardGroup l_Group = (CardGroup)m_LCard[i].parent;
					l_Group.GetAllChildRecus(ref l_LCTemp);
					if (LCardSelectedContainLCard(l_LCTemp) == true)
					{

						// A loose card whose whole parent group is now covered is replaced by that
						// group.
						m_LCard.Add(l_Group);
						l_LcardToRemove.AddRange(l_LCTemp);
						for (int j = 0; j < l_Group.m_LEqtGroupElt.Count; j++)
						{
							l_LcardToRemove.Add(l_Group.m_LEqtGroupElt[j].m_Value);
						}
					}
				}
				else
				{
					List<Card> l_LCTemp = new List<Card>();
					CardGroup l_GpTemp = (CardGroup)m_LCard[i];
					l_GpTemp.GetAllChildRecus(ref l_LCTemp);
					// Children of any selected group are removed, since the group already covers
					// them.
					l_LcardToRemove.AddRange(l_LCTemp);

					for (int j = 0; j < l_GpTemp.m_LEqtGroupElt.Count; j++)
					{
						l_LcardToRemove.Add(l_GpTemp.m_LEqtGroupElt[j].m_Value);
					}
				}
			}

			for (int i = 0; i < l_LcardToRemove.Count; i++)
			{
				m_LCard.Remove(l_LcardToRemove[i]);
			}
			RemoveDoublon();
		}

		public void RemoveDoublon()
		{
			for (int i = 0; i < m_LCard.Count; i++)
			{
				for (int j = i + 1; j < m_LCard.Count; j++)
				{
					if (m_LCard[i] == m_LCard[j])
					{
						m_LCard.Remove(m_LCard[j]);
						// After removing a duplicate, scanning restarts just after i so no shifted
						// element is skipped.
						j = i + 1;
					}
				}
			}
		}

		public bool CardEventInList(Card _Card)
		{
			if (m_LCard.Contains(_Card)) return true;

			for (int i = 0; i < m_LCard.Count; i++)
			{
				if (m_LCard[i] is CardGroup && ((CardGroup)m_LCard[i]).ContainCardRecurs(_Card))
				{
					CardGroup l_gp = (CardGroup)m_LCard[i];
					// The group is removed first, else UpdateSelectedCard would rebuild it from
					// its children.
					m_LCard.Remove(l_gp);		// On supprime le groupe existant (sinon il reapparait avec la fonction updateselected
					List<Card> l_Lc = new List<Card>();
					l_gp.GetAllChildRecus(ref l_Lc);
					for (int j = 0; j < l_Lc.Count; j++)
					{
						if (l_Lc[j] != _Card)
						{
							m_LCard.Add(l_Lc[j]);
						}
					}

					return true;


				}
			}

			return false;
		}
		public void RemoveListFromList(List<Card> _lcard)
		{
			for (int i = 0; i < _lcard.Count; i++)
			{
				RemoveFromList(_lcard[i]);
			}
		}
		public void RemoveFromList(Card _card)
		{

			if (m_LCard.Contains(_card))
			{
				// Si le niveau de cette carte est déjà d'un cran au dessus du groupe parent (cas d'un multt ou d'un bracket) on selectionne l'implicit parent.
				if (_card.CountLevel() - m_GroupeParent.CountLevel() >= 2)
				{
					m_LCard.Remove(_card.parent);
				}
				else
				{
					m_LCard.Remove(_card);
				}


			}
			else
			{
				if (_card.CountLevel() - m_GroupeParent.CountLevel() >= 2)
				{
					if (_card.IsAGroup())
					{
						m_LCard.Remove(_card);
					}
					else
					{
						List<Card> l_ChildCard = new List<Card>();
						((CardGroup)_card.parent).GetAllChildRecus(ref l_ChildCard);
						for (int i = 0; i < l_ChildCard.Count; i++)
						{
							m_LCard.Remove(l_ChildCard[i]);
						}

						// Suppression du parent
						m_LCard.Remove(_card.parent);

					}
				}
				else
				{
					// Dans ce cas on divise en petit bout de groupe et on passe en carte par carte
					for (int i = 0; i < m_LCard.Count; i++)
					{
						if (m_LCard[i].IsAGroup() == true && ((CardGroup)m_LCard[i]).ContainCardRecurs(_card))
						{
							CardGroup l_gp = (CardGroup)m_LCard[i];
							List<Card> l_Lc = new List<Card>();
							l_gp.GetAllChildRecus(ref l_Lc);
							for (int j = 0; j < l_Lc.Count; j++)
							{
								if (l_Lc[j] != _card)
								{
									m_LCard.Add(l_Lc[j]);
								}
							}
						}
					}
				}
			}
		}
	}
}
