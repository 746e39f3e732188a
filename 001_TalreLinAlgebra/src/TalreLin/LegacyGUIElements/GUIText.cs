using System;
using UnityEngine;

namespace TalreLin.LegacyGUIElements
{
	public class GUIText : GUIElement
	{
		public string text;	// The text to display
		public TextAnchor anchor = TextAnchor.UpperLeft;	// The anchor for the text
		public TextAlignment alignment = TextAlignment.Left;	// The alignment of the rows of text
		public Vector2 pixelOffset = new Vector2(0, 0);	// How much the text is offset from the transform position.
		public float lineSpacing;	// How much space will be in-between lines of text.
		public float tabSize;	// How much space will be in-between tabstops.
		
		private Font currentFont = null;	// The font used
		public Font font;	// The font used

		private Material currentMaterial = null;	// Last material on the texture
		public Material material = null;	// Material of the texture
		
		public int fontSize = 0;	// What font size to use
		public FontStyle fontStyle;	// The font style used
		public Color32 color;	// The color of the rendered text.
		public bool richText;	// Enable html-style tags for Text Formatting Markup.
		
		/// <summary>
		/// The size stays 200x100; only the position is recomputed from the transform.
		/// </summary>
		private UnityEngine.Rect rect = new Rect(0, 0, 200, 100);

		private GUIStyle style;

		void OnGUI()
		{
			GUI.Label(rect, text, style);
		}

		void  Awake()
		{
			currentMaterial = material;
			currentFont = font;
			
			UpdateStyle();
			UpdateRect();
		}

		/// <summary>
		/// The style is rebuilt only when the material or font reference changes. Edits to fontSize
		/// or color alone wait for such a change.
		/// </summary>
		void Update()
		{
			if (currentMaterial != material)
			{
				currentMaterial = material;
				UpdateStyle();
			}
			if (currentFont != font)
			{
				currentFont = font;
				UpdateStyle();
			}
			if (transform.hasChanged)
			{
				UpdateRect();
			}
		}
		
		void UpdateStyle()
		{			
			style = new GUIStyle();
			style.font = font;
			style.fontSize = fontSize;
			style.normal.textColor = color;
		}
		
		void UpdateRect()
		{
			// Transform x and y are treated as 0..1 screen fractions, and y is flipped because GUI
			// rects start at the top. For example, (0.5, 0.25) on 800x600 gives an origin of (400,
			// 450).
			rect = new Rect(transform.position.x * Screen.width, (1 - transform.position.y) * Screen.height, rect.width, rect.height);
		}
		
		/// <summary>
		/// The rect is in GUI space with the origin at the top left. Both corners get z 0, so v
		/// hits only if its z is 0 too.
		/// </summary>
		public override bool HitTest (Vector3 v)
		{
			var x = rect.min;
			var xx = (Vector3) x;
			var y = rect.max;
			var yy = (Vector3) y;
			xx.z = 0F;
			yy.z = 0F;
			var vv =  new Bounds();
			vv.min = xx;
			vv.max = yy;
			return vv.Contains (v);
		}
		
		public Rect GetScreenRect()
		{
			return rect;
		}
	}
}
