namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    /// <summary>
    /// Empty action that will wait doing nothing for _Length (seconds) 
    /// </summary>
    public class ActionWait : ActionBase {
        public float m_StartTime;
        public float m_WaitLength;
        public ActionWait()
        {
        }
        /// <summary>
        /// Create action that will wait _Length seconds
        /// </summary>
        public ActionWait(float _Length)
        {
            m_WaitLength = _Length;
        }
        /// <summary>
        /// Initialize time of start
        /// </summary>
	public override void StartAction(){
        // Uses fixedTime, not Time.time, so the wait follows the fixed timestep clock.
        m_StartTime = UnityEngine.Time.fixedTime;
	}
    /// <summary>
    /// See if we should still go on or not
    /// </summary>
        public override bool DoAction()
        {
            if (UnityEngine.Time.fixedTime > m_StartTime + m_WaitLength)
            {
                return false;
            }
            
            return true;
        }

        public override bool OnGUI()
        {
            if (UnityEngine.Time.fixedTime > m_StartTime + m_WaitLength)
            {
                return false;
            }
            
            return true;
        }
        /// <summary>
        /// If called, action will be cut short
        /// </summary>
        public override void ToTheEnd()
		{
			// With length 0 the next check ends the wait once fixedTime passes the start time.
			m_WaitLength = 0;
		}
	}
}
