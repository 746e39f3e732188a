/*
 * Eases a Vector2 by running two scalar ActionInterpolate children, one per axis, inside an
 * ActionParallel. Each child's callback writes its axis into m_Result, and this action's own
 * m_UpdateValue event fires after every tick.
 */
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
	public class ActionInterpolateVec : ActionBase
	{
		public event ActionInterpolateVec.Fct m_UpdateValue;

		public ActionInterpolateVec(Interpolation.Easing _fct, Vector2 _startV, Vector2 _endV, float _duration, ActionInterpolateVec.Fct _func = null)
		{
			this.m_StartValue = _startV;
			this.m_EndValue = _endV;
			this.m_Duration = _duration;
			this.m_InterpolType = _fct;
			this.m_UpdateValue = _func;
		}

		public override void StartAction()
		{
			this.m_DoAction = true;
			// A fresh parallel set is built on each StartAction, so restarting begins again from
			// the start value.
			this.m_ActP = new ActionParallel();
			ActionInterpolate ActInterX = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.x, this.m_EndValue.x, this.m_Duration, null);
			ActionInterpolate ActInterY = new ActionInterpolate(this.m_InterpolType, this.m_StartValue.y, this.m_EndValue.y, this.m_Duration, null);
			ActInterX.m_UpdateValue += delegate()
			{
				this.m_Result.x = ActInterX.GetValue();
			};
			ActInterY.m_UpdateValue += delegate()
			{
				this.m_Result.y = ActInterY.GetValue();
			};
			this.m_ActP.AddAction(ActInterX);
			this.m_ActP.AddAction(ActInterY);
			this.m_ActP.StartAction();
		}

		public override bool DoAction()
		{
			if (!this.m_DoAction)
			{
				this.EndAction();
				return false;
			}
			// Once the parallel reports false, one more tick still returns true. The tick after
			// that calls EndAction, which sets m_Result to the exact end value, and returns false.
			this.m_DoAction = this.m_ActP.DoAction();
			if (this.m_UpdateValue != null)
			{
				this.m_UpdateValue();
			}
			return true;
		}

		public Vector2 GetValue()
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

		private Vector2 m_Result = Vector2.zero;

		private Vector2 m_StartValue = Vector2.zero;

		private Vector2 m_EndValue = Vector2.zero;

		/// <summary>
		/// Set by StartAction; without it the first DoAction ends the action.
		/// </summary>
		private bool m_DoAction;

		private float m_Duration;

		private Interpolation.Easing m_InterpolType;

		private ActionParallel m_ActP;

		public delegate void Fct();
	}
}
