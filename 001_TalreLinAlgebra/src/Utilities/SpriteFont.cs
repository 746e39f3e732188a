/*
 * Measures a string by passing it to GUIUtility.MeasureString.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public class SpriteFont
	{
		
		public Vector2 MeasureString(string _S)
		{
			return GUIUtility.MeasureString(_S);
		}
	}	
}
