using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	/// <summary>
	/// Spins a particle emitter around a screen point in a widening spiral for a set time, then
	/// stops it.
	/// </summary>
	public class ActionParticleWizz : ActionStandard.ActionBase
	{
		private GameObject m_Emitter; //Object used to hold a particle emitter
		private float m_HowLong; //In seconds
		private float m_StartTime;

		//The positional updates take place in polar coordinates
		private Vector3 m_Center; //3D Pos for the center of emitter's halo
		private float m_Radius;
		private float m_Theta;

		/* Public constructors */

		public ActionParticleWizz(GameObject _Emitter, float _HowLong, Vector2 _Center)
		{
			m_Emitter = _Emitter;
			m_HowLong = _HowLong;

			//Converting to 2d coordinate system
			m_Center.x = ((_Center.x - ScreenManager.ScreenStandardCached.width/2) * 11.4f/ScreenManager.ScreenStandardCached.width) * Screen.width/Screen.height;
			m_Center.y = -((_Center.y - ScreenManager.ScreenStandardCached.height / 2) * 11.4f/ScreenManager.ScreenStandardCached.height);
			m_Center.z = 0;

			// Starts at -120 degrees on a 0.75-unit radius.
			m_Theta = -Mathf.PI * 2.0f / 3.0f;
			m_Radius = 0.75f;
		}

		public override void StartAction()
		{
			// The emitter is placed on the spiral at once so the first frame does not start at its
			// old position.
			m_StartTime = Time.time;

			Vector3 cur_pos = m_Center;
			cur_pos.x += m_Radius * Mathf.Cos(m_Theta);
			cur_pos.y += m_Radius * Mathf.Sin(m_Theta);

			m_Emitter.transform.localPosition = cur_pos;
		}

		public override bool DoAction()
		{
			//Checking for done
			if (Time.time > m_StartTime + m_HowLong) {
				EndAction();
				return false;
			}

			//Updating polar position
			m_Theta += Time.deltaTime * Mathf.PI * 5.0f;
			m_Radius += 0.1f * Time.deltaTime;

			var emitterPs = m_Emitter.GetComponent<ParticleSystem>();
			// Play is started here rather than in StartAction and only if not already playing, so
			// an emitter already running is not restarted.
			if (!emitterPs.isPlaying) {
				emitterPs.Play();
			}

			//Converting to 2d coordinate system
			Vector3 cur_pos = m_Center;
			cur_pos.x += m_Radius * Mathf.Cos(m_Theta);
			cur_pos.y += m_Radius * Mathf.Sin(m_Theta);

			m_Emitter.transform.localPosition = cur_pos;

			return true;
		}

		public override void EndAction()
		{
			m_Emitter.GetComponent<ParticleSystem>().Stop();
		}
	}
}
