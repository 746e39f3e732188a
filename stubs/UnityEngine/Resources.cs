// Stand-in for UnityEngine.Resources and TextAsset (Unity engine, not served here): files under EngineHost.ResourcesRoot
// (path segments matched without regard to case, extension stripped as Unity does) come back as TextAssets; other
// assets (images, sounds, prefabs, materials...) are not here and come back as blank placeholders named after the
// path, unless the host registered a builder for the path in EngineHost.Assets. A missing TextAsset is null.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public byte[] bytes { get; }
		public string text => Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
		internal TextAsset(byte[] data) { bytes = data; }
		public override string ToString() => text;
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> s_Cache = new Dictionary<(string, Type), Object>();
		static readonly string[] s_TextExtensions = { "", ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		public static Object Load(string path) => Load(path, null);
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

		public static Object Load(string path, Type systemTypeInstance)
		{
			path = path.Replace('\\', '/').Trim('/');
			var type = systemTypeInstance == typeof(Object) ? null : systemTypeInstance;
			if (EngineHost.Assets.TryGetValue(path, out var builder))
			{
				var built = Cached(path, typeof(Object), () => { EngineHost.s_MakingAsset = true; try { return builder(); } finally { EngineHost.s_MakingAsset = false; } });
				return type == null || type.IsInstanceOfType(built) ? built : null;
			}
			var file = FindFile(path);
			type ??= TypeOf(file, path);
			if (type == null) return null;
			if (type.IsAssignableFrom(typeof(TextAsset)))
				return file == null ? null : Cached(path, typeof(TextAsset), () => new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) });
			return Cached(path, type, () => Placeholder(type, Path.GetFileName(path)));
		}

		public static Object[] LoadAll(string path)
		{
			path = path.Replace('\\', '/').Trim('/');
			var dir = FindEntry(path, true);
			if (dir == null) return new Object[0];
			return Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Path.GetRelativePath(dir, f).Replace('\\', '/'))
				.Select(rel => Load(path + "/" + rel.Substring(0, rel.Length - Path.GetExtension(rel).Length)))
				.Where(o => o != null).Distinct().ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
			foreach (var key in s_Cache.Where(p => ReferenceEquals(p.Value, assetToUnload)).Select(p => p.Key).ToList()) s_Cache.Remove(key);
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var op = new AsyncOperation();
			op.Complete();
			return op;
		}

		internal static void Reset() => s_Cache.Clear();

		static Object Cached(string path, Type type, Func<Object> make)
		{
			var key = (path.ToLowerInvariant(), type);
			if (!s_Cache.TryGetValue(key, out var o) || !o) s_Cache[key] = o = make();
			return o;
		}

		// The type an untyped Load gets: from the file's extension, else (no file) from the folder names the game uses.
		static Type TypeOf(string file, string path)
		{
			var ext = Path.GetExtension(file ?? "").ToLowerInvariant();
			if (file != null && s_TextExtensions.Contains(ext)) return typeof(TextAsset);
			if (ext == ".wav" || ext == ".mp3" || ext == ".ogg") return typeof(AudioClip);
			if (ext == ".prefab") return typeof(GameObject);
			if (ext == ".mat") return typeof(Material);
			// No file in a folder that exists holds text assets only (no art is shipped): a missing text asset is null.
			if (file == null && path.Contains('/') && FindEntry(path.Substring(0, path.LastIndexOf('/')), true) != null) return null;
			var p = path.ToLowerInvariant();
			if (p.StartsWith("sons/") || p.StartsWith("music/")) return typeof(AudioClip);
			if (p.Contains("prefab")) return typeof(GameObject);
			if (p.StartsWith("anims/") && Path.GetFileName(p).StartsWith("mat")) return typeof(Material);
			return typeof(Texture2D);
		}

		static Object Placeholder(Type type, string name)
		{
			Object o;
			if (type == typeof(GameObject))
			{
				EngineHost.s_MakingAsset = true;
				try { return new GameObject(name); }
				finally { EngineHost.s_MakingAsset = false; }
			}
			if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
			else if (type == typeof(Texture2D)) o = new Texture2D(64, 64);
			else
			{
				try { o = (Object)Activator.CreateInstance(type, true); }
				catch (MissingMethodException) { o = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type); }
				if (o is Material m) m.m_Asset = true;
				EngineHost.Register(o);
			}
			o.name = name;
			return o;
		}

		static string FindFile(string path) => FindEntry(path, false);

		// Walks the path below ResourcesRoot matching names without regard to case; the last segment of a file may
		// carry any extension.
		static string FindEntry(string path, bool directory)
		{
			var current = EngineHost.ResourcesRoot;
			if (!Directory.Exists(current)) return null;
			var parts = path.Split('/', StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < parts.Length; i++)
			{
				bool last = i == parts.Length - 1;
				if (last && !directory)
					return Directory.GetFiles(current).OrderBy(f => f, StringComparer.Ordinal).FirstOrDefault(f =>
						string.Equals(Path.GetFileName(f), parts[i], StringComparison.OrdinalIgnoreCase) ||
						string.Equals(Path.GetFileNameWithoutExtension(f), parts[i], StringComparison.OrdinalIgnoreCase));
				current = Directory.GetDirectories(current).FirstOrDefault(d => string.Equals(Path.GetFileName(d), parts[i], StringComparison.OrdinalIgnoreCase));
				if (current == null) return null;
			}
			return current;
		}
	}
}
