using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Rules
{
	/// <summary>
	/// The snap effect: while shown, m_Tex is drawn as a band from the dragged card (SetPos's from) to the snap
	/// target (to), both in standard space. GetInstance finds the one instanced from the prefab, or makes one.
	/// </summary>
	public class FxSnap : MonoBehaviour
	{
		private static FxSnap m_Instance;

		public Texture2D m_Tex;

		public float m_Width = 20f;

		private Vector2 m_To;

		private Vector2 m_From;

		public static FxSnap GetInstance()
		{
			if (m_Instance == null)
				m_Instance = FindObjectOfType<FxSnap>();
			if (m_Instance == null)
				m_Instance = new GameObject("FxSnap").AddComponent<FxSnap>();
			return m_Instance;
		}

		public void ShowFx(bool _Show)
		{
			gameObject.SetActive(_Show);
		}

		public void SetPos(Vector2 _To, Vector2 _From)
		{
			m_To = _To;
			m_From = _From;
		}

		public void DrawGUI()
		{
			if (!gameObject.activeSelf || m_Tex == null)
				return;
			Vector2 d = m_To - m_From;
			Rect r = GUIUtility.AdaptToScreenRect(new Rect(m_From.x, m_From.y - m_Width / 2f, d.magnitude, m_Width), false);
			Matrix4x4 matrix = GUI.matrix;
			UnityEngine.GUIUtility.RotateAroundPivot(Mathf.Atan2(d.y, d.x) * 180f / Mathf.PI, new Vector2(r.x, r.center.y));
			GUI.DrawTexture(r, m_Tex);
			GUI.matrix = matrix;
		}
	}
}
