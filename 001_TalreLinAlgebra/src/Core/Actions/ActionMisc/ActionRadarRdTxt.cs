/*
 * A card action with no behavior of its own: StartAction and EndAction are empty, and DoAction and
 * OnGUI return true on every call without touching any state.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionRadarRdTxt : ActionCardBase
    {
        public Texture2D m_TexRadar = null;

        public ActionRadarRdTxt()
        {
        }

        public override void StartAction()
        {
        }

        /// <summary>
        /// Never returns false, unlike the finishing path of the other actions here, so it never
        /// reports itself done.
        /// </summary>
        public override bool DoAction()
        {
            return true;
        }

        public override bool OnGUI()
        {
            return true;
        }

        public override void EndAction()
        {
        }
    }
}
