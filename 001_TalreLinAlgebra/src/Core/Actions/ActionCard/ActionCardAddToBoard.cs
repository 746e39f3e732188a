/*
 * Adds a card to one side of the equation line at a given position, completing in a single
 * DoAction call. The side is chosen by the constructor flag, and the line is fetched fresh from
 * LevelController on each call.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    //Le card sur un coté(gauche/droite) il l'ajoute à un CardGroupMult sur se coté
    public class ActionCardAddToBoard:ActionCardBase
    {
        public Vector2 m_Where = new Vector2();
        public bool m_IsLeftBoard = true;


        //use this to add a card on the left or right side
        public ActionCardAddToBoard(Card _Card, Vector2 _Where, bool _OnLeftSide)
        {
            SetCard(_Card);
            m_Where = _Where;
            m_IsLeftBoard = _OnLeftSide;
        }

        public override void StartAction()
        {

        }

        private void AddToSide(Card _Card,Card _Side)
        {
            // Only a CardGroupAdd side receives the card; any other side leaves the card out of
            // the board, with just its local position changed.
            if (_Side is CardGroupAdd)
            {
                ((CardGroupAdd)_Side).Add(_Card);
                // After the add, the global position is copied from the local one set in DoAction.
                _Card.m_WG2 = _Card.m_WL2;
            }
        }

        public override bool DoAction()
        {
            CardLine EquationLine=LevelController.instance.GetEqtLine();

            // The position is written before the add, so it is already in place when the side
            // takes the card.
            m_Card.m_WL2.x = m_Where.x;

            m_Card.m_WL2.y = m_Where.y;
			if(m_IsLeftBoard)
            {
                AddToSide(m_Card, EquationLine.m_LeftSide);
            }
			else
            {
                AddToSide(m_Card, EquationLine.m_RightSide);
            }
            // Always false: the work is done in one step.
            return false;
        }
    }
}
