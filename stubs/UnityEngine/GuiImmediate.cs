// Stand-in for UnityEngine.GUI / GUILayout / GUIUtility / Event / EventType / Graphics.DrawTexture (Unity engine, not
// served here): nothing is drawn; every control of a frame is recorded in GUI.Drawn (rects in screen pixels, top-left
// origin, after GUI.matrix and scroll views) and buttons answer the host's mouse the way a click does in Unity.
//
// Host-facing API (not Unity's):
//   GUI.BeginFrame()                  clears GUI.Drawn, resets matrix/color/enabled/depth/skin, sets Event.current
//                                     (Repaint, mouse in top-left pixels) and Camera.current; EngineHost.Frame calls it
//   List<GUIRecord> GUI.Drawn         Kind (Label, Box, Button, Toggle, TextField, TextArea, SelectionGrid, ScrollView,
//                                     DrawTexture), Rect, Text, TextureName, Depth (GUI.depth when drawn)
//   GUI.Button / Toggle / SelectionGrid react in the frame Input.GetMouseButtonUp(0) is true with the pointer inside.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum EventType { MouseDown = 0, MouseUp = 1, Repaint = 7, Layout = 8 }

	public sealed class Event
	{
		public static Event current { get; internal set; } = new Event();
		public EventType type { get; set; } = EventType.Repaint;
		public Vector2 mousePosition { get; set; }
	}

	public sealed class GUIRecord
	{
		public string Kind, Text, TextureName;
		public Rect Rect;
		public int Depth;
		public override string ToString() => Kind + " " + Rect + (Text != null ? " \"" + Text + "\"" : "") + (TextureName != null ? " [" + TextureName + "]" : "");
	}

	public static class GUI
	{
		public static readonly List<GUIRecord> Drawn = new List<GUIRecord>();
		static readonly Stack<(Rect clip, Vector2 offset)> s_Clips = new Stack<(Rect, Vector2)>();
		static GUISkin s_Skin, s_DefaultSkin;

		public static Color color { get; set; } = Color.white;
		public static bool enabled { get; set; } = true;
		public static int depth { get; set; }
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static GUISkin skin { get => s_Skin ?? (s_DefaultSkin ??= new GUISkin { name = "Default" }); set => s_Skin = value; }

		public static void BeginFrame()
		{
			Drawn.Clear();
			s_Clips.Clear();
			matrix = Matrix4x4.identity;
			color = Color.white;
			enabled = true;
			depth = 0;
			s_Skin = null;
			var m = Input.mousePosition;
			Event.current = new Event { type = EventType.Repaint, mousePosition = new Vector2(m.x, Screen.height - m.y) };
			Camera.BeginGUI();
		}

		internal static Vector2 Offset => s_Clips.Count > 0 ? s_Clips.Peek().offset : Vector2.zero;

		internal static void Record(string kind, Rect r, string text, Texture tex)
		{
			Vector2 o = Offset;
			Vector3 a = matrix.MultiplyPoint(new Vector3(r.xMin + o.x, r.yMin + o.y, 0f)), b = matrix.MultiplyPoint(new Vector3(r.xMax + o.x, r.yMin + o.y, 0f));
			Vector3 c = matrix.MultiplyPoint(new Vector3(r.xMin + o.x, r.yMax + o.y, 0f)), d = matrix.MultiplyPoint(new Vector3(r.xMax + o.x, r.yMax + o.y, 0f));
			float x0 = Mathf.Min(a.x, b.x, c.x, d.x), y0 = Mathf.Min(a.y, b.y, c.y, d.y);
			var screen = new Rect(x0, y0, Mathf.Max(a.x, b.x, c.x, d.x) - x0, Mathf.Max(a.y, b.y, c.y, d.y) - y0);
			Drawn.Add(new GUIRecord { Kind = kind, Rect = screen, Text = text, TextureName = tex == null ? null : tex.name, Depth = depth });
		}

		// The pointer in the current GUI space (inverse of GUI.matrix, minus scroll offsets), or null if clipped away.
		static Vector2? Pointer()
		{
			Vector2 p = matrix.inverse.MultiplyPoint(Event.current.mousePosition);
			if (s_Clips.Count > 0 && !s_Clips.Peek().clip.Contains(p)) return null;
			return p - Offset;
		}

		static bool Clicked(Rect r) => enabled && Input.GetMouseButtonUp(0) && Pointer() is Vector2 p && r.Contains(p);

		public static void Label(Rect position, string text) => Record("Label", position, text, null);
		/// <summary>
		/// The style argument is ignored; Unity draws the label with that style's font, size,
		/// colour and alignment.
		/// </summary>
		public static void Label(Rect position, string text, GUIStyle style) => Record("Label", position, text, null);
		public static void Box(Rect position, string text) => Record("Box", position, text, null);
		public static void Box(Rect position, string text, GUIStyle style) => Record("Box", position, text, null);
		public static void DrawTexture(Rect position, Texture image) => Record("DrawTexture", position, null, image);
		/// <summary>
		/// scaleMode is ignored and the whole rect is recorded, whereas Unity fits the image inside
		/// the rect for ScaleToFit.
		/// </summary>
		public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => Record("DrawTexture", position, null, image);

		public static bool Button(Rect position, string text) { Record("Button", position, text, null); return Clicked(position); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { Record("Button", position, null, image); return Clicked(position); }

		public static bool Toggle(Rect position, bool value, string text)
		{
			Record("Toggle", position, text, null);
			return Clicked(position) ? !value : value;
		}

		/// <summary>
		/// The text always comes back unchanged, so typing never takes effect; Unity returns the
		/// string as edited by keyboard input.
		/// </summary>
		public static string TextField(Rect position, string text) { Record("TextField", position, text, null); return text; }
		public static string TextArea(Rect position, string text) { Record("TextArea", position, text, null); return text; }

		public static int SelectionGrid(Rect position, int selected, string[] texts, int xCount)
		{
			Record("SelectionGrid", position, string.Join("|", texts), null);
			if (texts.Length == 0 || xCount < 1 || !Clicked(position)) return selected;
			int rows = (texts.Length + xCount - 1) / xCount;
			Vector2 p = Pointer().Value;
			int col = (int)((p.x - position.x) / (position.width / xCount)), row = (int)((p.y - position.y) / (position.height / rows));
			int i = row * xCount + col;
			return i < texts.Length ? i : selected;
		}

		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) => BeginScrollView(position, scrollPosition, viewRect, false, false);
		/// <summary>
		/// scrollPosition comes back unchanged and no scrollbars are recorded; Unity changes it
		/// when the user drags a scrollbar or turns the mouse wheel.
		/// </summary>
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
		{
			Record("ScrollView", position, null, null);
			Vector2 o = Offset;
			s_Clips.Push((new Rect(position.x + o.x, position.y + o.y, position.width, position.height), o + position.position - scrollPosition - viewRect.position));
			return scrollPosition;
		}
		public static void EndScrollView() { if (s_Clips.Count > 0) s_Clips.Pop(); }
	}

	public static class GUILayout
	{
		/// <summary>
		/// Returns value unchanged and records nothing; Unity draws the slider and returns the
		/// dragged value.
		/// </summary>
		public static float VerticalSlider(float value, float topValue, float bottomValue) => value;
	}

	public static class GUIUtility
	{
		public static void RotateAroundPivot(float angle, Vector2 pivotPoint)
		{
			Vector2 o = GUI.Offset;
			var pivot = new Vector3(pivotPoint.x + o.x, pivotPoint.y + o.y, 0f);
			GUI.matrix = Matrix4x4.TRS(pivot, Quaternion.Euler(0f, 0f, angle), Vector3.one) * Matrix4x4.TRS(-pivot, Quaternion.identity, Vector3.one) * GUI.matrix;
		}
	}

	public static class Graphics
	{
		public static void DrawTexture(Rect screenRect, Texture texture) => GUI.Record("DrawTexture", screenRect, null, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Material mat) => GUI.Record("DrawTexture", screenRect, null, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, int leftBorder, int rightBorder, int topBorder, int bottomBorder) => GUI.Record("DrawTexture", screenRect, null, texture);
		public static void DrawTexture(Rect screenRect, Texture texture, Rect sourceRect, int leftBorder, int rightBorder, int topBorder, int bottomBorder, Material mat = null) => GUI.Record("DrawTexture", screenRect, null, texture);
		/// <summary>
		/// Empty body: nothing reaches dest, unlike Unity, which renders source into dest through
		/// mat.
		/// </summary>
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}
}
