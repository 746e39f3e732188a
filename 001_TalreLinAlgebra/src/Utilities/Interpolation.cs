using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Easing curves in the usual (t, b, c, d) form: time t of duration d, start value b, change c.
	/// </summary>
	public static class Interpolation
	{
		public enum Easing
		{
			Linear,
			QuadEaseIn,
			BackEaseOut
		}

		public static float Interpol(Easing _Easing, float _T, float _B, float _C, float _D)
		{
			float t = Mathf.Clamp01(_T / _D);
			switch (_Easing)
			{
			case Easing.QuadEaseIn:
				return _C * t * t + _B;
			case Easing.BackEaseOut:
				// Overshoots the end by about 10% before settling, with the usual 1.70158 factor.
				t -= 1f;
				return _C * (t * t * (2.70158f * t + 1.70158f) + 1f) + _B;
			default:
				return _C * t + _B;
			}
		}
	}
}
