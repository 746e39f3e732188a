/*
 * Destroys or respawns a card when the player either clicks it or swipes diagonally across it
 * quickly. CanExecute accepts any card and remembers it. ExecuteDragEnd acts only on a diagonal
 * swipe that meets the swipe timing, then refreshes the board.
 */
using UnityEngine;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleNinja : RlRuleBase
    {
        public Card m_Card;

        #region Utils

        /// <summary>
        /// Every non-null card qualifies, so this rule relies on its position in the rule order to
        /// avoid taking over other gestures.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if(_Card != null)
            {
                m_Card = _Card;
                return true;
            }

            return false;
        }


        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if(m_Card == null)
            {
                return false;
            }

            // Both the swipe timing and the diagonal direction must hold; a plain drag is left to
            // other rules.
            if(!MouseController.HasSwipeTiming(_Evt))
            {
                return false;
            }

            if(MouseController.m_SwipeType != MouseController.SwipeType.Diagonal)
            {
                return false;
            }

            ExecuteClic(_Evt, m_Card);

            StartAction(new ActionRefreshBoard());
            return true;
        }

        /// <summary>
        /// The click path and the swipe path both end in DestroyOrRespawn on the card.
        /// </summary>
        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            DestroyOrRespawn(_Card);
        }

        #endregion
    }
}
