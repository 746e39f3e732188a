/*
 * Estimates slide speed from the last four positions, sampled at least 0.025 seconds apart.
 * SetStartingSlidePos must run first, because the four slots start null and the other methods read
 * them.
 */
using UnityEngine;

namespace TalreLin.Algebra.Utilities
{
    public class SliderUtility
    {
        public class SpeedInfo
        {
            public float Pos;
            public float Timer;

            public static float Delay = 0.025f;
        }

        public void SetStartingSlidePos(float _T)
        {
            for (int i = 0; i < m_Spif.Length; i++)
            {
                m_Spif[i] = new SpeedInfo() { Pos = _T, Timer = Time.time };
            }
        }

        public void AddSlidePos(float _T)
        {
            if (Time.time > (m_Spif[m_Spif.Length - 1].Timer + SpeedInfo.Delay))
            {
                for (int i = 0; i < m_Spif.Length - 1; i++)
                {
                    m_Spif[i].Pos = m_Spif[i + 1].Pos;
                    m_Spif[i].Timer = m_Spif[i + 1].Timer;
                }
                m_Spif[m_Spif.Length - 1].Pos = _T;
                m_Spif[m_Spif.Length - 1].Timer = Time.time;
            }
        }

        public float ComputeSpeed()
        {
            float deltaTime = m_Spif[m_Spif.Length - 1].Timer - m_Spif[0].Timer;
            if (deltaTime == 0)
            {
                return 0;
            }
            // Speed is (newest - oldest) / elapsed time, scaled to one fixed step: 30 units over
            // 0.075 s with a 0.02 s fixed step gives 8. Right after SetStartingSlidePos all timers
            // match, so 0 is returned.
            return ((m_Spif[m_Spif.Length - 1].Pos - m_Spif[0].Pos) / deltaTime) * Time.fixedDeltaTime;
        }


        private SpeedInfo[] m_Spif = new SpeedInfo[4];
    }
}
