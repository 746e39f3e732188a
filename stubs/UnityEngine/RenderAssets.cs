// Stand-in for UnityEngine.Texture / Texture2D / RenderTexture / Sprite / Font / Material / Shader / Mesh and their enums
// (Unity engine, not served here): assets that keep the values set; nothing is rendered. Textures default to 64x64.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum RenderTextureFormat { ARGB32 }
	public enum RenderTextureReadWrite { Default }

	public class Texture : Object
	{
		internal int m_Width = 64, m_Height = 64;
		public int width => m_Width;
		public int height => m_Height;
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D() { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

		public Color[] GetPixels()
		{
			if (m_Pixels == null) { m_Pixels = new Color[m_Width * m_Height]; System.Array.Fill(m_Pixels, Color.white); }
			return (Color[])m_Pixels.Clone();
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != m_Width * m_Height) throw new System.ArgumentException("Array size must be width*height");
			m_Pixels = (Color[])colors.Clone();
		}
		/// <summary>
		/// Empty: pixels stay in the array and nothing is uploaded, where Unity sends them to the
		/// GPU.
		/// </summary>
		public void Apply() { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) { m_Width = width; m_Height = height; }
		/// <summary>
		/// Always reports success without allocating anything; the depth, format and readWrite
		/// given to the constructor are ignored.
		/// </summary>
		public bool Create() => true;
		public void DiscardContents() { }
	}

	// A sprite's texture is a blank placeholder named after the sprite.
	public class Sprite : Object
	{
		Texture2D m_Texture;
		public Texture2D texture => m_Texture ??= new Texture2D { name = name };
	}

	public class Font : Object
	{
		Material m_Material;
		public Material material { get => m_Material ??= new Material(Shader.Find("GUI/Text Shader")); set => m_Material = value; }
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		/// <summary>
		/// Any name yields a shader, made and cached on first request, where Unity returns null for
		/// a shader it cannot find.
		/// </summary>
		public static Shader Find(string name)
		{
			if (!s_Shaders.TryGetValue(name, out var s)) s_Shaders[name] = s = new Shader { name = name };
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		// A material asset from Resources: its authored textures are blank placeholders named after the property.
		internal bool m_Asset;

		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; renderQueue = source.renderQueue; name = source.name; m_Asset = source.m_Asset;
			m_Colors = new Dictionary<string, Color>(source.m_Colors);
			m_Floats = new Dictionary<string, float>(source.m_Floats);
			m_Textures = new Dictionary<string, Texture>(source.m_Textures);
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

		public Color GetColor(string name) => m_Colors.TryGetValue(name, out var c) ? c : Color.white;
		public void SetColor(string name, Color value) => m_Colors[name] = value;
		public void SetFloat(string name, float value) => m_Floats[name] = value;
		public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out var t) ? t : m_Asset ? m_Textures[name] = new Texture2D { name = name } : null;
		public void SetTexture(string name, Texture value) => m_Textures[name] = value;
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public int[] triangles { get; set; } = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
	}
}
