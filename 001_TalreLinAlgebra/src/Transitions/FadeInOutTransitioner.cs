using UnityEngine;
using UnityEngine.SceneManagement;

namespace TalreLin.Algebra.Transitions
{
	/// <summary>
	/// Covers the screen with a texture: FadeOut brings it in, and the next scene load fades it away
	/// again. IsFadeCompleted tells when the screen is fully covered.
	/// </summary>
	public class FadeInOutTransitioner : MonoBehaviour
	{
		private const float fadeDuration = 0.5f;
		private const float fastFadeDuration = 0.2f;

		public Texture2D m_Texture;

		private float coverage;
		private float direction;
		private bool fastFading;

		private void OnEnable()
		{
			SceneManager.sceneLoaded += OnSceneLoaded;
		}

		private void OnDisable()
		{
			SceneManager.sceneLoaded -= OnSceneLoaded;
		}

		private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
		{
			direction = -1f;
		}

		public void SetDefaultTexture()
		{
			m_Texture = (Texture2D)Resources.Load("Images/Fx/black64");
		}

		public void SetTexture(Texture2D texture)
		{
			m_Texture = texture;
		}

		public void SetFastFading(bool fast)
		{
			fastFading = fast;
		}

		public void FadeOut()
		{
			direction = 1f;
		}

		public bool IsFadeCompleted()
		{
			return direction > 0f && coverage >= 1f;
		}

		private void Update()
		{
			coverage = Mathf.Clamp01(coverage + direction * Time.deltaTime / (fastFading ? fastFadeDuration : fadeDuration));
		}

		private void OnGUI()
		{
			if (coverage <= 0f || m_Texture == null)
				return;
			GUI.color = new Color(1f, 1f, 1f, coverage);
			GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), m_Texture);
			GUI.color = Color.white;
		}
	}
}
