using UnityEngine;

using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionCosmetic;
using TalreLin.Algebra.Core.Actions.ActionPlayer;
using TalreLin.Algebra.Core.Actions.ActionConstraints;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Units;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Animations.PieceOps.Opers;
using TalreLin.Algebra.Particles;
using TalreLin.Algebra.Core.Equations.Transformation;
using TalreLin.Algebra.Core.Signals;
using TalreLin.Algebra.Engines.ScoreSystem;
using TalreLin.Algebra.Core.Tools;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Piles;
using TalreLin.Algebra.Piles.Slots;
using TalreLin.Algebra.Engines.Statistics;
using TalreLin.Algebra.Engines.Play;
using TalreLin.Algebra.States;
using TalreLin.Algebra.Thumbnails;
using System;


namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionRefreshBoard : ActionBase
    {
        public ActionRefreshBoard()
        {
        }

        /// <summary>
        /// The move flag is cleared before anything else, whatever the pointer is doing.
        /// </summary>
        public override void StartAction()
        {
            LevelController.instance.ActivateDplMgr(false);
            LevelController.instance.m_DplMgrMoveDone = false;

            // During a drag start, move or end, the level state and pass counter are left as they
            // are, so an ongoing drag is not switched into the action-running state.
            if (LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragStart || LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragMove || LevelController.instance.root.mouseController.m_CurrentEvt.m_Type == MouseController.Type.DragEnd)
            {

            }
            else
            {
                LevelController.instance.countPassActionRunning = 0;
                LevelController.instance.m_State = LevelController.State.ActionRunning;
            }
        }


        public override bool DoAction()
        {
            // Returns false on the first call, so the step ends after its start-up work.
            return false;
        }

        public override void EndAction()
        {
        }
    }
}
