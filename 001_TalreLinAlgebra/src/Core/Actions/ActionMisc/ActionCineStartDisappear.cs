/*
 * Holds two one-shot cinema-screen actions on the current play scene's decor. The first calls
 * InitCine(true) and, in the Dream game, sets avatar visibility; it finishes immediately. The
 * second starts the screen's disappearance and can keep the queue waiting until the decor reports
 * the screen Invisible.
 */
using TalreLin.Algebra.Menus.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionCineStartAppear : ActionStandard.ActionBase
    {
        bool m_HideAvatar = true;

        public ActionCineStartAppear(bool _HideAvatar = true)
        {
            m_HideAvatar = _HideAvatar;
        }

        public override void StartAction()
        {
            ScPlayBase.m_CurrentScene.decor.InitCine(true);
            // In the Dream game the current scene must be a ScPlayHelp, or the cast throws.
            if (PrefMgr.m_Game == PrefMgr.Game.Dream)
            {
                ((ScPlayHelp)ScPlayBase.m_CurrentScene).m_MthDecorAvatar.m_ShowAvatar = !m_HideAvatar;
            }
        }

        public override bool DoAction()
        {
            // Returns false at once, so the action lasts a single tick.
            return false;
        }
    }

    public class ActionCineStartDisappear : ActionStandard.ActionBase
    {
        bool m_WaitForInvisible = false;

        public ActionCineStartDisappear(bool _WaitForInvisible = false)
        {
            m_WaitForInvisible = _WaitForInvisible;
        }

        public override void StartAction()
        {
            ScPlayBase.m_CurrentScene.decor.CineStartDisappearing();
            // Only when waiting is requested does DoAction keep running; otherwise the action ends
            // on its first tick.
            if (m_WaitForInvisible)
            {
                m_DoAction = true;
            }
            else
            {
                m_DoAction = false;
            }
        }

        bool m_DoAction;
        public override bool DoAction()
        {
            if (!m_DoAction)
                return false;

            // Polled each frame; the cast requires the current scene to be a ScPlayHelp while
            // waiting.
            if (((ScPlayHelp)ScPlayBase.m_CurrentScene).decor.m_CineState == MthDecor.CinemaScreenState.Invisible)
            {
                m_DoAction = false;
            }

            return true;
        }
    }
}
