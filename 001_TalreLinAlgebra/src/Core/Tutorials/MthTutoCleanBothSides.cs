/*
 * Shows a hint text at start and clears it once no zero card is counted on the right side of the
 * equation line. After that, DoAction returns true without checking again.
 */
namespace TalreLin.Algebra.Core.Tutorials
{
    using Equations;
    using UnityEngine;
    using Actions.ActionStandard;
    using Utilities;
    using Levels;
    using App;
    using Actions.ActionCard;

    public class MthTutoCleanBothSides : MthTutoTextArrow
    {
        CardElementNumber m_CardZero;
        bool m_ZeroKilled;

        public MthTutoCleanBothSides()
            : base()
        {
            // Serves only as the comparison card passed to CountCard in DoAction; it is never
            // placed in the equation.
            m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);
        }

        public override void StartAction()
        {
            Clear();
            AddText("MthTutoCleanBothSides", new Vector2(550, 90), -6, FontManager.Type.Tuto, 3, 0);
            base.StartAction();
            m_ZeroKilled = false;
        }

        public override bool DoAction()
        {
            if (m_ZeroKilled)
            {
                return true;
            }

            CardGroupAdd CGA;

            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
            int tmp = 0;
            // tmp starts at 0 and is passed by reference for CountCard to fill in; a value of 0
            // afterwards is taken as the zero card being gone.
            CGA.CountCard(ref tmp, (CardElementString)m_CardZero);

            if (tmp == 0)
            {
                Clear();
                m_ZeroKilled = true;
            }
            return (true);
        }

    }
}
