using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Equations.Verification
{
	public class FuncVerification
	{
		/// <summary>
		/// Static switch, on by default, that gates the log output and the m_LEqt snapshots in
		/// every rewrite that reports a change.
		/// </summary>
		private static bool m_ShowSolverDebugInfo = true;

		/// <summary>
		/// Shared step history: each rewrite that changes the equation appends a Clone() of it
		/// here, and this class only ever appends to it.
		/// </summary>
		public static List<CardLine> m_LEqt = new List<CardLine>();

		public static CardElementString X_CARD = new CardElementString("x", CardPrototype.CardType.Transparent);

		/// <summary>
		/// Returns true if any key card sits inside an add group nested below its side's
		/// board-level add group, that is, inside a sum that still needs developing. For x in
		/// 2·(x+1) on the left side, the first parent of x is the add group (x+1), which is not the
		/// side itself, so the result is true.
		/// </summary>
		public static bool FreeXWithDev(CardLine _eqt)
		{
			List<Card> list = new List<Card>();
			_eqt.CountCard(list, CardPrototypeBank.m_CardKey);
			bool flag = false;
			for (int i = 0; i < list.Count; i++)
			{
				CardGroupAdd cardGroupAdd = (CardGroupAdd)list[i].GetBoardParent();
				Card card = list[i];
				// Walks up from the key card to its board-level group and stops at the first other
				// add group on the way; the outer loop still checks the remaining key cards, but
				// the flag can only become true.
				while (card != cardGroupAdd)
				{
					card = card.parent;
					if (card is CardGroupAdd && card != cardGroupAdd)
					{
						flag = true;
						break;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Collects every key card and replaces each with the outermost card of its chain of
		/// denominators, climbing while both the card and its parent report IsDeno().
		/// </summary>
		public static List<Card> GetAllXDen(CardLine _Eqt)
		{
			List<Card> list = new List<Card>();
			_Eqt.CountCard(list, CardPrototypeBank.m_CardKey);
			int i = 0;
			while (i < list.Count)
			{
				// The walk stops as soon as either the current card or its parent is not a
				// denominator, so a key card that is not a denominator stays in the list
				// unchanged.
				while (list[i].IsDeno() && list[i].parent.IsDeno())
				{
					list[i] = list[i].parent;
				}
				i++;
			}
			return list;
		}

		/// <summary>
		/// Calls Explose on every CardElementComplex returned by GetEqCard and reports true if at
		/// least one was found.
		/// </summary>
		public static bool ExploseAllCreateCard(ref CardLine _Eqt)
		{
			new List<Card>();
			bool result = false;
			foreach (Card item in _Eqt.GetEqCard())
			{
				if (item is CardElementComplex)
				{
					((CardElementComplex)item).Explose();
					result = true;
				}
			}
			if (result && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"Explose CardCpx process :");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return result;
		}

		/// <summary>
		/// Rebuilds parent links from the top down: every element of the group, and recursively of
		/// each nested group, gets its containing group as its parent, so upward walks through
		/// parent match the group lists again.
		/// </summary>
		public static void ReConnectRoot(ref CardGroup _gp)
		{
			for (int i = 0; i < _gp.m_LEqtGroupElt.Count; i++)
			{
				_gp.m_LEqtGroupElt[i].m_Value.parent = _gp;
				if (_gp.m_LEqtGroupElt[i].m_Value.IsAGroup())
				{
					CardGroup _gp2 = (CardGroup)_gp.m_LEqtGroupElt[i].m_Value;
					ReConnectRoot(ref _gp2);
				}
			}
		}

		/// <summary>
		/// Counts CardHole cards on both sides; both sides are expected to be add groups, and any
		/// hole at all gives true.
		/// </summary>
		public static bool IsAnyHoleCArd(CardLine _Eqt)
		{
			int _Count = 0;
			int _Count2 = 0;
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			cardGroupAdd.CountCard(ref _Count, typeof(CardHole));
			cardGroupAdd2.CountCard(ref _Count2, typeof(CardHole));
			return _Count + _Count2 > 0;
		}

		/// <summary>
		/// Removes the armored style from every nested add group whose bracket is armored and whose
		/// direct parent is another add group. SimplifyBracket only merges unarmored or bracketless
		/// groups into their parent, so this step makes those sums mergeable.
		/// </summary>
		public static void UpdateBracket(ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			List<CardGroupAdd> list = new List<CardGroupAdd>();
			cardGroupAdd.GetLGpAddRecursiv(ref list);
			for (int i = 0; i < list.Count; i++)
			{
				// Add groups under a product keep their armor, because a product in brackets
				// cannot be flattened into a sum.
				if (list[i].m_Bracket != null && list[i].m_Bracket.IsArmored() && list[i].parent is CardGroupAdd)
				{
					list[i].m_Bracket.SetArmoredStyle(false);
				}
			}
			list.Clear();
			cardGroupAdd2.GetLGpAddRecursiv(ref list);
			for (int j = 0; j < list.Count; j++)
			{
				if (list[j].m_Bracket != null && list[j].m_Bracket.IsArmored() && list[j].parent is CardGroupAdd)
				{
					list[j].m_Bracket.SetArmoredStyle(false);
				}
			}
		}

		/// <summary>
		/// Moves every term that does not hold the key card to the other side, each multiplied by
		/// -1, so the key term is left alone on its side. It only works when exactly one key card
		/// exists, it sits on its side's board group, and no product around it has the key card as
		/// a denominator. Example: x + 3 = 5 becomes x = 5 + 3·(-1).
		/// </summary>
		public static bool IsolateX(ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			int _Count = 0;
			cardGroupAdd.CountCard(ref _Count, CardPrototypeBank.m_CardKey);
			int _Count2 = 0;
			cardGroupAdd2.CountCard(ref _Count2, CardPrototypeBank.m_CardKey);
			// Zero or several key cards make isolation meaningless, so nothing changes.
			if (_Count + _Count2 != 1)
			{
				return false;
			}
			List<Card> list = new List<Card>();
			// With exactly one key card, the side with the larger count is the one that holds it.
			bool flag = _Count > _Count2;
			CardGroupAdd cardGroupAdd3 = (!flag) ? cardGroupAdd2 : cardGroupAdd;
			cardGroupAdd3.CountCard(list, CardPrototypeBank.m_CardKey);
			bool _State = true;
			Card parent = list[0].parent;
			// The key card must lie on the side chosen above, directly or nested in a term.
			if (list[0].GetBoardParent() != cardGroupAdd3)
			{
				return false;
			}
			// Checks every product among the ancestors of the key card: the first factor that
			// matches the key card up to sign decides, and a denominator match rejects the
			// rewrite, since x must not be divided by.
			for (; parent != null; parent = parent.parent)
			{
				if (!(parent is CardGroupMult))
				{
					continue;
				}
				CardGroupMult cardGroupMult = (CardGroupMult)parent;
				foreach (CardGroup.EqtGroupElt item in cardGroupMult.m_LEqtGroupElt)
				{
					if (item.m_Value.CompareAbsoluteValue(CardPrototypeBank.m_CardKey) != Card.ComparedAbsoluteValue.DifferentValue)
					{
						if (item.m_Positiv)
						{
							break;
						}
						_State = false;
						break;
					}
				}
			}
			if (!_State)
			{
				return false;
			}
			List<Card> list2 = new List<Card>();
			cardGroupAdd3.GetAllChildRecus(ref list2);
			// If the side holds only one card, that card is the key card itself and is already
			// isolated.
			if (list2.Count == 1)
			{
				return false;
			}
			// cardGroup is the side without the key card, which receives the moved terms, and
			// cardGroup2 is the side that holds it.
			CardGroup cardGroup = (!flag) ? cardGroupAdd : cardGroupAdd2;
			CardGroup cardGroup2 = (!flag) ? cardGroupAdd2 : cardGroupAdd;
			CardGroup cardGroup3 = list[0].parent as CardGroup;
			Card card = list[0];
			// Climbs until cardGroup3 is the key side; card then holds the direct child of that
			// side containing the key card, or the key card itself when it sits on the side
			// directly.
			while (cardGroup3 != cardGroup2)
			{
				card = cardGroup3;
				cardGroup3 = (cardGroup3.parent as CardGroup);
			}
			bool flag2 = true;
			// After each move the list has shifted, so the scan restarts from index 0, and it ends
			// when only the key term is left on the side.
			while (flag2)
			{
				flag2 = false;
				for (int i = 0; i < cardGroup3.m_LEqtGroupElt.Count; i++)
				{
					CardGroup.EqtGroupElt eqtGroupElt = cardGroup3.m_LEqtGroupElt[i];
					if (eqtGroupElt.m_Value != card)
					{
						// Crossing the equals sign flips the sign, which is done by wrapping the
						// term in a new product with -1.
						CardGroupMult cardGroupMult2 = new CardGroupMult();
						cardGroupMult2.Add(eqtGroupElt.m_Value);
						cardGroupMult2.Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
						cardGroup3.m_LEqtGroupElt.RemoveAt(i);
						cardGroup.Add(cardGroupMult2);
						flag2 = true;
						break;
					}
				}
			}
			if (m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"IsolateX process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return true;
		}

		/// <summary>
		/// Frees the single key card from the factors around it by applying the inverse operation
		/// to both sides. Example: for 3·x = 6, the factor 3 is a numerator, so ApplyDiv(3) is
		/// applied to the key side and to the other side.
		/// </summary>
		public static bool FreeX(ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			int _Count = 0;
			int _Count2 = 0;
			cardGroupAdd.CountCard(ref _Count, CardPrototypeBank.m_CardKey);
			cardGroupAdd2.CountCard(ref _Count2, CardPrototypeBank.m_CardKey);
			if (_Count + _Count2 != 1)
			{
				return false;
			}
			// With exactly one key card, cardGroup is the side that holds it and cardGroup2 is the
			// other side.
			CardGroup cardGroup = (_Count <= _Count2) ? cardGroupAdd2 : cardGroupAdd;
			CardGroup cardGroup2 = (_Count <= _Count2) ? cardGroupAdd : cardGroupAdd2;
			List<Card> list = new List<Card>();
			cardGroup.CountCard(list, CardPrototypeBank.m_CardKey);
			if (list.Count != 1)
			{
				return false;
			}
			// A key card inside a bracketed sum is handled by FreeXFromBracket, which works on the
			// product around that sum; if that fails, the product checks below still apply.
			if (list[0].parent is CardGroupAdd && FreeXFromBracket(list[0].parent as CardGroupAdd, cardGroup2))
			{
				return true;
			}
			// Only a parent of exactly type CardGroupMult qualifies; subclasses of it are rejected
			// by this type comparison.
			if (list[0].parent.GetType() != typeof(CardGroupMult))
			{
				return false;
			}
			Card card = list[0];
			CardGroupMult cardGroupMult = card.parent as CardGroupMult;
			// When the key card is a numerator, the other factors of its product are sorted into
			// numerators and denominators, skipping factors that match the key card up to sign.
			if (!card.IsDeno())
			{
				List<Card> list2 = new List<Card>();
				List<Card> list3 = new List<Card>();
				foreach (CardGroup.EqtGroupElt item in cardGroupMult.m_LEqtGroupElt)
				{
					if (item.m_Value.CompareAbsoluteValue(card) == Card.ComparedAbsoluteValue.DifferentValue)
					{
						if (item.m_Positiv)
						{
							list2.Add(item.m_Value);
						}
						else
						{
							list3.Add(item.m_Value);
						}
					}
				}
				if (list2.Count == 0 && list3.Count == 0)
				{
					return false;
				}
				foreach (Card item2 in list2)
				{
					// A group factor other than CardElementComplex is only wrapped by CreateCard
					// in this pass, and nothing is divided by it.
					if (item2.IsAGroup() && item2.GetType() != typeof(CardElementComplex))
					{
						CreateCard(item2);
						continue;
					}
					cardGroup.ApplyDiv(item2);
					cardGroup2.ApplyDiv(item2);
				}
				foreach (Card item3 in list3)
				{
					if (item3.IsAGroup() && item3.GetType() != typeof(CardElementComplex))
					{
						CreateCard(item3);
						continue;
					}
					// Denominator factors are cancelled by multiplying both sides, each side
					// getting its own clone.
					cardGroup.ApplyMult(item3.Clone());
					cardGroup2.ApplyMult(item3.Clone());
				}
			}
			else
			{
				// When the key card is itself a denominator, both sides are multiplied by it, e.g.
				// 6/x = 2 gets ApplyMult(x) on both sides.
				cardGroup.ApplyMult(card);
				cardGroup2.ApplyMult(card);
			}
			if (m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"Freex process :");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return true;
		}

		/// <summary>
		/// Returns true if the product has a denominator factor equal to XCard with the same sign;
		/// an opposite-sign match does not count.
		/// </summary>
		private static bool IsCardDenominator(Card XCard, CardGroupMult XParent)
		{
			bool result = false;
			foreach (CardGroup.EqtGroupElt item in XParent.m_LEqtGroupElt)
			{
				if (item.m_Value.CompareAbsoluteValue(XCard) == Card.ComparedAbsoluteValue.Equal && !item.m_Positiv)
				{
					result = true;
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Frees a key card that sits in the add group _Gp inside a product by cancelling the
		/// product's other factors. Each numerator factor is added to the product a second time as
		/// a denominator, and the other side gets ApplyDiv; each denominator is added again as a
		/// numerator, and the other side gets ApplyMult. Example: 2·(x+1) = 8 gives 2·(x+1)/2 with
		/// ApplyDiv(2) applied to 8, and the 2/2 is left for SimplifySideXDivX.
		/// </summary>
		private static bool FreeXFromBracket(CardGroupAdd _Gp, CardGroup _GpWithoutX)
		{
			// IsAssignableFrom is true here when the parent's type is CardGroupMult or a base type
			// of it.
			if (_Gp.parent.GetType().IsAssignableFrom(typeof(CardGroupMult)))
			{
				CardGroupMult cardGroupMult = _Gp.parent as CardGroupMult;
				List<Card> list = new List<Card>();
				List<Card> list2 = new List<Card>();
				for (int i = 0; i < cardGroupMult.m_LEqtGroupElt.Count; i++)
				{
					if (cardGroupMult.m_LEqtGroupElt[i].m_Value != _Gp)
					{
						if (cardGroupMult.m_LEqtGroupElt[i].m_Positiv)
						{
							list.Add(cardGroupMult.m_LEqtGroupElt[i].m_Value);
						}
						else
						{
							list2.Add(cardGroupMult.m_LEqtGroupElt[i].m_Value);
						}
					}
				}
				if (list.Count == 0 && list2.Count == 0)
				{
					return false;
				}
				foreach (Card item in list)
				{
					if (item.IsAGroup() && item.GetType() != typeof(CardElementComplex))
					{
						CreateCard(item);
						continue;
					}
					// The second argument of Add is the numerator flag, as in CreateCard, so false
					// puts the copy into the denominator.
					cardGroupMult.Add(item.Clone(), false, false);
					_GpWithoutX.ApplyDiv(item.Clone());
				}
				foreach (Card item2 in list2)
				{
					if (item2.IsAGroup() && item2.GetType() != typeof(CardElementComplex))
					{
						CreateCard(item2);
						continue;
					}
					// A denominator factor is added back as a numerator, which cancels it inside
					// the product.
					cardGroupMult.Add(item2.Clone(), true, false);
					_GpWithoutX.ApplyMult(item2.Clone());
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Queues the action on the current level's action manager.
		/// </summary>
		private static void StartAction(ActionBase _Action)
		{
			LevelController.instance.root.actionManager.Add(_Action);
		}

		/// <summary>
		/// Uses the card's depth from CountLevel and compares its ancestor GetParent(depth - 2)
		/// with the left side; cards with a depth of 2 or less are reported as not on the side.
		/// </summary>
		private static bool CardIsOnLeftBoard(Card _Card, CardLine _Eqt)
		{
			CardLine cardLine = _Eqt;
			if (cardLine == null || _Card == null)
			{
				return false;
			}
			int num = _Card.CountLevel();
			return (num > 2) ? (_Card.GetParent(num - 2) == cardLine.m_LeftSide) : false;
		}

		public static bool CardIsOnRightBoard(Card _Card, CardLine _Eqt)
		{
			CardLine cardLine = _Eqt;
			if (cardLine == null || _Card == null)
			{
				return false;
			}
			int num = _Card.CountLevel();
			return (num > 2) ? (_Card.GetParent(num - 2) == cardLine.m_RightSide) : false;
		}

		/// <summary>
		/// True when the card lies on a side that has exactly one element, so removing that zero
		/// would leave the side empty; TrySimplifyKill0 then keeps it.
		/// </summary>
		private static bool ShouldRespawnZero(Card _Card, CardLine _Eqt)
		{
			CardLine cardLine = _Eqt;
			if (CardIsOnLeftBoard(_Card, _Eqt) && ((CardGroup)cardLine.m_LeftSide).m_LEqtGroupElt.Count == 1)
			{
				return true;
			}
			if (CardIsOnRightBoard(_Card, _Eqt) && ((CardGroup)cardLine.m_RightSide).m_LEqtGroupElt.Count == 1)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Repeats SimplifyDevelop on the left side until a call changes nothing, then does the
		/// same on the right side. Each call performs at most one development, so the loops apply
		/// them one by one and reread the tree each time.
		/// </summary>
		public static bool TryDevelop(ref CardLine _Eqt)
		{
			CardGroup cardGroup = _Eqt.m_LeftSide as CardGroup;
			CardGroup cardGroup2 = _Eqt.m_RightSide as CardGroup;
			bool flag = false;
			bool flag2 = false;
			bool flag3 = false;
			do
			{
				flag = SimplifyDevelop(ref cardGroup);
				if (flag)
				{
					flag3 = true;
				}
			}
			while (flag);
			do
			{
				flag2 = SimplifyDevelop(ref cardGroup2);
				if (flag2)
				{
					flag3 = true;
				}
			}
			while (flag2);
			if ((m_ShowSolverDebugInfo ? true : false) & flag3)
			{
				Debug.Log((object)"Develop process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag3;
		}

		/// <summary>
		/// Removes zeros found anywhere on either side. A zero inside a product turns the whole
		/// product into a zero card in the product's parent; a zero that is a term is dropped
		/// unless it is a side's only element. Example: 3 + 0·x = 5 becomes 3 + 0 = 5, and the new
		/// zero is dropped on a later call.
		/// </summary>
		public static bool TrySimplifyKill0(ref CardLine _Eqt)
		{
			bool result = false;
			List<Card> list = new List<Card>();
			LookFor0(_Eqt.m_LeftSide as CardGroup, ref list);
			LookFor0(_Eqt.m_RightSide as CardGroup, ref list);
			foreach (Card item in list)
			{
				// A product with a zero factor is zero as a whole, so the product itself is
				// replaced rather than the factor.
				if (item.parent is CardGroupMult)
				{
					item.parent.parent.RemoveChild(item.parent);
					((CardGroup)item.parent.parent).Add(CardPrototypeBank.m_CardZero);
					result = true;
				}
				else if (!ShouldRespawnZero(item, _Eqt))
				{
					// Here the zero is a term of a sum and can simply be removed.
					item.parent.RemoveChild(item);
					result = true;
				}
			}
			if (result && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"Kill0 process :");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return result;
		}

		/// <summary>
		/// Runs SimplifySideNAddN once on each side; that method already recurses through the whole
		/// tree, so a single pass per side is enough.
		/// </summary>
		public static bool TrySimplifyNAddN(ref CardLine _Eqt)
		{
			CardGroup cardGroup = _Eqt.m_LeftSide as CardGroup;
			CardGroup cardGroup2 = _Eqt.m_RightSide as CardGroup;
			bool flag = false;
			bool flag2 = false;
			if (SimplifySideNAddN(ref cardGroup))
			{
				flag = true;
			}
			if (SimplifySideNAddN(ref cardGroup2))
			{
				flag2 = true;
			}
			if (m_ShowSolverDebugInfo && (flag | flag2))
			{
				Debug.Log((object)"NAddN process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag | flag2;
		}

		/// <summary>
		/// Repeats SimplifySideXminX on the left side until it finds nothing, then on the right
		/// side, since each call handles one pair of terms.
		/// </summary>
		public static bool TrySimplifyXminX(ref CardLine _Eqt)
		{
			bool result = false;
			bool flag = false;
			do
			{
				flag = ApplyOnGroup(_Eqt, _OnLeft: true);
				if (flag)
				{
					result = true;
				}
			}
			while (flag);
			do
			{
				flag = ApplyOnGroup(_Eqt, _OnLeft: false);
				if (flag)
				{
					result = true;
				}
			}
			while (flag);
			if (result && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"XminX process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return result;
		}

		/// <summary>
		/// Merges the number factors of every all-numeric product on both sides, one pass per side.
		/// </summary>
		public static bool TrySimplifyNmultN(ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			bool flag = SimplifySideNMultN(ref cardGroupAdd);
			bool flag2 = SimplifySideNMultN(ref cardGroupAdd2);
			if (m_ShowSolverDebugInfo && (flag | flag2))
			{
				Debug.Log((object)"NMultN process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag | flag2;
		}

		/// <summary>
		/// Repeats SimplifySideNXAddNX on each side until no more like terms merge; each call
		/// merges only one pair.
		/// </summary>
		public static bool TrySimplifyNXAddNX(ref CardLine _Eqt)
		{
			bool flag = false;
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			bool flag2 = false;
			bool flag3 = false;
			do
			{
				flag2 = SimplifySideNXAddNX(ref cardGroupAdd);
				if (flag2)
				{
					flag = true;
				}
			}
			while (flag2);
			do
			{
				flag3 = SimplifySideNXAddNX(ref cardGroupAdd2);
				if (flag3)
				{
					flag = true;
				}
			}
			while (flag3);
			if (flag && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"NXAddNX process :");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag;
		}

		/// <summary>
		/// Repeats SimplifySideXDivX on each side until no factor cancels any more; each call
		/// cancels one numerator and denominator pair.
		/// </summary>
		public static bool TrySimplifyXDivX(ref CardLine _Eqt)
		{
			bool flag = false;
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			bool flag2 = false;
			bool flag3 = false;
			do
			{
				flag2 = SimplifySideXDivX(ref cardGroupAdd);
				if (flag2)
				{
					flag = true;
				}
			}
			while (flag2);
			do
			{
				flag3 = SimplifySideXDivX(ref cardGroupAdd2);
				if (flag3)
				{
					flag = true;
				}
			}
			while (flag3);
			if (flag && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"XDivX process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag;
		}

		/// <summary>
		/// Repeats SimplifySideKill1 on each side until no factor of 1 or -1 can be dropped; each
		/// call drops one.
		/// </summary>
		public static bool TrySimplifyKill1(ref CardLine _Eqt)
		{
			bool flag = false;
			CardGroup cardGroup = _Eqt.m_LeftSide as CardGroup;
			CardGroup cardGroup2 = _Eqt.m_RightSide as CardGroup;
			bool flag2 = false;
			bool flag3 = false;
			do
			{
				flag2 = SimplifySideKill1(ref cardGroup);
				if (flag2)
				{
					flag = true;
				}
			}
			while (flag2);
			do
			{
				flag3 = SimplifySideKill1(ref cardGroup2);
				if (flag3)
				{
					flag = true;
				}
			}
			while (flag3);
			if (flag && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"Kill1 process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag;
		}

		/// <summary>
		/// Wraps a card in a new CardElementComplex and puts it in the card's place in its parent
		/// group, keeping the numerator or denominator flag the card had. The card must have a
		/// CardGroup parent.
		/// </summary>
		public static void CreateCard(Card _Card)
		{
			Card card = _Card;
			CardGroup cardGroup = card.parent as CardGroup;
			CardElementComplex cardElementComplex = new CardElementComplex(card, card.m_CardType, true);
			bool _Positiv = true;
			// The loop does not stop at the first match, so if the same card were listed twice,
			// the flag of the last entry would win.
			for (int i = 0; i < cardGroup.m_LEqtGroupElt.Count; i++)
			{
				if (cardGroup.m_LEqtGroupElt[i].m_Value == card)
				{
					_Positiv = cardGroup.m_LEqtGroupElt[i].m_Positiv;
				}
			}
			cardGroup.RemoveChild(card);
			cardGroup.Add(cardElementComplex, _Positiv, false);
		}

		/// <summary>
		/// Runs SimplifyBracket once on each side; each call flattens at most one nested sum.
		/// </summary>
		public static bool TrySimplifyBracket(ref CardLine _Eqt)
		{
			CardGroupAdd card = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd card2 = _Eqt.m_RightSide as CardGroupAdd;
			bool flag = false;
			bool flag2 = false;
			flag = SimplifyBracket(card);
			flag2 = SimplifyBracket(card2);
			if (m_ShowSolverDebugInfo && (flag | flag2))
			{
				Debug.Log((object)"Bracket process");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return flag | flag2;
		}

		/// <summary>
		/// Moves one term of a side to the other side with its sign flipped. Sums and plain cards
		/// are wrapped in a new product with -1, while a product just gains a -1 factor. Example:
		/// moving 3 from x + 3 = 5 gives x = 5 + 3·(-1).
		/// </summary>
		private static void ChangeSide(Card _card, ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd3 = (CardGroupAdd)_card.GetBoardParent();
			if (_card.IsAGroup())
			{
				// A sum is wrapped rather than given a factor, because adding a term to it would
				// not negate it.
				if (_card is CardGroupAdd)
				{
					cardGroupAdd3.RemoveChild(_card);
					CardGroupMult cardGroupMult = new CardGroupMult();
					cardGroupMult.Add(_card);
					cardGroupMult.Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
					_card = cardGroupMult;
					cardGroupAdd3.Add(_card);
				}
				else if (_card is CardGroupMult)
				{
					((CardGroupMult)_card).Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
				}
			}
			else
			{
				cardGroupAdd3.RemoveChild(_card);
				CardGroupMult cardGroupMult2 = new CardGroupMult();
				cardGroupMult2.Add(_card);
				cardGroupMult2.Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
				_card = cardGroupMult2;
				cardGroupAdd3.Add(_card);
			}
			// The wrapped term is taken from the side found through GetBoardParent and added to
			// the opposite side.
			if (cardGroupAdd3 == cardGroupAdd)
			{
				cardGroupAdd.RemoveChild(_card);
				cardGroupAdd2.Add(_card);
			}
			else
			{
				cardGroupAdd2.RemoveChild(_card);
				cardGroupAdd.Add(_card);
			}
		}

		/// <summary>
		/// Gathers all terms holding the key card on the left side and all other terms on the right
		/// side, moving each misplaced term with ChangeSide. Example: 3 = x + 1 becomes x·(-1) = 1
		/// + 3·(-1). A side left with no cards gets a 0 card, so the equation keeps two sides.
		/// </summary>
		public static bool PutAllXOnSameSide(ref CardLine _Eqt)
		{
			bool result = false;
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			CardGroupAdd cardGroupAdd2 = _Eqt.m_RightSide as CardGroupAdd;
			List<Card> list = new List<Card>();
			List<Card> list2 = new List<Card>();
			for (int i = 0; i < cardGroupAdd2.m_LEqtGroupElt.Count; i++)
			{
				// On the right side, a group goes to the left list only if it contains a key card;
				// a group without one is put in neither list and stays where it is.
				if (cardGroupAdd2.m_LEqtGroupElt[i].m_Value is CardGroup)
				{
					int _Count = 0;
					((CardGroup)cardGroupAdd2.m_LEqtGroupElt[i].m_Value).CountCard(ref _Count, CardPrototypeBank.m_CardKey);
					if (_Count != 0)
					{
						list.Add(cardGroupAdd2.m_LEqtGroupElt[i].m_Value);
					}
				}
				else if (cardGroupAdd2.m_LEqtGroupElt[i].m_Value is CardElementString && !(cardGroupAdd2.m_LEqtGroupElt[i].m_Value is CardElementNumber) && cardGroupAdd2.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(CardPrototypeBank.m_CardKey) != Card.ComparedAbsoluteValue.DifferentValue)
				{
					// A plain key card on the right side matches up to sign. CardElementNumber is
					// a subclass of CardElementString, so numbers are excluded explicitly.
					list.Add(cardGroupAdd2.m_LEqtGroupElt[i].m_Value);
				}
				else
				{
					// Other plain cards on the right side are listed to stay there; ChangeSide
					// skips them below because they are already on the right.
					list2.Add(cardGroupAdd2.m_LEqtGroupElt[i].m_Value);
				}
			}
			for (int j = 0; j < cardGroupAdd.m_LEqtGroupElt.Count; j++)
			{
				if (cardGroupAdd.m_LEqtGroupElt[j].m_Value is CardGroup)
				{
					int _Count2 = 0;
					((CardGroup)cardGroupAdd.m_LEqtGroupElt[j].m_Value).CountCard(ref _Count2, CardPrototypeBank.m_CardKey);
					// On the left side, only terms free of the key card are listed, and they are
					// destined for the right side.
					if (_Count2 == 0)
					{
						list2.Add(cardGroupAdd.m_LEqtGroupElt[j].m_Value);
					}
				}
				else if (cardGroupAdd.m_LEqtGroupElt[j].m_Value != null && cardGroupAdd.m_LEqtGroupElt[j].m_Value.CompareAbsoluteValue(CardPrototypeBank.m_CardKey) == Card.ComparedAbsoluteValue.DifferentValue)
				{
					list2.Add(cardGroupAdd.m_LEqtGroupElt[j].m_Value);
				}
			}
			// Terms with the key card are moved only if their board group is not already the left
			// side.
			for (int k = 0; k < list.Count; k++)
			{
				if (list[k].GetBoardParent() != cardGroupAdd)
				{
					ChangeSide(list[k], ref _Eqt);
					result = true;
				}
			}
			for (int l = 0; l < list2.Count; l++)
			{
				if (list2[l].GetBoardParent() != cardGroupAdd2)
				{
					ChangeSide(list2[l], ref _Eqt);
					result = true;
				}
			}
			List<Card> list3 = new List<Card>();
			cardGroupAdd.GetAllChildRecus(ref list3);
			// A side that lost all its terms gets a 0 card.
			if (list3.Count == 0)
			{
				cardGroupAdd.Add(new CardElementNumber(0f, RlRuleMgr.PreferedCardType));
			}
			list3.Clear();
			cardGroupAdd2.GetAllChildRecus(ref list3);
			if (list3.Count == 0)
			{
				cardGroupAdd2.Add(new CardElementNumber(0f, RlRuleMgr.PreferedCardType));
			}
			if (result && m_ShowSolverDebugInfo)
			{
				Debug.Log((object)"AllXOnSameSide process : ");
				Debug.Log((object)_Eqt.Print());
				m_LEqt.Add((CardLine)_Eqt.Clone());
			}
			return result;
		}

		/// <summary>
		/// Factors the key card out of the direct terms of a sum, which requires at least two terms
		/// that are plain x cards or products containing the key card. Example: 2·x + x + 5 becomes
		/// 5 + x·(2·1 + 1), where x in each product becomes 1 and a plain x becomes 1, or -1 if it
		/// is turned.
		/// </summary>
		private static bool IsFactorisable(CardGroupAdd _GpAdd)
		{
			List<Card> list = new List<Card>();
			for (int i = 0; i < _GpAdd.m_LEqtGroupElt.Count; i++)
			{
				if (_GpAdd.m_LEqtGroupElt[i].m_Value is CardGroupMult && IsXN(_GpAdd.m_LEqtGroupElt[i].m_Value as CardGroupMult))
				{
					list.Add(_GpAdd.m_LEqtGroupElt[i].m_Value);
				}
				if (_GpAdd.m_LEqtGroupElt[i].m_Value is CardElementString && LevelFunc.IsCardX(_GpAdd.m_LEqtGroupElt[i].m_Value))
				{
					list.Add(_GpAdd.m_LEqtGroupElt[i].m_Value);
				}
			}
			// A single x term has nothing to be factored with.
			if (list.Count < 2)
			{
				return false;
			}
			// Products have their key factor replaced by 1 or -1 before they become coefficients
			// in the new sum.
			for (int j = 0; j < list.Count; j++)
			{
				_GpAdd.RemoveChild(list[j]);
				if (list[j].IsAGroup())
				{
					ReplaceXbyOne(list[j] as CardGroup);
				}
			}
			CardGroupAdd cardGroupAdd = new CardGroupAdd();
			CardGroupMult card = new CardGroupMult();
			for (int k = 0; k < list.Count; k++)
			{
				if (list[k].IsAGroup())
				{
					cardGroupAdd.Add(list[k]);
				}
				else if (list[k].m_IsRecto)
				{
					// A plain x card becomes the coefficient 1 when recto and -1 when turned over.
					cardGroupAdd.Add(new CardElementNumber(1f, RlRuleMgr.PreferedCardType));
				}
				else
				{
					cardGroupAdd.Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
				}
			}
			card.Add(new CardElementString("x", RlRuleMgr.PreferedCardType));
			card.Add(cardGroupAdd);
			// A nested add group left with no other terms is replaced by the new product, while
			// any other group just gains it as a term.
			if (_GpAdd.CountLevel() > Card.m_BoardLevel && _GpAdd.m_LEqtGroupElt.Count == 0)
			{
				((CardGroup)_GpAdd.parent).ReplaceChild(_GpAdd, card);
			}
			else
			{
				_GpAdd.Add(card);
			}
			return true;
		}

		/// <summary>
		/// Tries IsFactorisable on each add group of the left side and stops after the first
		/// success. Unlike the other steps, it logs but does not add a snapshot to m_LEqt.
		/// </summary>
		public static bool TryFactorise(ref CardLine _Eqt)
		{
			CardGroupAdd cardGroupAdd = _Eqt.m_LeftSide as CardGroupAdd;
			List<CardGroupAdd> list = new List<CardGroupAdd>();
			cardGroupAdd.GetLGpAddRecursiv(ref list);
			// The side itself is appended after its nested sums, so inner sums are factored first.
			list.Add(cardGroupAdd);
			for (int i = 0; i < list.Count; i++)
			{
				if (IsFactorisable(list[i]))
				{
					if (m_ShowSolverDebugInfo)
					{
						Debug.Log((object)"Factorise Process : ");
						Debug.Log((object)_Eqt.Print());
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Replaces only the first factor matching the key card: an equal one becomes 1, an
		/// opposite one becomes -1. A product such as x·x keeps its second x.
		/// </summary>
		private static void ReplaceXbyOne(CardGroup _Gp)
		{
			for (int i = 0; i < _Gp.m_LEqtGroupElt.Count; i++)
			{
				Card.ComparedAbsoluteValue comparedAbsoluteValue = _Gp.m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(CardPrototypeBank.m_CardKey);
				if (comparedAbsoluteValue != Card.ComparedAbsoluteValue.DifferentValue)
				{
					_Gp.RemoveChild(_Gp.m_LEqtGroupElt[i].m_Value);
					if (comparedAbsoluteValue == Card.ComparedAbsoluteValue.Equal)
					{
						_Gp.Add(new CardElementNumber(1f, RlRuleMgr.PreferedCardType));
					}
					if (comparedAbsoluteValue == Card.ComparedAbsoluteValue.OppositeSign)
					{
						_Gp.Add(new CardElementNumber(-1f, RlRuleMgr.PreferedCardType));
					}
					break;
				}
			}
		}

		/// <summary>
		/// True for a product that is not all numbers and has at least one factor matching the key
		/// card up to sign.
		/// </summary>
		private static bool IsXN(CardGroupMult _gp)
		{
			if (_gp.IsFullNum())
			{
				return false;
			}
			bool result = false;
			foreach (CardGroup.EqtGroupElt item in _gp.m_LEqtGroupElt)
			{
				if (item.m_Value.CompareAbsoluteValue(CardPrototypeBank.m_CardKey) != Card.ComparedAbsoluteValue.DifferentValue && !result)
				{
					result = true;
					continue;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns after the first product that CanDevelop changes, because the product list
		/// gathered beforehand no longer matches the tree after a rewrite.
		/// </summary>
		private static bool SimplifyDevelop(ref CardGroup _Gp)
		{
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMultRecursiv(ref list);
			for (int i = 0; i < list.Count; i++)
			{
				CardGroupMult _GpMult = list[i];
				if (CanDevelop(ref _GpMult))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Pushes a product's other factors into a sum it contains. Denominators are handed over
		/// first with ApplyDiv, e.g. (x+2)/3 gives ApplyDiv(3) on (x+2). If there are none, each
		/// other numerator factor is handed over with ApplyMult, e.g. 2·(x+1) gives ApplyMult(2) on
		/// (x+1), and the product keeps only the sum.
		/// </summary>
		private static bool CanDevelop(ref CardGroupMult _GpMult)
		{
			CardGroupAdd cardGroupAdd = null;
			List<Card> list = new List<Card>();
			for (int i = 0; i < _GpMult.m_LEqtGroupElt.Count; i++)
			{
				if (_GpMult.m_LEqtGroupElt[i].m_Positiv && _GpMult.m_LEqtGroupElt[i].m_Value is CardGroupAdd)
				{
					cardGroupAdd = (CardGroupAdd)_GpMult.m_LEqtGroupElt[i].m_Value;
				}
				if (!_GpMult.m_LEqtGroupElt[i].m_Positiv)
				{
					list.Add(_GpMult.m_LEqtGroupElt[i].m_Value);
				}
			}
			// Denominators take priority and are handled in a call of their own, so the numerators
			// are done on a later call.
			if (list.Count > 0 && cardGroupAdd != null)
			{
				foreach (Card item in list)
				{
					cardGroupAdd.ApplyDiv(item);
					_GpMult.RemoveChild(item);
				}
				return true;
			}
			// If the product has several numerator sums, the last one found is the one that
			// receives the factors.
			if (cardGroupAdd == null)
			{
				return false;
			}
			if (_GpMult.m_LEqtGroupElt.Count < 2)
			{
				return false;
			}
			List<Card> list2 = new List<Card>();
			bool flag = false;
			// The sum's armored bracket is switched off after each factor is applied, and the
			// applied factors are removed afterwards so that the loop's indices stay valid.
			for (int j = 0; j < _GpMult.m_LEqtGroupElt.Count; j++)
			{
				if (_GpMult.m_LEqtGroupElt[j].m_Value != cardGroupAdd && _GpMult.m_LEqtGroupElt[j].m_Positiv)
				{
					cardGroupAdd.ApplyMult(_GpMult.m_LEqtGroupElt[j].m_Value);
					if (cardGroupAdd.m_Bracket != null)
					{
						cardGroupAdd.m_Bracket.SetArmoredStyle(false);
					}
					list2.Add(_GpMult.m_LEqtGroupElt[j].m_Value);
					flag = true;
				}
			}
			for (int k = 0; k < list2.Count; k++)
			{
				_GpMult.RemoveChild(list2[k]);
			}
			return flag;
		}

		/// <summary>
		/// Searches depth first and stops at the first change. A sum below board level whose
		/// bracket is absent or not armored, and whose parent is not a product, gives its terms to
		/// the parent sum and disappears. Example: 1 + (x + 2) becomes 1 + x + 2; armored brackets
		/// and sums under products stay.
		/// </summary>
		private static bool SimplifyBracket(CardGroup _Card)
		{
			for (int i = 0; i < _Card.m_LEqtGroupElt.Count; i++)
			{
				if (_Card.m_LEqtGroupElt[i].m_Value.IsAGroup() && SimplifyBracket(_Card.m_LEqtGroupElt[i].m_Value as CardGroup))
				{
					return true;
				}
			}
			if (_Card is CardGroupAdd)
			{
				CardGroupAdd cardGroupAdd = _Card as CardGroupAdd;
				// The parent must be an add group here, because only a product parent is ruled out
				// above and this code uses the parent as a sum.
				if (cardGroupAdd.m_Bracket != null && !cardGroupAdd.m_Bracket.IsArmored() && cardGroupAdd.CountLevel() > Card.m_BoardLevel && !cardGroupAdd.parent.GetType().IsAssignableFrom(typeof(CardGroupMult)))
				{
					CardGroupAdd cardGroupAdd2 = cardGroupAdd.parent as CardGroupAdd;
					if (cardGroupAdd2 == null)
					{
						Debug.Log((object)"Merde");
					}
					cardGroupAdd2.RemoveChild(cardGroupAdd);
					for (int j = 0; j < cardGroupAdd.m_LEqtGroupElt.Count; j++)
					{
						cardGroupAdd2.Add(cardGroupAdd.m_LEqtGroupElt[j].m_Value);
						// Each moved term's parent is set to the outer sum after the Add, so
						// upward walks no longer reach the dropped group.
						cardGroupAdd.m_LEqtGroupElt[j].m_Value.parent = cardGroupAdd2;
					}
					return true;
				}
				if (cardGroupAdd.m_Bracket == null && cardGroupAdd.CountLevel() > Card.m_BoardLevel && !cardGroupAdd.parent.GetType().IsAssignableFrom(typeof(CardGroupMult)))
				{
					CardGroupAdd cardGroupAdd3 = cardGroupAdd.parent as CardGroupAdd;
					if (cardGroupAdd3 == null)
					{
						Debug.Log((object)"Merde");
					}
					cardGroupAdd3.RemoveChild(cardGroupAdd);
					for (int k = 0; k < cardGroupAdd.m_LEqtGroupElt.Count; k++)
					{
						cardGroupAdd3.Add(cardGroupAdd.m_LEqtGroupElt[k].m_Value);
						cardGroupAdd.m_LEqtGroupElt[k].m_Value.parent = cardGroupAdd3;
					}
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Looks at each pair of products in the side (GetLGpMult) and merges the first pair whose
		/// factors other than numbers match, adding their scalars. Example: products with matching
		/// roots and scalars 2 and 3 become one product of the number 5 and that root, placed in
		/// the first product's parent.
		/// </summary>
		private static bool SimplifySideNXAddNX(ref CardGroupAdd _Gp)
		{
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMult(ref list);
			for (int i = 0; i < list.Count; i++)
			{
				RlRuleNXAddNX.RootScalar root = GetRoot(list[i]);
				for (int j = i + 1; j < list.Count; j++)
				{
					RlRuleNXAddNX.RootScalar root2 = GetRoot(list[j]);
					if (RootAreEquivalent(root.m_mcgm, root2.m_mcgm))
					{
						// The merged coefficient is the sum of the two scalars that GetRoot
						// extracted, and signs from turned cards are already included in them.
						CardElementNumber card = new CardElementNumber(root.m_Scalar + root2.m_Scalar, RlRuleMgr.GetPreferedCardType());
						CardGroupMult cardGroupMult = new CardGroupMult();
						cardGroupMult.Add(card);
						cardGroupMult.Add(root.m_mcgm);
						CardGroup cardGroup = (CardGroup)list[i].parent;
						CardGroup cardGroup2 = (CardGroup)list[j].parent;
						cardGroup.RemoveChild(list[i]);
						cardGroup2.RemoveChild(list[j]);
						// A clone of the new product is inserted, because root.m_mcgm belongs to
						// the scratch RootScalar.
						cardGroup.Add(cardGroupMult.Clone());
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Drops one factor of 1 or -1 from any product on the side, keeping its sign by turning
		/// another factor. Example: 1·x becomes x, (-1)·x becomes x turned over, and x/1 becomes x.
		/// A product reduced to one numerator and no denominator is replaced by that factor.
		/// </summary>
		public static bool SimplifySideKill1(ref CardGroup _Gp)
		{
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMultRecursiv(ref list);
			foreach (CardGroupMult item in list)
			{
				List<Card> list2 = new List<Card>();
				List<Card> list3 = new List<Card>();
				for (int i = 0; i < item.m_LEqtGroupElt.Count; i++)
				{
					if (item.m_LEqtGroupElt[i].m_Positiv)
					{
						list2.Add(item.m_LEqtGroupElt[i].m_Value);
					}
					else
					{
						list3.Add(item.m_LEqtGroupElt[i].m_Value);
					}
				}
				for (int j = 0; j < list2.Count; j++)
				{
					// A factor counts if its value is 1 or -1; its m_IsRecto flag decides whether
					// the sign has to be passed on.
					if (list2[j] is CardElementNumber && (((CardElementNumber)list2[j]).m_Value == 1f || ((CardElementNumber)list2[j]).m_Value == -1f))
					{
						bool flag = list2[j].m_IsRecto;
						int count = list2.Count;
						if (count == 2)
						{
							item.RemoveChild(list2[j]);
							list2.RemoveAt(j);
							// A turned 1 means -1, so the remaining factor is turned to carry the
							// minus sign.
							if (!flag)
							{
								list2[0].Turn();
							}
							// With no denominators left, the product holds one factor and is
							// replaced by it in its parent.
							if (list3.Count == 0)
							{
								CardGroup cardGroup = (CardGroup)item.parent;
								cardGroup.RemoveChild(item);
								cardGroup.Add(list2[0]);
							}
							return true;
						}
						if (count > 2)
						{
							item.RemoveChild(list2[j]);
							list2.RemoveAt(j);
							if (!flag)
							{
								list2[0].Turn();
							}
							return true;
						}
					}
				}
				// Numerator 1s are handled first, and denominator 1s are only reached if none was
				// removed.
				for (int k = 0; k < list3.Count; k++)
				{
					if (list3[k] is CardElementNumber && (((CardElementNumber)list3[k]).m_Value == 1f || ((CardElementNumber)list3[k]).m_Value == -1f))
					{
						bool flag2 = list3[k].m_IsRecto;
						int count2 = list3.Count;
						if (count2 >= 2)
						{
							item.RemoveChild(list3[k]);
							list3.RemoveAt(k);
							if (!flag2)
							{
								list3[0].Turn();
							}
							return true;
						}
						// With the only denominator removed, the sign goes to the first numerator,
						// and a product left with a single numerator is replaced by it.
						if (count2 == 1)
						{
							item.RemoveChild(list3[k]);
							if (!flag2)
							{
								list2[0].Turn();
							}
							if (list2.Count == 1)
							{
								CardGroup cardGroup2 = (CardGroup)item.parent;
								cardGroup2.RemoveChild(item);
								cardGroup2.Add(list2[0]);
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Recurses into child groups first and then merges all number cards of this group into one
		/// card holding the sum of their m_ValueAsInt values. Example: 2 + x + 3 becomes x + 5. A
		/// group with fewer than two numbers is left alone, yet still reports the changes made in
		/// its children.
		/// </summary>
		private static bool SimplifySideNAddN(ref CardGroup _Gp)
		{
			bool result = false;
			List<Card> list = new List<Card>();
			for (int i = 0; i < _Gp.m_LEqtGroupElt.Count; i++)
			{
				if (_Gp.m_LEqtGroupElt[i].m_Value.IsAGroup())
				{
					CardGroup _Gp2 = _Gp.m_LEqtGroupElt[i].m_Value as CardGroup;
					if (SimplifySideNAddN(ref _Gp2))
					{
						result = true;
					}
				}
			}
			// GetLNumCard fills the list with this group's number cards, which are then removed
			// from their own parents.
			_Gp.GetLNumCard(ref list);
			int num = 0;
			if (list.Count > 1)
			{
				result = true;
				foreach (CardElementNumber item in list)
				{
					// The sum uses integer values, so each card contributes m_ValueAsInt and not
					// its float value.
					num += item.m_ValueAsInt;
					item.parent.RemoveChild(item);
				}
				CardElementNumber card = new CardElementNumber(num, RlRuleMgr.PreferedCardType);
				_Gp.Add(card);
			}
			return result;
		}

		/// <summary>
		/// Nested sums are handled first, and only one pair is changed per call. Two string cards
		/// in the same sum cancel if they are opposite, e.g. x + (-x) gives nothing, or become a
		/// product with 2 if they are equal, e.g. x + x gives x·2.
		/// </summary>
		private static bool SimplifySideXminX(CardGroupAdd _Gp)
		{
			List<Card> list = new List<Card>();
			_Gp.GetLCardInGroup(ref list);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i] is CardGroupAdd && SimplifySideXminX(list[i] as CardGroupAdd))
				{
					return true;
				}
			}
			// Marks cards already paired or checked, so no card is used twice in the pairing loop.
			bool[] array = new bool[list.Count];
			for (int j = 0; j < list.Count; j++)
			{
				if (!array[j] && list[j].parent is CardGroupAdd)
				{
					for (int k = 0; k < list.Count; k++)
					{
						if (j != k && !array[j] && !array[k] && list[j] is CardElementString)
						{
							// Opposite values cancel out, so both terms are simply removed.
							if (list[j].CompareAbsoluteValue(list[k]) == Card.ComparedAbsoluteValue.OppositeSign)
							{
								array[j] = true;
								array[k] = true;
								_Gp.RemoveChild(list[j]);
								_Gp.RemoveChild(list[k]);
								return true;
							}
							// Equal values become a new product of a fresh copy of the value and
							// 2; a number copy keeps its numeric value and a string copy keeps its
							// text.
							if (list[j].CompareAbsoluteValue(list[k]) == Card.ComparedAbsoluteValue.Equal)
							{
								array[j] = true;
								array[k] = true;
								CardGroupMult card = new CardGroupMult();
								if (!(list[j] is CardElementNumber))
								{
									card.Add(new CardElementString(((CardElementString)list[j]).m_StrValue, RlRuleMgr.PreferedCardType));
								}
								else
								{
									card.Add(new CardElementNumber(((CardElementNumber)list[j]).m_Value, RlRuleMgr.PreferedCardType));
								}
								card.Add(new CardElementNumber(2f, RlRuleMgr.PreferedCardType));
								_Gp.Add(card);
								_Gp.RemoveChild(list[j]);
								_Gp.RemoveChild(list[k]);
								return true;
							}
						}
					}
				}
				array[j] = true;
			}
			return false;
		}

		/// <summary>
		/// The products are gathered before any rewrite, and only all-numeric ones (IsFullNum) are
		/// passed to SimplifyMultNMultN.
		/// </summary>
		private static bool SimplifySideNMultN(ref CardGroupAdd _Gp)
		{
			bool flag = false;
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMultRecursiv(ref list);
			for (int i = 0; i < list.Count; i++)
			{
				if (list[i].IsFullNum())
				{
					CardGroupMult _GpMult = list[i];
					if (SimplifyMultNMultN(ref _GpMult))
					{
						flag = true;
					}
				}
			}
			return flag;
		}

		/// <summary>
		/// Cancels the first denominator that matches a numerator of the same product up to sign,
		/// putting 1 or -1 in their place. Example: x·3/x becomes 3·1, and (-x)/x becomes -1. A
		/// product left with only that number is replaced by a number card in its parent.
		/// </summary>
		private static bool SimplifySideXDivX(ref CardGroupAdd _Gp)
		{
			List<CardGroupMult> list = new List<CardGroupMult>();
			_Gp.GetLGpMultRecursiv(ref list);
			foreach (CardGroupMult item in list)
			{
				List<Card> list2 = new List<Card>();
				List<Card> list3 = new List<Card>();
				for (int i = 0; i < item.m_LEqtGroupElt.Count; i++)
				{
					if (item.m_LEqtGroupElt[i].m_Positiv)
					{
						list2.Add(item.m_LEqtGroupElt[i].m_Value);
					}
					else
					{
						list3.Add(item.m_LEqtGroupElt[i].m_Value);
					}
				}
				for (int j = 0; j < list3.Count; j++)
				{
					for (int k = 0; k < list2.Count; k++)
					{
						Card.ComparedAbsoluteValue comparedAbsoluteValue = list3[j].CompareAbsoluteValue(list2[k]);
						if (comparedAbsoluteValue != Card.ComparedAbsoluteValue.DifferentValue)
						{
							item.RemoveChild(list3[j]);
							item.RemoveChild(list2[k]);
							// Equal cards give 1, and opposite cards give -1.
							float num = (comparedAbsoluteValue == Card.ComparedAbsoluteValue.Equal) ? 1 : (-1);
							item.Add(new CardElementNumber(num, RlRuleMgr.PreferedCardType));
							// The product then holds only the new number, so the product is
							// replaced by a new number card in its parent.
							if (item.m_LEqtGroupElt.Count == 1)
							{
								CardGroup cardGroup = (CardGroup)item.parent;
								cardGroup.RemoveChild(item);
								cardGroup.Add(new CardElementNumber(num, RlRuleMgr.PreferedCardType));
							}
							return true;
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Collects every non-group card of the tree that is a CardElementString, or a subclass of
		/// it, with m_StrValue "0"; number cards count only through their string value.
		/// </summary>
		private static void LookFor0(CardGroup _gp, ref List<Card> _List)
		{
			foreach (CardGroup.EqtGroupElt item in _gp.m_LEqtGroupElt)
			{
				if (item.m_Value.IsAGroup())
				{
					LookFor0(item.m_Value as CardGroup, ref _List);
				}
				else if ((item.m_Value is CardElementString || IsSubclassUtility.IsSubclassOf(item.m_Value.GetType(), typeof(CardElementString))) && ((CardElementString)item.m_Value).m_StrValue == "0")
				{
					_List.Add(item.m_Value);
				}
			}
		}

		/// <summary>
		/// Applies SimplifySideXminX to one side, which must be an add group.
		/// </summary>
		private static bool ApplyOnGroup(CardLine _Eqt, bool _OnLeft)
		{
			bool result = false;
			result = ((!_OnLeft) ? SimplifySideXminX((CardGroupAdd)_Eqt.m_RightSide) : SimplifySideXminX((CardGroupAdd)_Eqt.m_LeftSide));
			return result;
		}

		/// <summary>
		/// Multiplies the numerator numbers into one card and the denominator numbers into another.
		/// Example: 2·3/5 becomes 6/5. Nothing changes when plain string factors sit on both
		/// levels, or when neither level has at least two numbers.
		/// </summary>
		private static bool SimplifyMultNMultN(ref CardGroupMult _GpMult)
		{
			int num = 1;
			int num2 = 1;
			bool flag = false;
			bool flag2 = false;
			List<Card> list = new List<Card>();
			List<Card> list2 = new List<Card>();
			foreach (CardGroup.EqtGroupElt item in _GpMult.m_LEqtGroupElt)
			{
				if (item.m_Value is CardElementNumber)
				{
					if (!item.m_Positiv)
					{
						num2 *= ((CardElementNumber)item.m_Value).m_ValueAsInt;
						list2.Add(item.m_Value);
					}
					if (item.m_Positiv)
					{
						num *= ((CardElementNumber)item.m_Value).m_ValueAsInt;
						list.Add(item.m_Value);
					}
				}
				else if (item.m_Value is CardElementString)
				{
					if (!item.m_Positiv)
					{
						flag = true;
					}
					if (item.m_Positiv)
					{
						flag2 = true;
					}
				}
			}
			// String factors in both the numerator and the denominator stop the merge.
			if (flag2 && flag)
			{
				return false;
			}
			// At least one level needs two or more numbers for a merge to be worthwhile.
			if (list.Count < 2 && list2.Count < 2)
			{
				return false;
			}
			// The numerators are merged only when no string sits in the numerator.
			if (!flag2)
			{
				// Other factors remain, so the numerator numbers give way to one number card;
				// otherwise the whole product is just a number and is replaced in its parent sum.
				if (_GpMult.m_LEqtGroupElt.Count > list.Count)
				{
					foreach (Card item2 in list)
					{
						_GpMult.RemoveChild(item2);
					}
					CardGroup.EqtGroupElt eqtGroupElt = new CardGroup.EqtGroupElt();
					eqtGroupElt.m_Positiv = true;
					eqtGroupElt.m_Value = new CardElementNumber(num, RlRuleMgr.PreferedCardType);
					eqtGroupElt.m_Value.parent = _GpMult;
					_GpMult.m_LEqtGroupElt.Add(eqtGroupElt);
				}
				else
				{
					((CardGroupAdd)_GpMult.parent).Add(new CardElementNumber(num, RlRuleMgr.PreferedCardType));
					((CardGroupAdd)_GpMult.parent).RemoveChild(_GpMult);
				}
			}
			// The denominators are rebuilt when no string sits in the denominator; with no
			// denominator numbers num2 stays 1, and the added denominator 1 can later be dropped
			// by SimplifySideKill1.
			if (!flag)
			{
				foreach (Card item3 in list2)
				{
					_GpMult.RemoveChild(item3);
				}
				CardGroup.EqtGroupElt eqtGroupElt2 = new CardGroup.EqtGroupElt();
				eqtGroupElt2.m_Positiv = false;
				eqtGroupElt2.m_Value = new CardElementNumber(num2, RlRuleMgr.PreferedCardType);
				eqtGroupElt2.m_Value.parent = _GpMult;
				_GpMult.m_LEqtGroupElt.Add(eqtGroupElt2);
			}
			return true;
		}

		/// <summary>
		/// Adds two like terms: each product's numbers are multiplied together, with a -1 for each
		/// turned number or string card, and the two results are summed. Both products are replaced
		/// in the first add parent found by a product of Gp1's letters and the sum, or by a sum
		/// holding the number alone. Example: 2·x and 3·x give x·5. It does not check that both
		/// products have the same letters, and it returns true in every case.
		/// </summary>
		public static bool NXAddNX(CardGroupMult _Gp1, CardGroupMult _Gp2)
		{
			int num = 1;
			foreach (CardGroup.EqtGroupElt item in _Gp1.m_LEqtGroupElt)
			{
				if (item.m_Value is CardElementNumber)
				{
					num *= ((CardElementNumber)item.m_Value).m_ValueAsInt;
					// A turned card stands for its negative, so each one flips the sign of the
					// running product.
					if (!item.m_Value.m_IsRecto)
					{
						num *= -1;
					}
				}
				if (item.m_Value is CardElementString && !item.m_Value.m_IsRecto)
				{
					num *= -1;
				}
			}
			int num2 = 1;
			foreach (CardGroup.EqtGroupElt item2 in _Gp2.m_LEqtGroupElt)
			{
				if (item2.m_Value is CardElementNumber)
				{
					num2 *= ((CardElementNumber)item2.m_Value).m_ValueAsInt;
					if (!item2.m_Value.m_IsRecto)
					{
						num2 *= -1;
					}
				}
				if (item2.m_Value is CardElementString && !item2.m_Value.m_IsRecto)
				{
					num2 *= -1;
				}
			}
			// Holds the two signed coefficients added together, e.g. 2 and -3 give -1.
			int num3 = num + num2;
			CardGroupAdd cardGroupAdd = _Gp1.parent as CardGroupAdd;
			if (cardGroupAdd == null)
			{
				cardGroupAdd = (_Gp2.parent as CardGroupAdd);
			}
			if (cardGroupAdd != null)
			{
				CardGroupMult cardGroupMult = new CardGroupMult();
				bool flag = true;
				for (int i = 0; i < _Gp1.m_LEqtGroupElt.Count; i++)
				{
					if (_Gp1.m_LEqtGroupElt[i].m_Value is CardElementString && !(_Gp1.m_LEqtGroupElt[i].m_Value is CardElementNumber))
					{
						cardGroupMult.Add(_Gp1.m_LEqtGroupElt[i].m_Value.Clone(), _Gp1.m_LEqtGroupElt[i].m_Positiv, false);
						flag = false;
					}
				}
				// If Gp1 has no letters, both products were pure numbers and are replaced by a sum
				// holding only the number.
				if (!flag)
				{
					cardGroupMult.Add(new CardElementNumber(num3, RlRuleMgr.PreferedCardType));
					cardGroupAdd.RemoveChild(_Gp1);
					cardGroupAdd.RemoveChild(_Gp2);
					cardGroupAdd.Add(cardGroupMult);
				}
				else
				{
					cardGroupAdd.RemoveChild(_Gp1);
					cardGroupAdd.RemoveChild(_Gp2);
					CardGroupAdd cardGroupAdd2 = new CardGroupAdd();
					cardGroupAdd2.Add(new CardElementNumber(num3, RlRuleMgr.PreferedCardType));
					cardGroupAdd.Add(cardGroupAdd2);
				}
			}
			return true;
		}

		/// <summary>
		/// For products of more than two factors, multiplies all numerator numbers into one and
		/// removes them; the product is added back only if it differs from 1. Example: 2·x·3
		/// becomes x·6, while 2·x is left unchanged.
		/// </summary>
		private static void SimplifyMultNXAddNX(CardGroupMult _GpMult)
		{
			if (_GpMult.m_LEqtGroupElt.Count <= 2)
			{
				return;
			}
			int num = 1;
			List<Card> list = new List<Card>();
			foreach (CardGroup.EqtGroupElt item in _GpMult.m_LEqtGroupElt)
			{
				if (item.m_Value is CardElementNumber && item.m_Positiv)
				{
					num *= ((CardElementNumber)item.m_Value).m_ValueAsInt;
					list.Add(item.m_Value);
				}
			}
			foreach (Card item2 in list)
			{
				_GpMult.RemoveChild(item2);
			}
			if (num != 1)
			{
				_GpMult.Add(new CardElementNumber(num, RlRuleMgr.PreferedCardType));
			}
		}

		/// <summary>
		/// Splits a product into a scalar and a root: numerator numbers multiply the scalar,
		/// starting from the value RootScalar is built with, and every other factor is cloned into
		/// m_mcgm with its numerator flag. A card other than a product gives an empty root, which
		/// RootAreEquivalent never matches.
		/// </summary>
		private static RlRuleNXAddNX.RootScalar GetRoot(Card _src)
		{
			RlRuleNXAddNX.RootScalar source = new RlRuleNXAddNX.RootScalar();
			source.m_mcb = _src;
			if (_src is CardGroupMult)
			{
				CardGroupMult cardGroupMult = (CardGroupMult)_src;
				for (int i = 0; i < cardGroupMult.m_LEqtGroupElt.Count; i++)
				{
					if (cardGroupMult.m_LEqtGroupElt[i].m_Positiv && cardGroupMult.m_LEqtGroupElt[i].m_Value is CardElementNumber)
					{
						source.m_Scalar *= ((CardElementNumber)cardGroupMult.m_LEqtGroupElt[i].m_Value).m_Value;
						continue;
					}
					Card card = cardGroupMult.m_LEqtGroupElt[i].m_Value.Clone();
					source.m_mcgm.Add(card, cardGroupMult.m_LEqtGroupElt[i].m_Positiv, false);
					// A turned factor is stored upright and its sign goes into the scalar, so -x
					// and x have the same root.
					if (!cardGroupMult.m_LEqtGroupElt[i].m_Value.m_IsRecto)
					{
						card.Turn();
						source.m_Scalar *= -1f;
					}
				}
				return source;
			}
			return source;
		}

		/// <summary>
		/// Compares two roots regardless of factor order: both need the same nonzero number of
		/// factors, and each factor of the first must match an unused factor of the second.
		/// Example: x·y and y·x match, while x·x and x·y do not.
		/// </summary>
		private static bool RootAreEquivalent(CardGroupMult _mcgm1, CardGroupMult _mcgm2)
		{
			if (_mcgm1.m_LEqtGroupElt.Count != _mcgm2.m_LEqtGroupElt.Count || _mcgm1.m_LEqtGroupElt.Count == 0)
			{
				return false;
			}
			bool[] array = new bool[_mcgm1.m_LEqtGroupElt.Count];
			int i;
			for (i = 0; i < array.Length; i++)
			{
				array[i] = false;
			}
			for (i = 0; i < _mcgm1.m_LEqtGroupElt.Count; i++)
			{
				int j;
				bool flag = false;
				for (j = 0; j < _mcgm2.m_LEqtGroupElt.Count; j++)
				{
					// Each factor of the second root can be matched only once, which keeps
					// repeated factors counted correctly.
					if (!array[j] && MemberAreEquivalent(_mcgm1.m_LEqtGroupElt[i], _mcgm2.m_LEqtGroupElt[j]))
					{
						flag = true;
						array[j] = true;
						break;
					}
				}
				if (!flag)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Two factors match when they are on the same level of the fraction and IsSameValue holds
		/// for their cards.
		/// </summary>
		private static bool MemberAreEquivalent(CardGroup.EqtGroupElt ege1, CardGroup.EqtGroupElt ege2)
		{
			if (ege1.m_Positiv != ege2.m_Positiv)
			{
				return false;
			}
			if (ege1.m_Value.IsSameValue(ege2.m_Value))
			{
				return true;
			}
			return false;
		}
	}
}
