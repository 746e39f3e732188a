/*
 * Base for actions that act on one card, held in m_Card through the overridable SetCard. By
 * default it starts nothing, and both DoAction and OnGUI return true; subclasses override these to
 * do their work.
 */
using UnityEngine;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionStandard;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionCardBase : ActionBase
    {
        public Card m_Card;

        public virtual void SetCard(Card _Card)
        {
            m_Card = _Card;
        }

        public override void StartAction()
        {

        }

        public override bool DoAction()
        {
            return true;
        }


        public override bool OnGUI()
        {
            return true;
        }
    }
}
