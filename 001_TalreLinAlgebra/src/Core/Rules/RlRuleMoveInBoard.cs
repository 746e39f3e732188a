/*
 * Moves a card freely within the board half it started on, the left or the right. If the card
 * belongs to a bracketed bubble, a drop pulls it out of the bubble onto the board, centred on the
 * pointer. Otherwise the drop only repositions the card. Both paths end with a short wait, a board
 * refresh and a sound.
 */
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleMoveInBoard : RlRuleBase
    {
        public Card m_CardStart;
        /// <summary>
        /// Records which board half CanExecute found the card on, so ExecuteDragEnd can insist that
        /// the drop stays on that half.
        /// </summary>
        private bool m_IsOnLeftBoard;

        #region Utils
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
                return false;

            if (LevelFunc.CardIsOnLeftBoard(_Card))
            {
                m_IsOnLeftBoard = true;
                return true;
            }
            else if (LevelFunc.CardIsOnRightBoard(_Card))
            {
                m_IsOnLeftBoard = false;
                return true;
            }
            return false;
        }

        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            m_CardStart = _Card;
        }

        /// <summary>
        /// Returns false so this rule never offers a target during the drag; it only acts on
        /// release.
        /// </summary>
        public override bool ExecuteDragMoveFirstPass(MouseController.Evt _Evt, ref RlRuleBase.TargetInfo _TargetInfo)
        {
            return false;
        }

        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            Vector2 pos = _Evt.m_Pos;

            // The phantom flag is cleared before any check, so even a refused drop leaves the card
            // shown normally.
            m_CardStart.m_IsPhantom = false;

            if(m_IsOnLeftBoard)
            {
                if(!LevelController.instance.board.IsInBoardLeft(pos))
                {
                    return false;
                }
            }
            else
            {
                if(!LevelController.instance.board.IsInBoardRight(pos))
                {
                    return false;
                }
            }

            ActionSerie AS = new ActionSerie();

            CardFuncBracket.Bracket bracket = LevelFunc.GetCardBubbleBracket(m_CardStart);
            if (bracket != null)
            {
                // A card inside a product within the bubble is replaced by that whole product, so
                // the product leaves the bubble as one piece.
                if (m_CardStart.parent != bracket.m_Mcga && m_CardStart.parent is CardGroupMult)
                {
                    m_CardStart = m_CardStart.parent;
                }

                // Refuses armored or absorbing brackets, cards still nested in a product, and
                // bubbles whose group holds only this one term.
                if (bracket.IsArmored() || CardFuncBracket.GetInstance().GetAbsorbingBracket() == bracket || LevelFunc.IsCardInsideMultGroupRecursive(m_CardStart) || bracket.m_Mcga.m_LEqtGroupElt.Count == 1)
                {
                    return false;
                }

                LevelController.AddAMove();
                // The side is read before RemoveChild, while the card is still attached to the
                // board.
                bool _BoardIsLeftSideIt = LevelFunc.CardIsOnLeftBoard(m_CardStart);
                bracket.m_Mcga.RemoveChild(m_CardStart);

                Vector2 PosInBoard;
                // Offsets by half the card's size so the card ends up centred on the release
                // point.
                PosInBoard.x = pos.x - m_CardStart.m_WG2.width / 2.0f;
                PosInBoard.y = pos.y - m_CardStart.m_WG2.height / 2.0f;

                ActionCardAddToBoard _ActionAdd = new ActionCardAddToBoard(m_CardStart, PosInBoard, _BoardIsLeftSideIt);
                AS.AddAction(_ActionAdd);
            }
            else
            {
                // A plain card that is a factor of a product may not be moved out of it here.
                if (m_CardStart.parent != null && m_CardStart.parent is CardGroupMult)
                {
                    return false;
                }

                m_CardStart.MoveToCoordinates(pos);
            }

            DebugManager.RecordLastMovedCardPosition(m_CardStart);
            // The short wait before the refresh lets the add or move settle before the board is
            // laid out again.
            AS.AddAction(new ActionWait(0.02f));
            AS.AddAction(new ActionRefreshBoard());
            StartAction(AS);

            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_M_MoveInBoard"));
            return true;
        }

        /// <summary>
        /// Clears the phantom flag on the dragged card when the drag is cancelled; this assumes
        /// ExecuteDragStart has already set m_CardStart.
        /// </summary>
        public override void Abort()
        {
            base.Abort();
            m_CardStart.m_IsPhantom = false;
        }

        #endregion
    }
}
