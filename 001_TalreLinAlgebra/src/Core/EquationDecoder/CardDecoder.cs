/*
 * Turns a text card description into a Card tree. Decode strips whitespace first. A bracket
 * block's key (add, bra, mult, div or cpx, optionally prefixed by '-') picks a group builder. Any
 * other token is looked up in EquationCardBank and becomes a leaf card. The group builders call
 * Decode on each parameter, so nested blocks recurse, and each child gets its new group as parent.
 */
using System.Collections.Generic;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.Core.EquationDecoder {

	public class CardDecoder {

		private static readonly Logger logger = LogManager.getLogger(typeof(CardDecoder), Level.Error);
		/// <summary>
		/// _isPositiv reports only a '-' in front of a bracket key. For a plain card the sign goes
		/// into m_IsRecto and _isPositiv stays true. An unknown key or token yields an empty Card;
		/// only an empty or all-whitespace string throws.
		/// </summary>
		public static Card Decode(ref bool _isPositiv, string _str) {
			_isPositiv = true;
			var str = StringUtility.RemoveAllWhite(_str);
			if (str.Length == 0) {
				throw new System.Exception("Can't Decode: " + _str);
			}

			var key = "";
			var str_wb = "";
			var s = "";
			if (StringUtility.FindBracketBloc(ref key, ref str_wb, ref s, str)) {
				if (key.Length > 0 && key[0] == '-') {
					_isPositiv = false;
					key = key.Substring(1);
				}

				if (key == "add" || key == "bra") {
					return DecodeAdd(str_wb);
				}
				if (key == "mult") {
					return DecodeMult(str_wb);
				}
				if (key == "div") {
					return DecodeDiv(str_wb);
				}

				if (key == "cpx") {
					return DecodeCpx(str_wb);
				}
				return new Card();
			}
			// Example: "-N5L" drops the '-' (posi false), the bank maps "N5L" to "5L", and name
			// becomes "-5L". The trailing L selects Letter and leaves "-5", so a number card of -5
			// is built with m_IsRecto false.
			var posi = true;
			if (str[0] == '-') {
				posi = false;
				str = str.Substring(1);
			}
			string name;
			if (EquationCardBank.CardExist(out name, str)) {
				if (!posi) {
					name = "-" + name;
				}
				//== CREATION
				var res = name;
				var cT = CardPrototype.CardType.Pokemon;
				if (res[res.Length - 1] == 'L') {
					cT = CardPrototype.CardType.Letter;
					res = res.Substring(0, res.Length - 1);
				}
				if (res[res.Length - 1] == 'T') {
					cT = CardPrototype.CardType.Transparent;
					res = res.Substring(0, res.Length - 1);
				}

				CardElementString ce;
				// This tests the bank token, not the mapped name, so any token containing an
				// uppercase N is parsed as a number.
				if (str.Contains("N")) {
					ce = new CardElementNumber(float.Parse(res), cT);
				} else if (str.Contains("Bubble")) {
					ce = new CardElementBubble();
				} else if (str.Contains("Hole")) {
					ce = new CardHole();
				} else if (str.Contains("CreateCard")) {
					ce = new CardCreateCard();
				} else {
					ce = new CardElementString(res, cT);
				}
				ce.m_IsRecto = posi;
				return ce;
			}

			logger.Debug("Card not found in : {0}", str);
			EquationCardBank.CardExist(out name, str);
			return new Card();
		}

		/// <summary>
		/// Accepts only input that decodes to a CardGroup, such as an add or mult block, and passes
		/// its child values, in order, to the complex-card factory.
		/// </summary>
		public static CardElementComplex DecodeCpx(string _inside) {
			var groupe = Decode(ref new CardGroup.EqtGroupElt().m_Positiv, _inside) as CardGroup;
			if (groupe==null) {
				throw new System.InvalidOperationException("We only support cpx of groups. Check your equation: "+_inside);
			}
			var cards = new List<Card>();
			foreach (var child in groupe.m_LEqtGroupElt) {
                cards.Add(child.m_Value);
            }
            return RlRuleCreateCard.CreateCardCpx(cards, false, false);
        }

        /// <summary>
        /// Each child's sign is written into m_Positiv by the recursive Decode, and simplification
        /// is switched off on the resulting sum.
        /// </summary>
        public static CardGroupAdd DecodeAdd(string _inside) {
			var groupe = new CardGroupAdd();
			groupe.m_CanSimplify = false;
			foreach (var item in StringUtility.FindParam(_inside)) {
				var eqtGrpEls = new CardGroup.EqtGroupElt();
				eqtGrpEls.m_Value = Decode(ref eqtGrpEls.m_Positiv, item);
				eqtGrpEls.m_Value.parent = groupe;
				groupe.m_LEqtGroupElt.Add(eqtGrpEls);
			}
			return groupe;
		}

		public static CardGroupMult DecodeMult(string _inside) {
			var groupe = new CardGroupMult();
			foreach (var item in StringUtility.FindParam(_inside)) {
				bool positiv=false;
				var eqtGrpEls = new CardGroup.EqtGroupElt();
				eqtGrpEls.m_Value = Decode(ref positiv, item);
				eqtGrpEls.m_Value.parent = groupe;
				groupe.m_LEqtGroupElt.Add(eqtGrpEls);
			}
			return groupe;
		}

		/// <summary>
		/// Builds a product whose second operand is flagged non-positive, which marks it as the
		/// divisor.
		/// </summary>
		public static CardGroupMult DecodeDiv(string _inside) {
			var groupe = new CardGroupMult();
			var list = StringUtility.FindParam(_inside);
			// A count other than two is only logged, and decoding still reads the first two
			// entries.
			if (list.Count!=2) {
				logger.Error("Div a {0} Params", list.Count);
			}
			var positiv=false;

			CardGroup.EqtGroupElt eqtGrpEls = new CardGroup.EqtGroupElt();
			eqtGrpEls.m_Value = Decode(ref positiv, list[0]);
			eqtGrpEls.m_Value.parent = groupe;
			groupe.m_LEqtGroupElt.Add(eqtGrpEls);

            eqtGrpEls = new CardGroup.EqtGroupElt();
			eqtGrpEls.m_Value = Decode(ref positiv, list[1]);
			eqtGrpEls.m_Positiv = false;
			eqtGrpEls.m_Value.parent = groupe;
			groupe.m_LEqtGroupElt.Add(eqtGrpEls);

			groupe.MultRemoveChildMult();

			return groupe;
		}

	}
}
