/*
 * Chooses the Latin or non-Latin font according to TextManager's check of the language, then
 * assigns it to every given TextMesh or UI Text.
 */
using UnityEngine;
using UnityEngine.UI;
using TalreLin.Algebra.Localization;

namespace TalreLin.Algebra.Utilities
{
	public class FontUtility
	{
		public static void SetSystemFont(TextManager.Language currentLanguage, Font latinFont, Font nonLatinFont, params TextMesh [] meshes)
		{
			var font = TextManager.Instance.IsLatinLanguage(currentLanguage) ?
				latinFont : nonLatinFont;
			foreach(var m in meshes)
			{
				m.font = font;
				// The renderer material is swapped too, so the TextMesh draws with the new font's
				// texture.
				m.GetComponent<Renderer>().material = font.material;
			}
		}

		public static void SetSystemFont(TextManager.Language currentLanguage, Font latinFont, Font nonLatinFont, params Text[] texts)
		{
			var font = TextManager.Instance.IsLatinLanguage(currentLanguage) ?
				latinFont : nonLatinFont;
			foreach(var m in texts)
			{
				m.font = font;
			}
		}
	}
}
