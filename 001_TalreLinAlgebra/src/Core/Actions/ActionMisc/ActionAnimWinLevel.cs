/*
 * Moves the winning card to the screen centre and then holds for 1.5 seconds. StartAction must run
 * first, because it builds the goto action and sets the Goto state. DoAction forwards to that goto
 * until it returns false, then switches to Explose and keeps returning true until 1.5 s have
 * passed.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAnimWinLevel : Actions.ActionCard.ActionCardBase
    {
        enum State
        {
            Goto,
            Explose,
        }

        GameObject TheFond;
        float m_StartExplosion;

        State m_State;
        ActionCardGoTo m_ActionGoto;

        public ActionAnimWinLevel()
        {
        }

        public override void StartAction()
        {
            // Move wining card...

            Vector2 posFinal;
            posFinal.x = GUIUtility.IpadScreen.x / 2;
            // posFinal is the card's top-left corner: subtracting half its width and height puts
            // its centre on the screen centre, and half of m_DecalCardX/Y shifts it further.
            posFinal.x -= m_Card.m_WG2.width / 2;
            posFinal.x += m_Card.m_DecalCardX / 2;
            posFinal.y = GUIUtility.IpadScreen.y / 2;
            posFinal.y -= m_Card.m_WG2.height / 2;
            posFinal.y += m_Card.m_DecalCardY / 2;

            m_ActionGoto = new ActionCardGoTo(m_Card, posFinal, 800f);

            m_State = State.Goto;
        }

        public override bool DoAction()
        {

            switch (m_State)
            {

                case State.Goto:
                    if (!m_ActionGoto.DoAction())
                    {
                        m_State = State.Explose;
                        m_StartExplosion = Time.time;
                    }
                    break;

                case State.Explose:
                    if (Time.time - m_StartExplosion > 1.5f)
                        return false;
                    break;
            }

            return true;
        }

    }
}
