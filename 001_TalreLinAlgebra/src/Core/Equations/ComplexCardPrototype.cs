/*
 * Holds a named composite card with its text definition and lists it as a GUI label, one 25-pixel
 * row per index.
 */
using UnityEngine;

using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations {

	public class ComplexCardPrototype {
		public string m_CardName = null;
		public string m_Definition = null; // "(3 - x)"

		public void OnGUI(int num, int ypos)
		{
			GUI.Label(new Rect(100, ypos + num * 25, 400, 25), m_CardName + " = " + m_Definition);
		}
    }
}
