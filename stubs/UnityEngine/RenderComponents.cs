// Stand-in for UnityEngine.Camera / Renderer / MeshRenderer / MeshFilter / Collider / BoxCollider / MeshCollider /
// TextMesh / ParticleSystem / Gradient / CanvasGroup (Unity engine, not served here): components that keep their values.
// Camera maps screen <-> world around its transform position (no rotation): orthographic with orthographicSize as half
// the view height, or perspective by fieldOfView at the point's distance. Colliders are axis-aligned boxes centred on
// the transform position, sized by localScale (BoxCollider: center + size times localScale).
using System.Linq;

namespace UnityEngine
{
	public sealed class Camera : Behaviour
	{
		float? m_Aspect;

		/// <summary>
		/// Returns the first enabled camera found, whatever its tag, where Unity picks an enabled
		/// camera tagged MainCamera.
		/// </summary>
		public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled);
		public static Camera current { get; internal set; }

		// GUI pass: the enabled camera drawn last (highest depth) is current.
		internal static void BeginGUI() => current = FindObjectsOfType<Camera>().Where(c => c.enabled).OrderBy(c => c.depth).LastOrDefault();

		public float aspect { get => m_Aspect ?? (float)Screen.width / Screen.height; set => m_Aspect = value; }
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }

		/// <summary>
		/// Draws nothing; Unity renders the camera's view here.
		/// </summary>
		public void Render() { }

		float HalfHeight(float distance) => orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector3 p = transform.position;
			float h = HalfHeight(v.z);
			return new Vector3(p.x + (v.x * 2f - 1f) * h * aspect, p.y + (v.y * 2f - 1f) * h, p.z + v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 p = transform.position;
			float z = w.z - p.z, h = HalfHeight(z);
			return new Vector3(((w.x - p.x) / (h * aspect) + 1f) * 0.5f * Screen.width, ((w.y - p.y) / h + 1f) * 0.5f * Screen.height, z);
		}

		public Ray ScreenPointToRay(Vector3 s) => orthographic
			? new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), Vector3.forward)
			: new Ray(transform.position, ScreenToWorldPoint(new Vector3(s.x, s.y, 1f)) - transform.position);
	}

	public class Renderer : Component
	{
		Material m_Material;
		public bool enabled { get; set; } = true;
		public Material material { get => m_Material ??= new Material(Shader.Find("Standard")); set => m_Material = value; }
		/// <summary>
		/// Reads and writes the same object as material, where Unity's material getter hands back a
		/// per-renderer copy and sharedMaterial the shared asset.
		/// </summary>
		public Material sharedMaterial { get => material; set => material = value; }
		/// <summary>
		/// A box at the transform position sized by localScale, whatever mesh is attached; Unity's
		/// bounds enclose the rendered geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, transform.localScale);
	}

	public class MeshRenderer : Renderer { }

	public sealed class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh mesh { get => m_Mesh ??= new Mesh(); set => m_Mesh = value; }
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public virtual Bounds bounds => new Bounds(transform.position, transform.localScale);

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default;
			if (!enabled || !gameObject.activeInHierarchy || !bounds.IntersectRay(ray, out float d) || d > maxDistance) return false;
			hitInfo = new RaycastHit { collider = this, point = ray.GetPoint(d), distance = d };
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
		public override Bounds bounds => new Bounds(transform.position + center, Vector3.Scale(size, transform.localScale));
	}

	public class MeshCollider : Collider { }

	public sealed class TextMesh : Component
	{
		public string text { get; set; }
		public Font font { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		bool m_ColorEnabled;
		MinMaxGradient m_Color;
		public bool isPlaying { get; private set; }
		/// <summary>
		/// Only sets isPlaying; no particles are emitted or simulated.
		/// </summary>
		public void Play() => isPlaying = true;
		public void Stop() => isPlaying = false;
		public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule { m_System = this };

		public struct ColorOverLifetimeModule
		{
			internal ParticleSystem m_System;
			public bool enabled { get => m_System.m_ColorEnabled; set => m_System.m_ColorEnabled = value; }
			public MinMaxGradient color { get => m_System.m_Color; set => m_System.m_Color = value; }
		}

		public struct MinMaxGradient
		{
			public Gradient gradient;
			public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
		}
	}

	public class Gradient
	{
		public GradientColorKey[] colorKeys { get; set; } = new GradientColorKey[0];
		public GradientAlphaKey[] alphaKeys { get; set; } = new GradientAlphaKey[0];
		public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;
		public GradientColorKey(Color col, float time) { color = col; this.time = time; }
	}

	public struct GradientAlphaKey
	{
		public float alpha, time;
		public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; }
	}

	public sealed class CanvasGroup : Behaviour { }
}
