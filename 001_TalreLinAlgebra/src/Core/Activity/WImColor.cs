using UnityEngine;

namespace TalreLin.Algebra.Core.Activity
{
	/// <summary>
	/// A W x H image of colours.
	/// </summary>
	public class WImColor
	{
		public readonly int m_Width;

		public readonly int m_Height;

		public readonly Color[] m_Pixels;

		public WImColor(int _Width, int _Height)
		{
			m_Width = _Width;
			m_Height = _Height;
			m_Pixels = new Color[_Width * _Height];
		}
	}
}
