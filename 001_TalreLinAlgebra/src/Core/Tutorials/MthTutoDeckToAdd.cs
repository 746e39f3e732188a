/*
 * Guides the player through placing a card on each side of the equation, then watches for a
 * classic error. DoAction works as a state machine. It first waits for a card on either side, then
 * for the matching card on the other side. Next it shows an error hint once the right side has
 * held three or more elements for over a second with no non-auto rule set. It then waits for the
 * right side to drop below three elements, or for DoUndo, to re-arm the check.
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
    using Rules;

    public class MthTutoDeckToAdd : MthTutoTextArrow
    {
        CardElementNumber m_CardZero;
        bool m_FirstCardLeftOK;
        bool m_FirstCardRightOK;
        bool m_SecondCardOK;
        bool m_HasDoneTheClassicError;
        float m_ClassicErrorStartTime = -1;
        /// <summary>
        /// Right-side element count taken at StartAction; reaching one more than this counts as a
        /// card having been added there.
        /// </summary>
        int m_NbCardsRight;

        public MthTutoDeckToAdd()
            : base()
        {
            m_CardZero = new CardElementNumber(0, CardPrototype.CardType.Pokemon);
        }

        public override void StartAction()
        {
            Clear();
            AddText("MthTutoDeckToAdd", new Vector2(500, 300), -6, FontManager.Type.Tuto, 3, 0);
            AddArrow(new Vector2(393, 402), "Images/Fx/Arrows/dktoad1", 0);
            AddArrow(new Vector2(532, 442), "Images/Fx/Arrows/dktoad2", 0);

            base.StartAction();
            m_FirstCardLeftOK = false;
            m_FirstCardRightOK = false;
            m_SecondCardOK = false;
            m_HasDoneTheClassicError = false;
            m_ClassicErrorStartTime = -1;
            m_NbCardsRight = ((CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide)).m_LEqtGroupElt.Count;
        }

        public void DetectFirstCard()
        {
            CardGroupAdd CGA;
            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_LeftSide);
            int tmp = 0;
            CGA.CountCard(ref tmp, (CardElementString)m_CardZero);
            // The left side counts as done when exactly one zero card is found or it holds exactly
            // three elements; this target is a fixed 3, not relative to the left side's starting
            // size.
            if (tmp == 1 || CGA.m_LEqtGroupElt.Count == 3)
            {
                Clear();
                m_FirstCardLeftOK = true;
                if (!m_SecondCardOK)
                {
                    AddText("MthTutoDeckToAdd2", new Vector2(550, 210), -6, FontManager.Type.Tuto, 3, 0);
                    AddArrow(new Vector2(532, 442), "Images/Fx/Arrows/dktoad2", 0);
                    base.StartAction();
                }
            }


            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
            tmp = 0;
            CGA.CountCard(ref tmp, (CardElementString)m_CardZero);
            // Both sides are checked in the same call. If both pass, the right-side hint replaces
            // the left one and both flags are set, so DoAction goes on to DetectSecondCardRight.
            // For example, with 2 elements on the right at start, reaching 3 passes.
            if (tmp == 1 || CGA.m_LEqtGroupElt.Count == m_NbCardsRight + 1)
            {
                Clear();
                m_FirstCardRightOK = true;
                if (!m_SecondCardOK)
                {
                    AddText("MthTutoDeckToAdd2", new Vector2(150, 160), -6, FontManager.Type.Tuto, 3, 0);
                    AddArrow(new Vector2(393, 402), "Images/Fx/Arrows/dktoad1", 0);
                    base.StartAction();
                }
            }
        }

        public void DetectSecondCardRight()
        {
            CardGroupAdd CGA;
            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
            int tmp = 0;
            CGA.CountCard(ref tmp, (CardElementString)m_CardZero);
            if (tmp == 1 || CGA.m_LEqtGroupElt.Count == m_NbCardsRight + 1)
            {
                Clear();
                m_SecondCardOK = true;
            }
        }

        public void DetectSecondCardLeft()
        {
            CardGroupAdd CGA;
            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_LeftSide);

            int tmp = 0;
            CGA.CountCard(ref tmp, (CardElementString)m_CardZero);
            if (tmp == 1 || CGA.m_LEqtGroupElt.Count == 3)
            {
                Clear();
                m_SecondCardOK = true;
            }
        }

        public void DetectHasUndo()
        {
            CardGroupAdd CGA;
            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
            // Fewer than three right-side elements is taken as the error having been undone; the
            // timer was already set to -1 when the hint was shown, so detection restarts from
            // scratch.
            if (CGA.m_LEqtGroupElt.Count < 3)
            {
                Clear();
                m_HasDoneTheClassicError = false;
            }
        }

        public void DetectClassicError()
        {
            CardGroupAdd CGA;
            CGA = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);

            if (CGA.m_LEqtGroupElt.Count >= 3 && RlRuleMgr.m_Inst.m_NonAutoRule == null)
            {
                // The first qualifying call only sets the start stamp, and the hint appears on the
                // first later call more than 1.0 s after it; any call that fails the condition
                // resets the stamp to -1.
                if (m_ClassicErrorStartTime >= 0 && Time.time > m_ClassicErrorStartTime + 1.0f)
                {
                    AddText("MthTutoDeckToAdd.Error", new Vector2(400, 70), -6, FontManager.Type.Tuto, 3, 0);
                    AddArrow(new Vector2(724, 70), "Images/Fx/Arrows/fl01NE", 0);
                    base.StartAction();
                    m_HasDoneTheClassicError = true;
                    m_ClassicErrorStartTime = -1;
                    return;
                }

                if (m_ClassicErrorStartTime < 0)
                {
                    m_ClassicErrorStartTime = Time.time;
                }
            }
            else
            {
                m_ClassicErrorStartTime = -1;
            }
        }

        public override void DoUndo()
        {
            Clear();
            // Only the error flag is re-armed; the card-stage flags stay set, so DoAction goes
            // straight back to error detection.
            m_HasDoneTheClassicError = false;
        }

        public override bool DoAction()
        {
            // Only one branch runs per call, so the stages advance at most one per DoAction call.
            if (!m_FirstCardLeftOK && !m_FirstCardRightOK)
            {
                DetectFirstCard();
            }
            else if (!m_SecondCardOK)
            {
                if (m_FirstCardLeftOK)
                {
                    DetectSecondCardRight();
                }
                else
                {
                    DetectSecondCardLeft();
                }
            }
            else if (m_HasDoneTheClassicError)
            {
                DetectHasUndo();
            }
            else
            {
                DetectClassicError();
            }

            return (true);
        }

    }
}
