/*
 * Resets the board's drag, phantom and selection state, then puts the level controller into its
 * ActionRunning state and holds it there. DoAction keeps returning true until the mouse
 * controller's m_DoEmit flag is set or another action shows up in the action manager's list.
 * Card-zoom actions and every instance of this class are left out of that count. When either
 * condition holds, DoAction calls EndAction and returns false so the manager can drop the action.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Equations;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionCleanBoard : ActionBase
    {
        public bool m_DoAction;

        private float m_Duration;
        private float m_StartTime;

        public ActionCleanBoard()
        {

        }

        /// <summary>
        /// Clears both kinds of drag and takes every equation-line card out of phantom mode before
        /// switching state. With that, the board shows no leftover drag visuals while this action
        /// holds ActionRunning.
        /// </summary>
        public override void StartAction()
        {
            LevelController.instance.ruleManager.CleanCardDrag();
            LevelController.instance.ruleManager.CleanStateDrag();
            List<Card> list = LevelController.instance.GetEqtLine().GetEqCard();
            for( int i = 0; i < list.Count; ++i )
            {
                list[i].SetPhantom( false );
            }
            LevelController.instance.m_LCardInde.Clear();
            LevelController.instance.ActivateDplMgr( false );
            LevelController.instance.m_State = LevelController.State.ActionRunning;
            LevelController.instance.m_DplMgrMoveDone = false;
            LevelController.instance.countPassActionRunning = 0;
            m_DoAction = true;
            m_StartTime = UnityEngine.Time.time;
        }

        /// <summary>
        /// Both stop conditions are tested on every call. Once m_DoAction is false it never turns
        /// true again, so the action ends on the first call after either condition holds.
        /// </summary>
        public override bool DoAction()
        {
            bool l_Ret = true;
            if( LevelController.instance.mouseController.m_DoEmit )
            {
                m_DoAction = false;
            }

            // Example: if the manager holds this action, one ActionCardZoom and one other action,
            // CountAct returns 1 and the board action stops.
            if( CountAct() > 0 )
            {
                m_DoAction = false;
            }

            if( !m_DoAction )
            {
                EndAction();
                l_Ret = false;
            }

            return l_Ret;
        }

        /// <summary>
        /// Returns 0 when the list is empty or holds only card-zoom and clean-board actions.
        /// </summary>
        public int CountAct()
        {
            int nb = 0;
            for( int i = 0; i < LevelController.instance.root.actionManager.actions.Count; ++i )
            {
                if(	!( LevelController.instance.root.actionManager.actions[i] is ActionCard.ActionCardZoom ) &&
                    !( LevelController.instance.root.actionManager.actions[i] is ActionCleanBoard ) )
                {
                    ++nb;
                }
            }
            return nb;
        }

        public override void EndAction()
        {
        }
    }
}
