namespace TalreLin.Algebra.Core.Tutorials
{
    using Equations;
    using UnityEngine;
    using Actions.ActionStandard;
    using Utilities;
    using Levels;
    using App;
    using Actions.ActionCard;

    /// <summary>
    /// Two-stage hint for division: shown until a group with one appears under the left side, then
    /// until two mult groups remain on the right with none holding a Gauffre.
    /// </summary>
    public class MthTutoDeckToDiv : MthTutoTextArrow
    {
        bool m_FirstCardOK;
        bool m_ThirdCardOK;

        public MthTutoDeckToDiv()
            : base()
        {

        }

        /// <summary>
        /// Steps are reset before DisplayMessageOnLeftSide, which calls base.StartAction.
        /// </summary>
        public override void StartAction()
        {
            m_FirstCardOK = false;
            m_ThirdCardOK = false;
            DisplayMessageOnLeftSide();
        }

        /// <summary>
        /// Display the first message "one multiplied by u...."
        /// </summary>
        void DisplayMessageOnLeftSide()
        {
            Clear();
            AddText("MthTutoDeckToDiv", new Vector2(80.0f, 560), -6, FontManager.Type.Tuto, 3, 0);
            AddArrow(new Vector2(254, 246), "Images/Fx/Arrows/dktodiv1", 0);
            base.StartAction();
        }

        /// <summary>
        /// Detect that the first card has been clicked, so that the child knows that one multiplied by unknown equals unknown
        /// Then display third message (children knows by himself that multiplication is a division
        /// </summary>
        void DetectFirstCard()
        {
            if (LevelController.instance.GetEqtLine().HasGroupOnLeftSideOneUnder())
            {
                Clear();

                // If the third stage already finished, the second hint is not shown again.
                if (!m_ThirdCardOK)
                {
                    AddText("MthTutoDeckToDiv2", new Vector2(80.0f, 360), -6, FontManager.Type.Tuto, 3, 0);
                    AddArrow(new Vector2(512, 247), "Images/Fx/Arrows/dktodiv2", 0);
                    AddArrow(new Vector2(512, 442), "Images/Fx/Arrows/dktodiv3", 0);
                    base.StartAction();
                }
                m_FirstCardOK = true;
            }
        }

        int CountGroupMultOnRightSide()
        {
            return LevelController.instance.GetEqtLine().CountGroupMultOnRightSide();
        }
        int CountGroupMultWithGauffreOnRightSide()
        {
            return LevelController.instance.GetEqtLine().CountGroupMultWithGauffreOnRightSide();
        }

        /// <summary>
        /// Detect the third card clicked, then clear the tutorial.
        /// </summary>
        void DetectThirdCard()
        {
            int nbgroupmult = CountGroupMultOnRightSide();
            int nbgroupmultwithgauffre = CountGroupMultWithGauffreOnRightSide();

            // One mult with one, one mult with u, then it's finished
            if (nbgroupmult == 2 && nbgroupmultwithgauffre == 0)
            {
                Clear();
                m_ThirdCardOK = true;
            }
        }

        public override bool DoAction()
        {
            // Both checks may run in the same frame, so finishing the third stage first skips the
            // second hint.
            if (!m_FirstCardOK)
            {
                DetectFirstCard();
            }
            if (!m_ThirdCardOK)
            {
                DetectThirdCard();
            }
            return (true);
        }
    }
}
