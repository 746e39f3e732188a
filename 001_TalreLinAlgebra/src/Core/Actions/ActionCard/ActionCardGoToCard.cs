/*
 * ActionCardGoToCard moves a card's local position and zoom in a straight line from where they
 * were at StartAction to another card's global position and zoom. Its 0..1 factor advances so that
 * the speed stays roughly constant over the distance. ActionCardIndeGoToCard is a series wrapping
 * it: it registers the moving card as independent, hides the goal card, runs the move, shows the
 * goal again and takes the mover off the independent list.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardGoToCard : ActionCardBase
    {
        public Card m_CardGoal = null;
        public Vector2 m_PosToGo = new Vector2();
        public Vector2 m_ZoomToGo = new Vector2();

        public Vector2 m_PosStart = new Vector2();
        public Vector2 m_ZoomStart = new Vector2();
        public float m_TimeStart = 0.0f;
        public float m_Speed = 0.0f;
        public float m_FactT = 0.0f;

        public bool m_DoAction = false;

        public ActionCardGoToCard(Card _Card, Card _CardGoal, float _Speed)
        {
            // With a null card, only a log is written and m_DoAction stays false, so every later
            // call returns at once.
            if (_Card == null)
            {
                Debug.Log("ActionCardZoom Card is Null");
            }
            else
            {
                SetCard(_Card);
                m_CardGoal = _CardGoal;
                m_Speed = _Speed;
                m_DoAction = true;
            }
        }

        public override void StartAction()
        {
            if (m_Card == null)
                return;

            // The start values are captured when the action starts, not at construction, so they
            // reflect where the card is at that moment.
            m_TimeStart = Time.time;
            m_ZoomStart = m_Card.m_ZL2;
            m_PosStart.x = m_Card.m_WL2.x;
            m_PosStart.y = m_Card.m_WL2.y;
            m_FactT = 0.0f;
        }

        public override bool DoAction()
        {
            if (m_Card == null)
            {
                return false;
            }

            if (m_DoAction == false)
            {
                return false;
            }
            // Distance runs from the fixed start to the goal's current global position, so the
            // increment follows a moving goal. For example, with a distance of 500, a speed of
            // 1000 and a fixedDeltaTime of 0.02, the factor rises by 0.04 per step and the move
            // takes 25 steps.
            float cx = m_PosStart.x - m_CardGoal.m_WG2.x;
            float cy = m_PosStart.y - m_CardGoal.m_WG2.y;
            float distance = Mathf.Sqrt(cx * cx + cy * cy);
            // A start already on the goal, within 0.01, finishes at once and avoids dividing by a
            // near-zero distance.
            if (distance < 0.01f)
            {
                m_FactT = 1.0f;
            }
            else
            {
                m_FactT += (m_Speed / distance) * Time.fixedDeltaTime;
            }
            if (m_FactT >= 1.0f)
            {
                // Reaching 1 snaps exactly onto the goal, rather than leaving the last
                // interpolated step.
                ToTheEnd();
                return false;
            }

            // The goal's global zoom is used as this card's local target, matching how its global
            // position is used for the position.
            m_Card.m_ZL2.x = m_ZoomStart.x * (1.0f - m_FactT) + m_CardGoal.m_ZG2.x * m_FactT;
            m_Card.m_ZL2.y = m_ZoomStart.y * (1.0f - m_FactT) + + m_CardGoal.m_ZG2.y * m_FactT;


            m_Card.m_WL2.x = m_PosStart.x * (1.0f - m_FactT) + m_CardGoal.m_WG2.x * m_FactT;
            m_Card.m_WL2.y = m_PosStart.y * (1.0f - m_FactT) + m_CardGoal.m_WG2.y * m_FactT;

            return true;
        }

        public override void ToTheEnd()
        {
            if (m_Card == null)
                return;

            m_Card.m_ZL2 = m_CardGoal.m_ZG2;
            m_Card.m_WL2.x = m_CardGoal.m_WG2.x;
            m_Card.m_WL2.y = m_CardGoal.m_WG2.y;
            m_DoAction = false;
        }

        public override void EndAction()
        {

        }
    }

    public class ActionCardIndeGoToCard : ActionSerie
    {
        public ActionCardIndeGoToCard(Card _Card, Card _CardGoal, float _Speed)
        {
            if (_Card == null)
            {
                Debug.Log("ActionCardZoom Card is Null");
            }
            else
            {

                Card cardC = _Card;

                LevelController.instance.m_LCardInde.Add(cardC);

                // The card's global position and zoom are copied into its local ones, which is
                // what the move reads as its start.
                cardC.m_WL2.x = cardC.m_WG2.x;
                cardC.m_WL2.y = cardC.m_WG2.y;
                cardC.m_ZL2 = cardC.m_ZG2;

                ActionCardGoToCard l_ActionToCard = new ActionCardGoToCard(cardC, _CardGoal, _Speed);

                // Run in order: hide the goal, move onto it, show the goal again, then take the
                // mover off the independent list. Each handler reads the card of its own action.
                ActionCardDelegate ActionCustom = new ActionCardDelegate(_CardGoal);
                ActionCustom.StartActionEvent += () => ActionCustom.m_Card.ShowCard(false);


                ActionCardDelegate ActionCustom2 = new ActionCardDelegate(_CardGoal);
                ActionCustom2.StartActionEvent += () => ActionCustom2.m_Card.ShowCard(true);

                ActionCardDelegate ActionCustom1 = new ActionCardDelegate(cardC);
                ActionCustom1.StartActionEvent += () => LevelController.instance.m_LCardInde.Remove(ActionCustom1.m_Card);
                AddAction(ActionCustom);
                AddAction(l_ActionToCard);
                AddAction(ActionCustom2);
                AddAction(ActionCustom1);
            }
        }
    }

}
