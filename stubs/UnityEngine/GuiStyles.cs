// Stand-in for UnityEngine.GUIStyle / GUIStyleState / GUISkin / GUIContent and the text enums (Unity engine, not served
// here): styles keep their values; CalcSize estimates text as 0.5*fontSize per character wide and 1.2*fontSize per
// line high (fontSize 0 = 16).
using System.Linq;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, MiddleCenter, MiddleRight }
	public enum TextAlignment { Left }
	public enum FontStyle { Normal }
	public enum ScaleMode { ScaleToFit }

	public class GUIContent
	{
		public string text;
		public GUIContent(string text) { this.text = text; }
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal { get; set; } = new GUIStyleState();
		public TextAnchor alignment { get; set; }
		public Font font { get; set; }
		public int fontSize { get; set; }

		public Vector2 CalcSize(GUIContent content)
		{
			float size = fontSize > 0 ? fontSize : 16f;
			string[] lines = (content?.text ?? "").Split('\n');
			return new Vector2(lines.Max(l => l.Length) * size * 0.5f, lines.Length * size * 1.2f);
		}
	}

	public sealed class GUISkin : ScriptableObject
	{
		public Font font { get; set; }
		public GUIStyle label { get; set; } = new GUIStyle();
		public GUIStyle[] customStyles { get; set; } = { new GUIStyle() };
	}
}
