using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	/// <summary>
	/// Maps the standard (iPad) space, IpadScreen: 1024 wide and 768 high at 4:3 (set by ScreenManager), to the
	/// screen in pixels and back. _AdaptForUnit (and the KeepRatio forms) scale the 1024x768 RefScreen by one
	/// factor for both axes instead, so shapes keep their ratio. GUI space, origin top left.
	/// </summary>
	public static class GUIUtility
	{
		public static readonly Vector2 RefScreen = new Vector2(1024f, 768f);

		public static Vector2 IpadScreen { get; private set; } = RefScreen;

		public static void SetIpadScreen(Vector2 _Size)
		{
			IpadScreen = _Size;
		}

		public static float AdaptScreenWidthFactor()
		{
			return Screen.width / IpadScreen.x;
		}

		public static float AdaptScreenHeightFactor()
		{
			return Screen.height / IpadScreen.y;
		}

		public static Vector2 GetZoomScreen()
		{
			return new Vector2(AdaptScreenWidthFactor(), AdaptScreenHeightFactor());
		}

		// Standard height against the reference one: 1 at 4:3, 0.75 at 16:9.
		public static float GetScreenRefRatio()
		{
			return IpadScreen.y / RefScreen.y;
		}

		private static float KeepRatioFactor()
		{
			return Mathf.Min(Screen.width / RefScreen.x, Screen.height / RefScreen.y);
		}

		private static Vector2 Factor(bool _AdaptForUnit)
		{
			return _AdaptForUnit ? Vector2.one * KeepRatioFactor() : GetZoomScreen();
		}

		public static Vector2 AdaptToScreen(this Vector2 _Pos, bool _AdaptForUnit = false)
		{
			Vector2 f = Factor(_AdaptForUnit);
			return new Vector2(_Pos.x * f.x, _Pos.y * f.y);
		}

		public static Vector2 AdaptScreenToIpad(this Vector2 _Pos, bool _AdaptForUnit = false)
		{
			Vector2 f = Factor(_AdaptForUnit);
			return new Vector2(_Pos.x / f.x, _Pos.y / f.y);
		}

		public static Rect AdaptToScreenRect(this Rect _R, bool _AdaptForUnit = false)
		{
			Vector2 f = Factor(_AdaptForUnit);
			return new Rect(_R.x * f.x, _R.y * f.y, _R.width * f.x, _R.height * f.y);
		}

		public static Rect AdaptScreenToIpadR(this Rect _R, bool _AdaptForUnit = false)
		{
			Vector2 f = Factor(_AdaptForUnit);
			return new Rect(_R.x / f.x, _R.y / f.y, _R.width / f.x, _R.height / f.y);
		}

		public static Rect AdaptToScreenRectKeepRatio(this Rect _R)
		{
			return AdaptToScreenRect(_R, true);
		}

		/// <summary>
		/// The screen rect in reference units at the ratio-keeping scale, e.g. 1920x1080 gives 1365x768.
		/// </summary>
		public static Rect AdaptScreenToReal(Rect _R)
		{
			return AdaptScreenToIpadR(_R, true);
		}

		/// <summary>
		/// Each axis is scaled by a blend of the ratio-keeping factor (weight 0) and the full stretch (weight 1).
		/// </summary>
		public static Rect AdaptToScreenRectInBetween(Rect _R, float _WeightX, float _WeightY)
		{
			float fx = Mathf.Lerp(KeepRatioFactor(), AdaptScreenWidthFactor(), _WeightX);
			float fy = Mathf.Lerp(KeepRatioFactor(), AdaptScreenHeightFactor(), _WeightY);
			return new Rect(_R.x * fx, _R.y * fy, _R.width * fx, _R.height * fy);
		}

		/// <summary>
		/// A screen rect sized from the screen width is brought to the ratio-keeping scale around its centre.
		/// </summary>
		public static Rect ResizeRectToKeepRatio(Rect _R)
		{
			return GeometryUtility.ZoomRect(_R, KeepRatioFactor() / (Screen.width / RefScreen.x));
		}

		/// <summary>
		/// Turns a screen rect with the origin at the bottom left (GUITexture.GetScreenRect) into a GUI rect
		/// that reaches down to the bottom edge of the screen.
		/// </summary>
		public static Rect ExpandRectAtBottom(Rect _ScreenRect)
		{
			return new Rect(_ScreenRect.x, Screen.height - _ScreenRect.yMax, _ScreenRect.width, _ScreenRect.yMax);
		}

		public static Vector2 MeasureString(string _Text)
		{
			return GUI.skin.label.CalcSize(new GUIContent(_Text));
		}

		public static Vector2 DrawTextXCentered(float _Y, string _Text)
		{
			Vector2 size = MeasureString(_Text);
			GUI.Label(new Rect((Screen.width - size.x) / 2f, _Y, size.x, size.y), _Text);
			return size;
		}

		public static void DrawTexWithBorder(Rect _R, Texture _Tex, float _Border, Color _Color, bool _AlphaBlend)
		{
			Color color = GUI.color;
			GUI.color = _Color;
			int border = (int)_Border;
			Graphics.DrawTexture(_R, _Tex, border, border, border, border);
			GUI.color = color;
		}
	}
}
