/*
 * Implements a drag rule that distributes a factor of a product over a sum held in the same
 * product. Dragging a card whose parent is a CardGroupMult shows a slot on each eligible sibling
 * CardGroupAdd. Dropping picks the nearest slot and rewrites every term of that sum as a product
 * holding a phantom placeholder card. CanExecute builds the slots and snap targets, and the drag
 * callbacks create and hide the slot animations. DoDistribute, DivideFactor and OnEndRule then run
 * in that order through chained ActionDelegates, sharing m_CurrentCardSlot, m_LOnes, m_LFactors
 * and m_FactorStartPos. The static CardGroupMult.m_PatchAnimFactoDev stays true from DoDistribute
 * until OnEndRule.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Rules
{
	public class RlRuleDistribute3 : RlRuleSnapTargetBase
	{
		public enum State
		{
			Waiting,
			AddToSlot
		}

		/// <summary>
		/// A drop zone: its rect in the m_WG2 coordinate space, the sum it targets, and whether the
		/// dragged factor and that sum sit on the same side of the fraction bar.
		/// </summary>
		private class CardSlot
		{
			public Rect m_SlotRect;

			public CardGroupAdd m_ParentAdd;

			public bool m_SlotIsAbove = true;

			public CardSlot(Rect _rect, CardGroupAdd _mcga, bool _SlotIsAbove)
			{
				this.m_SlotRect = _rect;
				this.m_ParentAdd = _mcga;
				this.m_SlotIsAbove = _SlotIsAbove;
			}
		}

		/// <summary>
		/// Read only by GetLEventRect.
		/// </summary>
		private RlRuleDistribute3.State m_State;

		private List<RlRuleDistribute3.CardSlot> m_LCardSlot = new List<RlRuleDistribute3.CardSlot>();

		/// <summary>
		/// Slot texture actions currently shown; an empty list means the slots still have to be
		/// created, which is how the drag callbacks create them only once.
		/// </summary>
		private List<ActionShowTexture> m_LActionShowSlot = new List<ActionShowTexture>();

		private ActionDrawCard m_ApDrawFactor;

		private CardGroupMult m_ParentMult;

		private Texture2D m_TexSlot;

		private Texture2D m_TexSlotMult;

		private Texture2D m_TexSlotDiv;

		private RlRuleDistribute3.CardSlot m_CurrentCardSlot;

		private float m_FactorAnimDuration = 0.75f;

		private Vector2 m_FactorStartPos;

		/// <summary>
		/// Holds one clone of the factor per term of the target sum, in term order; m_LFactors[i]
		/// replaces m_LOnes[i] in DivideFactor.
		/// </summary>
		private List<Card> m_LFactors = new List<Card>();

		/// <summary>
		/// Holds the phantom placeholder cards, one per term of the target sum in term order,
		/// filled in DoDistribute.
		/// </summary>
		private List<Card> m_LOnes = new List<Card>();

		private Card m_FactorCard;

		private bool m_IsAbove = true;

		private ActionAnimAppears1.Direction m_AppearMoveDir = ActionAnimAppears1.Direction.Down;

		private ActionAnimKill1.Direction m_DisappearMoveDir;

		public RlRuleDistribute3()
		{
			this.m_TexSlotMult = (Resources.Load("Anims/brackets/FactorizeAreaMult") as Texture2D);
			this.m_TexSlotDiv = (Resources.Load("Anims/brackets/FactorizeAreaDiv") as Texture2D);
		}

		/// <summary>
		/// Returns the parent sum, or the grandparent sum when the parent is a product; otherwise
		/// null, so it looks through at most one product level.
		/// </summary>
		private CardGroupAdd FindParentAdd(Card _Card)
		{
			CardGroupAdd result = null;
			if (_Card.parent == null)
			{
				return null;
			}
			Card parent = _Card.parent;
			if (parent is CardGroupAdd)
			{
				result = (CardGroupAdd)parent;
			}
			else if (parent is CardGroupMult && parent.parent != null && parent.parent is CardGroupAdd)
			{
				result = (CardGroupAdd)parent.parent;
			}
			return result;
		}

		/// <summary>
		/// True unless the parent is a CardGroupMult in which CardIsPositiv rejects the card; a
		/// null parent also yields true.
		/// </summary>
		private bool CardIsAbove(Card _Card)
		{
			CardGroup cardGroup = (CardGroup)_Card.parent;
			return !(cardGroup is CardGroupMult) || cardGroup.CardIsPositiv(_Card);
		}

		/// <summary>
		/// Records the dragged card, then fails unless its parent is a product holding at least one
		/// reachable sum; otherwise builds one slot and one snap target per eligible sum.
		/// </summary>
		public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
		{
			this.m_IsNonAutoFinished = false;
			this.m_CardStart = _Card;
			this.m_FactorCard = _Card;
			if (_Card == null)
			{
				return false;
			}
			if (!(_Card.parent is CardGroupMult))
			{
				return false;
			}
			List<CardGroupAdd> list = this.FindTargetGroupAdd(_Card.parent as CardGroupMult, _Card);
			if (list.Count == 0)
			{
				return false;
			}
			base.StartSnapTarget();
			this.m_IsAbove = this.CardIsAbove(this.m_CardStart);
			this.m_LOnes.Clear();
			this.m_LFactors.Clear();
			this.m_LCardSlot.Clear();
			foreach (var current in list)
			{
				bool flag = this.CardIsAbove(current);
				bool flag2 = this.m_IsAbove == flag;
				// A factor in the denominator may target any sum, but a factor in the numerator
				// only targets sums that are also in the numerator.
				if (!this.m_IsAbove || flag)
				{
					// The anchor is the top centre of the sum's bounds with the division texture;
					// when the sides differ it moves to the bottom edge and uses the
					// multiplication texture.
					Vector2 vector = new Vector2(current.m_WG2.x + current.m_WG2.width / 2f, current.m_WG2.y);
					this.m_TexSlot = this.m_TexSlotDiv;
					if (!flag2)
					{
						vector.y += current.m_WG2.height;
						this.m_TexSlot = this.m_TexSlotMult;
					}
					// The slot is half the texture size scaled by the sum's zoom: a 200x100
					// texture at zoom 1 gives a 100x50 rect centred on the anchor.
					float num = (float)this.m_TexSlot.width * current.m_ZG2.x * 0.5f;
					float num2 = (float)this.m_TexSlot.height * current.m_ZG2.y * 0.5f;
					Rect rect = new Rect(vector.x - num / 2f, vector.y - num2 / 2f, num, num2);
					this.m_LCardSlot.Add(new RlRuleDistribute3.CardSlot(rect, current, flag2));
					// The snap target uses the slot rect enlarged by ZoomRect with factor 2, so a
					// drop near the slot still registers.
					rect = GeometryUtility.ZoomRect(rect, 2f);
					RlSnapTarget rlSnapTarget = new RlSnapTarget(rect, this, _Card, RlSnapTarget.Orientation.Complete);
					base.RegisterSnapTarget(rlSnapTarget);
				}
			}
			return this.m_LSnapTarget.Count > 0;
		}

		/// <summary>
		/// Depth-first search that returns the first sum found inside nested products, skipping the
		/// dragged card, or null when there is none.
		/// </summary>
		private CardGroupAdd FindTargetGroupAddRec(CardGroupMult _mcgm, Card _Card)
		{
			foreach (var current in _mcgm.m_LEqtGroupElt)
			{
				Card value = current.m_Value;
				if (value != _Card)
				{
					if (value is CardGroupAdd)
					{
						return value as CardGroupAdd;
					}
					if (value is CardGroupMult)
					{
						CardGroupAdd cardGroupAdd = this.FindTargetGroupAddRec(value as CardGroupMult, _Card);
						if (cardGroupAdd != null)
						{
							return cardGroupAdd;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Every direct sibling sum is collected, but a nested product contributes at most the
		/// first sum FindTargetGroupAddRec finds in it.
		/// </summary>
		private List<CardGroupAdd> FindTargetGroupAdd(CardGroupMult _mcgm, Card _Card)
		{
			List<CardGroupAdd> list = new List<CardGroupAdd>();
			foreach (var current in _mcgm.m_LEqtGroupElt)
			{
				Card value = current.m_Value;
				if (value != _Card)
				{
					if (value is CardGroupAdd)
					{
						list.Add(value as CardGroupAdd);
					}
					if (value is CardGroupMult)
					{
						CardGroupAdd cardGroupAdd = this.FindTargetGroupAddRec(value as CardGroupMult, _Card);
						if (cardGroupAdd != null)
						{
							list.Add(cardGroupAdd);
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Slots are created lazily on the first snapping drag move.
		/// </summary>
		public override void ExecuteSnappingDragMove(MouseController.Evt _Evt)
		{
			base.ExecuteSnappingDragMove(_Evt);
			if (this.m_LActionShowSlot.Count == 0)
			{
				this.CreateSlotAppearsAnim();
			}
		}

		public override bool ExecuteSnappingDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			if (this.m_LActionShowSlot.Count == 0)
			{
				this.CreateSlotAppearsAnim();
			}
			// SelectNearestSlot must run before DoDistribute, which reads m_CurrentCardSlot.
			this.SelectNearestSlot(_Evt.m_Pos);
			this.DoDistribute();
			this.HideSlot(false);
			return true;
		}

		/// <summary>
		/// Rewrites the chosen sum so that each term gains a placeholder for the factor, hides the
		/// original factor, and schedules the animations that end in DivideFactor.
		/// </summary>
		private void DoDistribute()
		{
			CardGroupMult.m_PatchAnimFactoDev = true;
			LevelController.AddAMove();
			CardGroup cardGroup = (CardGroup)this.m_CardStart.parent;
			CardGroupAdd parentAdd = this.m_CurrentCardSlot.m_ParentAdd;
			// Copies the product's local position into the sum so the rewritten sum takes the
			// product's place.
			parentAdd.m_WL2.x = cardGroup.m_WL2.x;
			parentAdd.m_WL2.y = cardGroup.m_WL2.y;
			bool slotIsAbove = this.m_CurrentCardSlot.m_SlotIsAbove;
			if (slotIsAbove)
			{
				this.m_DisappearMoveDir = ActionAnimKill1.Direction.Right;
				this.m_AppearMoveDir = ActionAnimAppears1.Direction.Left;
			}
			else
			{
				this.m_DisappearMoveDir = ActionAnimKill1.Direction.Up;
				this.m_AppearMoveDir = ActionAnimAppears1.Direction.Down;
			}
			// When the factor is the only element CountNegativ counts, removing it leaves no
			// denominator, so the bar is hidden until OnEndRule restores it.
			if (!this.m_IsAbove)
			{
				this.m_ParentMult = this.m_CardStart.GetParent(typeof(CardGroupMult)) as CardGroupMult;
				if (this.m_ParentMult != null && this.m_ParentMult.CountNegativ() == 1)
				{
					this.m_ParentMult.m_ShowDivisionBar = false;
				}
			}
			ActionSerie actionSerie = new ActionSerie();
			ActionParallel actionParallel = new ActionParallel();
			Vector2 zoomStart = parentAdd.m_ZG2;
			// Top-left of a card centred on the slot: with CardSize 100, zoom 0.5 and slot centre
			// (300,200), the start is (275,175).
			this.m_FactorStartPos = new Vector2(this.m_CurrentCardSlot.m_SlotRect.center.x - AppStatusManager.CardSize / 2f * zoomStart.x, this.m_CurrentCardSlot.m_SlotRect.center.y - AppStatusManager.CardSize / 2f * zoomStart.y);
			// For a slot on the other side, the animation starts from the factor's own position
			// instead.
			if (!this.m_CurrentCardSlot.m_SlotIsAbove)
			{
				this.m_FactorStartPos = new Vector2(this.m_FactorCard.m_WG2.x, this.m_FactorCard.m_WG2.y);
			}
			// The original factor is hidden and a clone is drawn in its place; DivideFactor ends
			// this drawing.
			Card c = this.m_CardStart.Clone();
			this.m_FactorCard.ShowCard(false);
			this.m_ApDrawFactor = new ActionDrawCard(c, this.m_FactorStartPos, zoomStart, 3000f);
			base.StartAction(this.m_ApDrawFactor);
			actionParallel.AddAction(new ActionPlaySound("Sons/SndEff_Factorization_Anim_Distribution", 1f, 0f));
			// Each term becomes a new product with a placeholder. A product term with denominator
			// entries is split, numerator entries going to the outer product and denominator
			// entries to an inner product added with false. Once such a term is seen,
			// m_AppearMoveDir stays Right for all later terms.
			foreach (var current in parentAdd.m_LEqtGroupElt)
			{
				ActionSerie actionSerie2 = new ActionSerie();
				bool flag = false;
				CardGroupMult cardGroupMult = null;
				List<Card> list = new List<Card>();
				List<Card> list2 = new List<Card>();
				cardGroupMult = (current.m_Value as CardGroupMult);
				if (cardGroupMult != null)
				{
					for (int i = 0; i < cardGroupMult.m_LEqtGroupElt.Count; i++)
					{
						if (!cardGroupMult.IsPositiv(i))
						{
							flag = true;
							this.m_AppearMoveDir = ActionAnimAppears1.Direction.Right;
							list2.Add(cardGroupMult.m_LEqtGroupElt[i].m_Value);
						}
						else
						{
							list.Add(cardGroupMult.m_LEqtGroupElt[i].m_Value);
						}
					}
				}
				CardGroupMult cardGroupMult2 = new CardGroupMult();
				// Placeholder whose index in m_LOnes matches the term's index in the sum.
				Card card = new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);
				this.m_LOnes.Add(card);
				card.m_IsPhantom = true;
				// In a split term the placeholder joins the numerator part when slotIsAbove, else
				// the inner denominator part.
				if (flag)
				{
					if (slotIsAbove)
					{
						cardGroupMult2.Add(card, true, false);
					}
					foreach (Card current2 in list)
					{
						cardGroupMult2.Add(current2, true, false);
					}
					CardGroupMult cardGroupMult3 = new CardGroupMult();
					foreach (Card current3 in list2)
					{
						cardGroupMult3.Add(current3, true, false);
					}
					if (!slotIsAbove)
					{
						cardGroupMult3.Add(card, true, false);
					}
					cardGroupMult2.Add(cardGroupMult3, false, false);
				}
				else
				{
					// A term without denominator entries gets the placeholder on the side given by
					// slotIsAbove, followed by a clone of the term.
					cardGroupMult2.Add(card, slotIsAbove, false);
					cardGroupMult2.Add(current.m_Value.Clone());
				}
				current.m_Value = cardGroupMult2;
				if (slotIsAbove || flag)
				{
					card.m_PercentMvtBehindX = 1f;
				}
				else
				{
					card.m_PercentMvtBehindY = 1f;
				}
				// The placeholder starts fully transparent and fades in by the appear animation
				// after a 0.25 s wait.
				card.m_Color = new Color(1f, 1f, 1f, 0f);
				card.SetAlpha(0f);
				card.m_ShowShadow = false;
				actionSerie2.AddAction(new ActionWait(0.25f));
				ActionAnimAppears1 actionAnimAppears = new ActionAnimAppears1(card, this.m_AppearMoveDir, this.m_FactorAnimDuration, false, true);
				actionAnimAppears.m_ZoomStart = zoomStart;
				actionSerie2.AddAction(actionAnimAppears);
				actionParallel.AddAction(actionSerie2);
			}
			ActionAnimKill1 actionAnimKill = new ActionAnimKill1(this.m_FactorCard, this.m_DisappearMoveDir, this.m_FactorAnimDuration);
			actionAnimKill.m_BlockMovement = false;
			actionParallel.AddAction(actionAnimKill);
			ActionSerie actionSerie3 = new ActionSerie();
			actionSerie3.AddAction(new ActionWait(0.25f));
			actionParallel.AddAction(actionSerie3);
			actionSerie.AddAction(actionParallel);
			// DivideFactor runs only after the whole parallel block has finished.
			ActionDelegate actionDelegate = new ActionDelegate();
			actionDelegate.DoActionEvent += new ActionDelegate.BoolDelegate(this.DivideFactor);
			actionSerie.AddAction(actionDelegate);
			actionSerie.AddAction(new ActionBlockInput(this.m_Name));
			base.StartAction(actionSerie);
			// The product is simplified by SimplifyOnlyMult before the general simplifications,
			// and the sum is simplified right after.
			CardFunc.SimplifyOnlyMult(cardGroup);
			CardFunc.DoAllSimplification(cardGroup);
			CardFunc.DoAllSimplification(parentAdd);
			base.StartAction(new ActionWait(0.02f));
		}

		/// <summary>
		/// Keeps the slot whose centre has the smallest squared distance to the pointer; on ties
		/// the first wins, and an empty list leaves m_CurrentCardSlot unchanged.
		/// </summary>
		private void SelectNearestSlot(Vector2 _Pos)
		{
			float num = float.PositiveInfinity;
			foreach (var current in this.m_LCardSlot)
			{
				float num2 = Vector2.SqrMagnitude(current.m_SlotRect.center - _Pos);
				if (num2 < num)
				{
					num = num2;
					this.m_CurrentCardSlot = current;
				}
			}
		}

		/// <summary>
		/// Each slot gets a door-open sound and a texture moved through two position targets, from
		/// the slot centre with a zero second vector to a point offset by half the slot size with
		/// the sum's m_ZG2.
		/// </summary>
		private void CreateSlotAppearsAnim()
		{
			foreach (var current in this.m_LCardSlot)
			{
				Rect slotRect = current.m_SlotRect;
				CardGroupAdd parentAdd = current.m_ParentAdd;
				Vector2 pos = new Vector2(slotRect.center.x, slotRect.center.y);
				ActionParallel actionParallel = new ActionParallel();
				actionParallel.AddAction(new ActionPlaySound("Sons/SndEff_Factorization_door_open", 1f, 0f));
				ActionShowTexture actionShowTexture = new ActionShowTexture(new Vector2(slotRect.center.x, slotRect.center.y), Vector2.zero, this.m_TexSlot, float.PositiveInfinity);
				List<PosTarget> list = new List<PosTarget>();
				PosTarget item = new PosTarget(pos, Vector2.zero, 0f, 1f, 0f, false);
				list.Add(item);
				item = new PosTarget(new Vector2(slotRect.x - slotRect.width / 2f, slotRect.y - slotRect.height / 2f), parentAdd.m_ZG2, 0.25f, 1f, 0f, false);
				list.Add(item);
				actionShowTexture.m_LPosTarget = list;
				this.m_LActionShowSlot.Add(actionShowTexture);
				actionParallel.AddAction(actionShowTexture);
				base.StartAction(actionParallel);
			}
		}

		/// <summary>
		/// Ends and removes every slot texture action and clears the list, so the next drag creates
		/// the slots again.
		/// </summary>
		private void HideSlot(bool _PlaySound = false)
		{
			for (int i = 0; i < this.m_LActionShowSlot.Count; i++)
			{
				ActionShowTexture actionShowTexture = this.m_LActionShowSlot[i];
				actionShowTexture.EndAction();
				base.RemoveAction(actionShowTexture);
				actionShowTexture = null;
			}
			this.m_LActionShowSlot.Clear();
			if (_PlaySound)
			{
				base.StartAction(new ActionPlaySound("Sons/SndEff_Factorization_door_shut", 1f, 0f));
			}
		}

		/// <summary>
		/// A drop outside every snap target resets the state, hides the slots with the door-shut
		/// sound and reports no execution.
		/// </summary>
		public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
		{
			this.m_State = RlRuleDistribute3.State.Waiting;
			this.HideSlot(true);
			return false;
		}

		public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref TargetInfo _TargetInfo)
		{
			if (this.m_LActionShowSlot.Count == 0)
			{
				this.CreateSlotAppearsAnim();
			}
			// Refuses a swipe-timed drag of a number card whose value is 1; every other drag
			// defers to the base check.
			return (!MouseController.HasSwipeTiming(_Evt) || !(this.m_CardStart is CardElementNumber) || (this.m_CardStart as CardElementNumber).m_Value != 1f) && base.ExecuteDragMoveFirstPass(_Evt, ref _TargetInfo);
		}

		public override void NonAutoAbortDrag()
		{
			base.NonAutoAbortDrag();
			this.HideSlot(false);
		}

		public override void Abort()
		{
			base.Abort();
			this.HideSlot(false);
		}

		/// <summary>
		/// Ends the clone drawing, flies one fresh clone of the factor per term from
		/// m_FactorStartPos to its placeholder, swaps all placeholders for the clones at once, then
		/// runs OnEndRule and refreshes the board.
		/// </summary>
		public bool DivideFactor()
		{
			CardGroupAdd parentAdd = this.m_CurrentCardSlot.m_ParentAdd;
			Vector2 zoomStart = parentAdd.m_ZG2;
			this.m_ApDrawFactor.EndAction();
			ActionSerie actionSerie = new ActionSerie();
			ActionParallel actionParallel = new ActionParallel();
			int num = 0;
			foreach (var current in parentAdd.m_LEqtGroupElt)
			{
				Card card = this.m_FactorCard.Clone();
				card.ShowCard(true);
				this.m_LFactors.Add(card);
				card.m_IsPhantom = true;
				// Index num relies on m_LOnes holding the placeholders in the same order as the
				// terms, as DoDistribute filled them.
				Vector2 posTarget = new Vector2(this.m_LOnes[num].m_WG2.x, this.m_LOnes[num].m_WG2.y);
				// On an other-side slot, a term with denominator entries takes its target height
				// from m_RDen.y.
				if (!this.m_CurrentCardSlot.m_SlotIsAbove)
				{
					CardGroupMult cardGroupMult = current.m_Value as CardGroupMult;
					if (cardGroupMult != null && cardGroupMult.CountNegativ() > 0)
					{
						posTarget.y = cardGroupMult.m_RDen.y;
					}
				}
				Vector2 posStart = this.m_FactorStartPos;
				ActionDrawCard actionDrawCard = new ActionDrawCard(card, posStart, posTarget, zoomStart, this.m_FactorAnimDuration / 2f);
				actionParallel.AddAction(actionDrawCard);
				num++;
			}
			actionSerie.AddAction(actionParallel);
			ActionParallel actionParallel2 = new ActionParallel();
			num = 0;
			foreach (var current2 in this.m_LOnes)
			{
				ActionCardReplace actionCardReplace = new ActionCardReplace(current2, this.m_LFactors[num]);
				actionParallel2.AddAction(actionCardReplace);
				num++;
			}
			actionSerie.AddAction(actionParallel2);
			ActionDelegate actionDelegate = new ActionDelegate();
			actionDelegate.DoActionEvent += new ActionDelegate.BoolDelegate(this.OnEndRule);
			actionSerie.AddAction(actionDelegate);
			actionSerie.AddAction(new ActionBlockInput(this.m_Name));
			actionSerie.AddAction(new ActionRefreshBoard());
			base.StartAction(actionSerie);
			return false;
		}

		/// <summary>
		/// Makes the placed factors real cards, restores any hidden division bar and clears the
		/// static animation flag set in DoDistribute.
		/// </summary>
		public bool OnEndRule()
		{
			foreach (var current in this.m_LFactors)
			{
				current.m_IsPhantom = false;
			}
			if (!this.m_IsAbove && this.m_ParentMult != null)
			{
				this.m_ParentMult.m_ShowDivisionBar = true;
			}
			CardGroupMult.m_PatchAnimFactoDev = false;
			return false;
		}

		/// <summary>
		/// Reports the current slot rect only while in the AddToSlot state.
		/// </summary>
		public override void GetLEventRect(ref List<Rect> _LR)
		{
			if (this.m_State == RlRuleDistribute3.State.AddToSlot)
			{
				_LR.Add(this.m_CurrentCardSlot.m_SlotRect);
			}
		}
	}
}
