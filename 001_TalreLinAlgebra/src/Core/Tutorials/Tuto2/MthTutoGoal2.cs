/*
 * Keeps a tutorial speech bubble running while the number of zero-valued cards on both sides of
 * the equation stays the same as when the step started. StartAction records that count.
 * FindCardsForAction compares the current count against it. DoAction ticks a parallel action
 * holding the bubble until ComputeCanDoAction reports false, then ends that action and drops it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace TalreLin.Algebra.Core.Tutorials.Tuto2
{
    public class MthTutoGoal2 : MthTutoControl
    {
        //  Members
        Actions.ActionStandard.ActionShowText m_AShowTextIsolateBox;
        /// <summary>
        /// Pattern card given to CountCard, so that only elements matching a zero value are
        /// counted.
        /// </summary>
        Equations.CardElementNumber m_CardZero = new Equations.CardElementNumber(0, Equations.CardPrototype.CardType.Pokemon);
        /// <summary>
        /// Zero count recorded in StartAction; the step stays active only while the board's count
        /// equals it.
        /// </summary>
        int m_NbZero = 0;

        /// <summary>
        /// Groups the bubble so it can be ticked and drawn as one unit; it is set to null once the
        /// step is over.
        /// </summary>
        Actions.ActionStandard.ActionParallel m_AP = new Actions.ActionStandard.ActionParallel();
        Actions.ActionMisc.ActionBulleTuto m_ActBulle = null;

        public MthTutoGoal2()
        {
            m_ShowNewPowerMsg = false;

            m_ActBulle = new Actions.ActionMisc.ActionBulleTuto(Localization.TextManager.Instance.Get("Tuto2.BulleLvl5"), -1.0f);
        }

        public override void StartAction()
        {
            m_AShowTextIsolateBox = new Actions.ActionStandard.ActionShowText(new Vector2(TalreLin.Algebra.Utilities.GUIUtility.IpadScreen.x/2.0f+50.0f, 160.0f), App.FontManager.Type.Tuto, 3, "Goal.YouMust", 3000);
            m_AShowTextIsolateBox.m_Alpha = -6;
            
            m_AP.AddAction(m_ActBulle);

            base.StartAction();

            m_AP.StartAction();

            // The count is recorded after the actions start, so any later change in zero cards
            // ends the step.
            m_NbZero = GetNbZeroOnBoar();
        }

        private int GetNbZeroOnBoar()
        {
            int CardNumber = 0;
            ((Equations.CardGroupAdd)(Levels.LevelController.instance.GetEqtLine().m_LeftSide)).CountCard(ref CardNumber, m_CardZero);
            ((Equations.CardGroupAdd)(Levels.LevelController.instance.GetEqtLine().m_RightSide)).CountCard(ref CardNumber, m_CardZero);

            return CardNumber;
        }

        protected override bool FindCardsForAction()
        {
            return m_NbZero == GetNbZeroOnBoar();
        }

        public override bool DoAction()
        {
            // When the step is disabled, the bubble is stopped and removed from the level's action
            // manager so it no longer plays.
            if (!m_IsEnabled && m_ActBulle != null)
            {
                m_ActBulle.m_DoAction = false;
                Levels.LevelController.instance.root.actionManager.Remove(m_ActBulle);
            }

            if (!base.DoAction())
            {
                return false;
            }

            if (m_AP != null)
            {
                if (ComputeCanDoAction())
                {
                    return(m_AP.DoAction());
                }
                else
                {
                    // Ending and nulling the action here means later frames skip it and OnGUI
                    // stops drawing it.
                    m_AP.EndAction();
                    m_AP = null;
                }
            }

            return false;
        }

        public override bool OnGUI()
        {
            if (m_AP != null)
            {
                m_AP.OnGUI();
            }

            return base.OnGUI();
        }
    };
};
