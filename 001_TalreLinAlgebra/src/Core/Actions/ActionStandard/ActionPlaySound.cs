/*
 * Plays a named 2D sound through AudioManager once a delay in fixed time has passed, and finishes
 * on the tick it plays. The returned AudioSource is kept so EndAction can stop it.
 */
using TalreLin.Algebra.Audio;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionPlaySound : ActionBase
	{
		public ActionPlaySound(string _SoundName, float _Volume = 1f, float _WaitLength = 0f)
		{
			this.m_SoundName = _SoundName;
			this.m_WaitLength = _WaitLength;
			this.m_Volume = _Volume;
		}

		public static ActionPlaySound CreatePlaySoundDefault(string _SoundName)
		{
			return new ActionPlaySound(_SoundName, 1f, 0f);
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.fixedTime;
		}

		public override bool DoAction()
		{
			// Strict comparison: with no delay, the sound plays on the first fixed step after the
			// one where StartAction ran.
			if (Time.fixedTime > this.m_StartTime + this.m_WaitLength)
			{
				this.m_SoundSource = AudioManager.PlayClip2D(this.m_SoundName, this.m_Volume);
				return false;
			}
			return true;
		}

		public override void EndAction()
		{
			if (this.m_SoundSource != null)
			{
				this.m_SoundSource.Stop();
			}
		}

		private float m_StartTime;

		public readonly float m_WaitLength;

		public readonly string m_SoundName;

		public readonly float m_Volume;

		public AudioSource m_SoundSource;
	}
}
