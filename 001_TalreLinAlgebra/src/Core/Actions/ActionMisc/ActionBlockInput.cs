/*
 * Keeps a static count of input-blocking requests; IsBlockedInput is true while the count is above
 * zero. Each instance adds one to the count when it is constructed. With m_DoBlock false, as the
 * constructor sets it, the instance's DoAction removes that one and returns false. An instance
 * therefore blocks input from its creation until the action queue first runs it. Every change is
 * reported to DebugManager under the instance's name plus a sequence number.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.Algebra.App;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionBlockInput : ActionStandard.ActionBase
    {
        static Logger m_Logger = LogManager.getLogger(typeof(ActionBlockInput), Level.Error);
        /// <summary>
        /// Shared by all instances; zero means input is free.
        /// </summary>
        static private int m_ActiveBlockInputCount = 0;

        static private int m_DebugNextID = 1;
        private readonly int m_DebugID;
        private readonly string m_Name;

        public readonly bool m_DoBlock;

        public ActionBlockInput(string _Name)
        {
            // The sequence number only makes names and log lines unique per instance.
            m_DebugID = m_DebugNextID++;
            m_Name = _Name + "-" + m_DebugID.ToString();

            m_ActiveBlockInputCount++;
            NotifyBlockInput();

            m_Logger.Debug("ActionBlockInput create {0}: {1}", m_DebugID, m_ActiveBlockInputCount);

            m_DoBlock = false; //All The time we block input: Max 1 mandatory action!
        }

        public override bool DoAction()
        {
            m_Logger.Debug("ActionBlockInput DoAction Start {0}: {1} Block? {2}", m_DebugID, m_ActiveBlockInputCount, m_DoBlock);

            if (m_DoBlock)
            {
                m_ActiveBlockInputCount++;
                NotifyBlockInput();
            }
            else
            {
                m_ActiveBlockInputCount--;
                NotifyBlockInput();

                if (m_ActiveBlockInputCount < 0)
                {
                    m_Logger.Error("Invalid BlockInput count = {0}", m_ActiveBlockInputCount);
                }
                // A count below zero is logged and clamped to 0. This happens, for example, when
                // ForceUnblockInput resets the count while instances are still pending and one of
                // them then decrements.
                m_ActiveBlockInputCount = Mathf.Max(m_ActiveBlockInputCount, 0);
            }
            
            // Always returns false, so each instance runs exactly once.
            return false;
        }

        static public bool IsBlockedInput()
        {
            return m_ActiveBlockInputCount > 0;
        }

        static public bool IsUnblockedInput()
        {
            return m_ActiveBlockInputCount == 0;
        }

        /// <summary>
        /// Resets the count to zero regardless of how many instances are still pending.
        /// </summary>
        static public void ForceUnblockInput()
        {
            if (m_ActiveBlockInputCount != 0)
            {
                m_ActiveBlockInputCount = 0;
            }
        }

        /// <summary>
        /// Sets the count to 1 only when it is zero, leaving a higher count unchanged.
        /// </summary>
        static public void ForceBlockInput()
        {
            if (m_ActiveBlockInputCount == 0)
            {
                m_ActiveBlockInputCount = 1;
            }
        }
        
        void NotifyBlockInput()
        {
            DebugManager.NotifyBlockInput(IsBlockedInput(), m_Name);
        }
    }
}
