using UnityEngine;

namespace TalreLin.Algebra.Core.Modes
{
	/// <summary>
	/// Level clock: time since StartTimer, now or as of the last UpdateTime. m_TimeMax is the level's time
	/// budget in seconds.
	/// </summary>
	public class Timer
	{
		public int m_TimeMax;

		private float m_StartTime;

		private float m_LastUpdatedTime;

		public void StartTimer()
		{
			m_StartTime = m_LastUpdatedTime = Time.time;
		}

		public void UpdateTime()
		{
			m_LastUpdatedTime = Time.time;
		}

		public float GetCurrentTimeSinceStart()
		{
			return Time.time - m_StartTime;
		}

		public float GetLastUpdatedTimeSinceStart()
		{
			return m_LastUpdatedTime - m_StartTime;
		}
	}
}
