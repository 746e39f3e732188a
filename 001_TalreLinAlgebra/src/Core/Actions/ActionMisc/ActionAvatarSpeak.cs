/*
 * Shows a text on the avatar's speech bubble through the MthDecorAvatar singleton and keeps the
 * action alive for a set time. When waiting for the text end, the bubble gets an infinite display
 * time, and EndAction hides it once m_ShowTime seconds have passed. Otherwise the bubble receives
 * m_ShowTime itself and the action finishes on its first DoAction.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAvatarSpeak : ActionBase
    {
        bool m_DoAction = true;        
        bool m_WaitForTextEnd = true;
        string m_Text = "";
        float m_ShowTime = 1;
        bool m_ShowAvatar = true;
        
        float m_BorderSize = 5;

        float m_StartTime = 0;

        float m_DecalX = 0;
        float m_DecalY = 0;
        int m_FontSize = 3;

        public ActionAvatarSpeak(string _text, float _timeShow,
            float _DecalX = 0, float _DecalY = 0, int _fontSize = 3,
            bool _WaitForTextEnd = true, float _borderSize = 5, bool _showAvatar = true)
        {
            m_ShowTime = _timeShow;
            m_Text = _text;
            m_WaitForTextEnd = _WaitForTextEnd;
            m_DecalX = _DecalX;
            m_DecalY = _DecalY;
            m_FontSize = _fontSize;
            m_BorderSize = _borderSize;
            m_ShowAvatar = _showAvatar;

            // When not waiting, the flag starts false, so the first DoAction ends the action and
            // the bubble expires on its own timer.
            if(m_WaitForTextEnd)
                m_DoAction = true;
            else m_DoAction = false;
        }

        public override void StartAction()
        {
            MthDecorAvatar.GetInstance().m_ShowAvatar = m_ShowAvatar;
            if (m_WaitForTextEnd)
                MthDecorAvatar.GetInstance().SetText(m_Text, float.PositiveInfinity, m_DecalX, m_DecalY, m_FontSize, true, m_BorderSize);
            else MthDecorAvatar.GetInstance().SetText(m_Text, m_ShowTime, m_DecalX, m_DecalY, m_FontSize, true, m_BorderSize);
            // Start time for the elapsed-time check in DoAction.
            m_StartTime = Time.time;
        }

        public override bool DoAction()
        {
            if (m_DoAction == false)
            {
                EndAction();
                return false;
            }

            // Once more than m_ShowTime seconds have passed, the flag drops and the next call ends
            // the action. For example, with m_ShowTime 2 the action ends on the first frame after
            // 2 s.
            if (Time.time - m_StartTime > m_ShowTime)
                m_DoAction = false;

            return true;
        }

        public override void EndAction()
        {
            // Hides the bubble only in the waiting case, where StartAction gave it an infinite
            // time.
            if (m_WaitForTextEnd)
                MthDecorAvatar.GetInstance().HideText();
        }
    }
}
