using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    /// <summary>
    /// This action will Activate the DPL Manager (The ingame configuration manager for actions)
    /// </summary>
    public class ActionActiveDplMgr : ActionBase {

        public ActionActiveDplMgr()
	    {
	    }
        /// <summary>
        /// Activate the Level controller IG Dpl Manager
        /// </summary>
	    public override void StartAction() {
            // Passes false to the activation call; the action then ends on its first DoAction.
            LevelController.instance.ActivateDplMgr(false);
	    }
	    public override bool DoAction() {
	        return false;
	    }
    }
}
