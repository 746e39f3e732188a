/*
 * Hands control back from DplMgr to the level's action loop. StartAction switches DplMgr off and
 * clears m_DplMgrMoveDone. Then, unless the current mouse event is part of a drag, it resets
 * countPassActionRunning and sets the level state to ActionRunning. DoAction returns false at
 * once, so all the work happens in StartAction.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Menus.Levels;
using System;


namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionRefreshBoard : ActionBase
    {
        public ActionRefreshBoard()
        {
        }

        public override void StartAction()
        {
            LevelController.instance.ActivateDplMgr(false);
            LevelController.instance.m_DplMgrMoveDone = false;

            // During a drag start, move or end, the level state and counter are left as they are,
            // and only the DplMgr reset above applies.
            if (LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart || LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove || LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
            {

            }
            else
            {
                LevelController.instance.countPassActionRunning = 0;
                LevelController.instance.m_State = LevelController.State.ActionRunning;
            }
        }


        /// <summary>
        /// Returns false on the first call, because nothing needs to run per frame.
        /// </summary>
        public override bool DoAction()
        {
            return false;
        }

        public override void EndAction()
        {
        }
    }
}
