// Stand-in for UnityEngine's yield instructions, Coroutine and AsyncOperation (Unity engine, not served here); the
// runner is in Engine.cs.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
		internal MonoBehaviour m_Owner;
		internal bool m_Done;
		internal object m_Wait;
		internal int m_Frame;
		internal double m_Until;
	}

	/// <summary>
	/// Unlike Unity's AsyncOperation, this stub has no progress, priority or allowSceneActivation.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		Action<AsyncOperation> m_Completed;
		public bool isDone { get; private set; }
		public event Action<AsyncOperation> completed
		{
			add { if (isDone) value(this); else m_Completed += value; }
			remove => m_Completed -= value;
		}
		internal void Complete()
		{
			isDone = true;
			var handlers = m_Completed;
			m_Completed = null;
			handlers?.Invoke(this);
		}
	}
}
