using UnityEngine;

namespace TalreLin.Algebra.Menus.Learn
{
	/// <summary>
	/// The background plane that cracks from a point: shown from StartCrack, m_Progress going 0 to 1 over the
	/// duration, hidden again by StopCrack.
	/// </summary>
	public class FxCrack : MonoBehaviour
	{
		public Vector2 m_Center;

		public Rect m_Area;

		public float m_Progress;

		private float m_Duration;

		private float m_StartTime = -1f;

		public void StartCrack(Vector2 _Center, Rect _Area, float _Duration)
		{
			m_Center = _Center;
			m_Area = _Area;
			m_Duration = _Duration;
			m_StartTime = Time.time;
			m_Progress = 0f;
			GetComponent<Renderer>().enabled = true;
		}

		public void StopCrack()
		{
			m_StartTime = -1f;
			m_Progress = 0f;
			GetComponent<Renderer>().enabled = false;
		}

		public void Update()
		{
			if (m_StartTime >= 0f)
				m_Progress = Mathf.Clamp01((Time.time - m_StartTime) / m_Duration);
		}
	}
}
