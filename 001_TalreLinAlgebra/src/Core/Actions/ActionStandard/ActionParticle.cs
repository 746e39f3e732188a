/*
 * Moves a particle emitter to a screen point, plays it for a set number of seconds of Time.time,
 * then stops it in EndAction.
 */
using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionParticle : ActionBase
	{
		public ActionParticle(GameObject _Emitter, float _HowLong, Vector2 _Center)
		{
			this.m_Emitter = _Emitter;
			this.m_HowLong = _HowLong;
			// Maps a point in standard-screen pixels to local coordinates centred on the screen.
			// The standard centre gives 0 and the right edge gives 5.7 times the current aspect
			// ratio. The y axis is flipped, so the top edge gives 5.7.
			this.m_Center.x = (_Center.x - (float)ScreenManager.ScreenStandardCached.width / 2f) * 11.4f / (float)ScreenManager.ScreenStandardCached.width * (float)Screen.width / (float)Screen.height;
			this.m_Center.y = -(_Center.y - (float)ScreenManager.ScreenStandardCached.height / 2f) * 11.4f / (float)ScreenManager.ScreenStandardCached.height;
			this.m_Center.z = 0f;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
			this.m_Emitter.transform.localPosition = this.m_Center;
			ParticleSystem component = this.m_Emitter.GetComponent<ParticleSystem>();
			// Playback only starts if it isn't already running, so an emitter that is already
			// playing is just moved.
			if (!component.isPlaying)
			{
				component.Play();
			}
		}

		public override bool DoAction()
		{
			if (Time.time > this.m_StartTime + this.m_HowLong)
			{
				this.EndAction();
				return false;
			}
			return true;
		}

		public override void EndAction()
		{
			GameObject emitter = this.m_Emitter;
			ParticleSystem component = emitter.GetComponent<ParticleSystem>();
			component.Stop();
		}

		private GameObject m_Emitter;

		private float m_HowLong;

		private float m_StartTime;

		private Vector3 m_Center;
	}
}
