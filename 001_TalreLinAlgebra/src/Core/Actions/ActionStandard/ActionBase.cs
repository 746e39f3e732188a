using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionStandard
{
    //
    // Summary:
    //     ActionBase.
    public class ActionBase
    {

        //
        // Summary:
        //     Starting the action.
        public virtual void StartAction()
        {
        }

        //
        // Summary:
        //     Updating the action.
        //
        // Returns:
        //     Should returns false until the action is completed.
        public virtual bool DoAction()
        {
            // The base action finishes immediately, so an action that does not override this lasts
            // zero frames.
            return false;
        }

        //
        // Summary:
        //     GUI Update.
        //
        // Returns:
        //     Should returns false until the action is completed.
        public virtual bool OnGUI()
        {
            // The base GUI step reports completion, so subclasses without GUI drawing do not block
            // the action.
            return true;
        }

        //
        // Summary:
        //     End the action.
        public virtual void EndAction()
        {
        }

        /// <summary>
        /// Does nothing in the base class. Subclasses can override it to jump to the action's final
        /// state.
        /// </summary>
        public virtual void ToTheEnd()
        {
        }
    }
}
