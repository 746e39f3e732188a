/*
 * Eases a float from a start value to an end value over a duration measured in Time.time. It
 * stores the current value for GetValue and raises the m_UpdateValue event after each change. The
 * last tick snaps to the exact end value through EndAction.
 */
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionInterpolate : ActionBase
	{
		public event ActionInterpolate.Fct m_UpdateValue;

		public ActionInterpolate(Interpolation.Easing _fct, float _startV, float _endV, float _duration, ActionInterpolate.Fct _func = null)
		{
			this.m_StartValue = _startV;
			this.m_EndValue = _endV;
			this.m_Duration = _duration;
			this.m_InterpolType = _fct;
			this.m_UpdateValue = _func;
		}

		public override void StartAction()
		{
			this.m_StartTime = Time.time;
		}

		public override bool DoAction()
		{
			float num = Time.time - this.m_StartTime;
			if (num >= this.m_Duration)
			{
				this.EndAction();
				return false;
			}
			// The easing gets the elapsed time, a zero base, the total change and the duration;
			// the start value is added back afterwards.
			this.m_Result = this.m_StartValue + Interpolation.Interpol(this.m_InterpolType, num, 0f, this.m_EndValue - this.m_StartValue, this.m_Duration);
			if (this.m_UpdateValue != null)
			{
				this.m_UpdateValue();
			}
			return true;
		}

		public float GetValue()
		{
			return this.m_Result;
		}

		public override void EndAction()
		{
			this.m_Result = this.m_EndValue;
			if (this.m_UpdateValue != null)
			{
				this.m_UpdateValue();
			}
		}

		private float m_Result;

		private float m_Duration;

		private float m_StartTime;

		private float m_StartValue;

		private float m_EndValue;

		private Interpolation.Easing m_InterpolType;

		public delegate void Fct();
	}
}
