/*
 * Holds a static table that maps card tokens to the names the decoder builds cards from.
 * Initialize fills it once. CardExist then searches it linearly, simple cards before complex ones,
 * and returns the first match.
 */
using System.Collections.Generic;
using Zenject;

namespace TalreLin.Algebra.Core.EquationDecoder {
	public class EquationCardBank : IInitializable {
		/// <summary>
		/// These lists are shared by every instance and by the static CardExist, so lookups fail
		/// until some instance has been initialized.
		/// </summary>
		public static readonly List<EquationCard> simpleCards = new List<EquationCard>();
		public static readonly List<EquationCardComplex> complexCards = new List<EquationCardComplex>();

		public void Initialize() {
			// This check stops a second call from adding duplicate entries.
			if (simpleCards.Count>0) {
				return;
			}
			simpleCards.Add(new EquationCard("Bubble", "Bubble"));
			simpleCards.Add(new EquationCard("CreateCard", "CreateCard"));
			simpleCards.Add(new EquationCard("Key", "x"));
			simpleCards.Add(new EquationCard("KeyL", "xL"));
			simpleCards.Add(new EquationCard("KeyT", "xT"));
			simpleCards.Add(new EquationCard("Hole", "Hole"));
			simpleCards.Add(new EquationCard("HoleL", "Hole"));
			simpleCards.Add(new EquationCard("HoleT", "Hole"));
			// C1 to C12 map to a to l: for i = 3, 'a' + 2 gives 'c', so "C3" maps to "c". The L
			// and T loops below stop at C10.
			for (int i=1; i<13; ++i) {
				var let = (char)('a'+(i-1));
				simpleCards.Add(new EquationCard("C"+i.ToString(), let.ToString()));
			}
			for (int i=1; i<11; ++i) {
				var let = (char)('a'+(i-1));
				simpleCards.Add(new EquationCard("C"+i.ToString()+"L", let.ToString()+"L"));
			}
			for (int i=1; i<11; ++i) {
				var let = (char)('a'+(i-1));
				simpleCards.Add(new EquationCard("C"+i.ToString()+"T", let.ToString()+"T"));
			}

			// N0 to N99 map to their decimal text, and the L and T blocks add the same suffix to
			// both token and name, e.g. N42T maps to 42T.
			simpleCards.Add(new EquationCard("N0", "0"));
			for (int i=1; i<100; ++i) {
				simpleCards.Add(new EquationCard("N"+i.ToString(), i.ToString()));
			}

			simpleCards.Add(new EquationCard("N0L", "0L"));
			for (int i=1; i<100; ++i) {
				simpleCards.Add(new EquationCard("N"+i.ToString()+"L", i.ToString()+"L"));
			}
			simpleCards.Add(new EquationCard("N0T", "0T"));
			for (int i=1; i<100; ++i) {
				simpleCards.Add(new EquationCard("N"+i.ToString()+"T", i.ToString()+"T"));
			}
		}

		/// <summary>
		/// On a miss, simplifiedName is left empty.
		/// </summary>
		public static bool CardExist(out string simplifiedName, string _str) {
			simplifiedName="";
			foreach (var item in simpleCards) {
				if (_str==item.name) {
					simplifiedName = item.equationName;
					return true;
				}
			}
			foreach (var item in complexCards) {
				if (_str==item.name) {
					simplifiedName = item.equationName;
					return true;
				}
			}
			return false;
		}

		public class EquationCard {
			public readonly string name;
			public readonly string equationName;
			public EquationCard(string name, string equationName) {
				this.name = name;
				this.equationName = equationName;
			}
		}

		public class EquationCardComplex {
			public readonly string name;
			public readonly string equationName;
			public EquationCardComplex(string name, string equationString) {
				this.name = name;
				this.equationName = name;
			}
		}
	}
}
