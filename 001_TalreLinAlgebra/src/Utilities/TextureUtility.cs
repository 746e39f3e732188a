using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
	public static class TextureUtility
	{
		public enum DoUponMissing
		{
			LOG_ERROR,
			JUST_WARN,
			IGNORE
		}

		/// <summary>
		/// Loads the texture at a Resources path; a missing one leaves null and is reported as asked.
		/// </summary>
		public static void LoadFromBytes(ref Texture2D _Tex, string _Path, DoUponMissing _DoUponMissing = DoUponMissing.LOG_ERROR)
		{
			_Tex = Resources.Load(_Path) as Texture2D;
			if (_Tex == null && _DoUponMissing == DoUponMissing.LOG_ERROR)
				Debug.LogError("Texture not found: " + _Path);
			else if (_Tex == null && _DoUponMissing == DoUponMissing.JUST_WARN)
				Debug.LogWarning("Texture not found: " + _Path);
		}

		public static void DestroyTex(ref Texture2D _Tex)
		{
			if (_Tex != null)
				Resources.UnloadAsset(_Tex);
			_Tex = null;
		}
	}
}
