/*
 * Watches the right side of the equation for a card that should not be there, and shows a hint
 * text with an arrow once such a card has stayed for more than one second. A card is flagged when
 * it is not in the last snapshot of the right side, is not one "x" or one "0", and is not one of
 * the sign-flipped leftovers from DetectAllPossibleCard. StartAction records the side sizes and
 * takes the snapshot and the allowed list. DoAction runs DetectClassicError on each call until the
 * hint has been shown, and DoUndo re-arms it. The snapshot and allowed list are retaken when no
 * bad card is present and a side's card count differs from the recorded one.
 */
namespace TalreLin.Algebra.Core.Tutorials
{
    using System.Collections.Generic;
    using Equations;
    using Levels;
    using Rules;
    using UnityEngine;
    using Actions.ActionStandard;
    using Utilities;
    using App;

    public class MthTutoAddOnWrongSide : MthTutoTextArrow
    {
        /// <summary>
        /// Set once the hint has been shown; while it is true, DoAction skips detection until
        /// DoUndo clears it.
        /// </summary>
        bool m_HasDoneTheClassicError = false;
        /// <summary>
        /// Time.time of the first call that saw a bad card, or -1 while no sighting is being timed.
        /// </summary>
        float m_ClassicErrorStartTime = -1;
        List<string> LLastStepCard;
        List<string> LPossibleCard;
        /// <summary>
        /// Side sizes recorded by DetectClassicErrorCard; when either differs from the live count,
        /// DetectClassicError retakes the snapshot and the allowed list.
        /// </summary>
        int m_NbCardOnRight = 0;
        int m_NbCardOnLeft = 0;

        public MthTutoAddOnWrongSide()
            : base()
        {

        }

        public override void StartAction()
        {
            Clear();
            m_HasDoneTheClassicError = false;
            m_ClassicErrorStartTime = -1;
            // Run here to record m_NbCardOnRight and m_NbCardOnLeft; its returned list is not
            // kept.
            DetectClassicErrorCard();
            LLastStepCard = StorePresentCard();
            LPossibleCard = DetectAllPossibleCard();
            base.StartAction();
        }

        /// <summary>
        /// retourne la liste des string présent sur le côté droit
        /// </summary>
        /// <returns>la liste des cartes</returns>
        public List<string> StorePresentCard()
        {
            // Only string cards are collected and duplicates are kept, so HasBadCardOnRightSide
            // can subtract one occurrence per stored name. The cast below throws
            // InvalidCastException if the right side is not a CardGroupAdd.
            List<string> tmp = new List<string>();
            CardGroupAdd CGAdd;

            CGAdd = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);

            for (int i = 0; i < CGAdd.m_LEqtGroupElt.Count; i++)
            {
                Card card = CGAdd.m_LEqtGroupElt[i].m_Value;
                if (card is CardElementString)
                {
                    string cardname = (card as CardElementString).m_StrValue;
                    tmp.Add(cardname);
                }
            }
            return tmp;
        }

        /// <summary>
        /// retourne la liste des cartes qui sont possible de se trouver sur le côté droit a cause d'une erreur classique
        /// </summary>
        /// <returns>la liste des cartes</returns>
        public List<string> DetectAllPossibleCard()
        {
            List<string> lresultatbase = new List<string>();
            List<string> lresultatcomplet = new List<string>();
            CardGroupAdd CGAdd;

            CGAdd = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);

            for (int i = 0; i < CGAdd.m_LEqtGroupElt.Count; i++)
            {
                Card card = CGAdd.m_LEqtGroupElt[i].m_Value;
                if (card is CardElementString)
                {
                    string cardname = (card as CardElementString).m_StrValue;
                    // bouh marks that cardname cancelled an earlier name of the opposite sign,
                    // e.g. "a" then "-a"; the earlier name is removed and the new one is not
                    // added.
                    bool bouh = false;
                    for (int j = 0; j < lresultatbase.Count; j++)
                    {
                        if (lresultatbase[j] == "-" + cardname || cardname == "-" + lresultatbase[j])
                        {
                            lresultatbase.RemoveAt(j);
                            bouh = true;
                            break;
                        }
                    }
                    if (!bouh)
                    {
                        lresultatbase.Add(cardname);
                    }
                }
            }

            // Each surviving name is sign-flipped: a right side of a, b, -a leaves [b] after
            // cancelling, which gives [-b], a name HasBadCardOnRightSide will not flag.
            for (int i = 0; i < lresultatbase.Count; i++)
            {
                string cardname = lresultatbase[i];
                if (cardname[0] == '-')
                {
                    lresultatcomplet.Add(cardname.Substring(1));
                }
                else
                {
                    lresultatcomplet.Add("-" + cardname);
                }
            }
            return lresultatcomplet;
        }

        /// <summary>
        /// calcul les cartes toujours présente apres isolation de l'inconnu
        /// </summary>
        /// <returns>La liste des cartes</returns>
        public List<string> DetectClassicErrorCard()
        {
            // Builds the unsigned left-side names, then removes one match per unsigned right-side
            // name; List.Remove ignores names it does not find. For example, left x, -a and right
            // a, b give [x].
            List<string> lresultatbase = new List<string>();

            CardGroupAdd CGAddR, CGAddL;
            CGAddR = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
            CGAddL = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_LeftSide);
            m_NbCardOnRight = CGAddR.m_LEqtGroupElt.Count;
            m_NbCardOnLeft = CGAddL.m_LEqtGroupElt.Count;

            for (int i = 0; i < CGAddL.m_LEqtGroupElt.Count; i++)
            {
                Card card = CGAddL.m_LEqtGroupElt[i].m_Value;
                if (card is CardElementString)
                {
                    string cardname = (card as CardElementString).m_StrValue;
                    if (cardname[0] == '-') cardname = cardname.Substring(1);
                    lresultatbase.Add(cardname);
                }
            }

            for (int i = 0; i < CGAddR.m_LEqtGroupElt.Count; i++)
            {
                Card card = CGAddR.m_LEqtGroupElt[i].m_Value;
                if (card is CardElementString)
                {
                    string cardname = (card as CardElementString).m_StrValue;
                    if (cardname[0] == '-') cardname = cardname.Substring(1);

                    lresultatbase.Remove(cardname);
                }
            }
            return lresultatbase;
        }

        public bool HasBadCardOnRightSide()
        {
            //renvoie true si on a trouvé une carte sur le coté droit après isolation de l'inconnu
            List<string> tmp = StorePresentCard();

            // Each subtraction removes one occurrence only. The current right names lose the
            // snapshot, one "x", one "0" and the allowed names. With snapshot [b], allowed [-b]
            // and current b, c, x, the result is [c], so the method returns true.
            for (int i = 0; i < LLastStepCard.Count; i++)
            {
                tmp.Remove(LLastStepCard[i]);
            }
            tmp.Remove("x");
            tmp.Remove("0");
            for (int i = 0; i < LPossibleCard.Count; i++)
            {
                tmp.Remove(LPossibleCard[i]);
            }

            return (tmp.Count > 0);
        }

        public void DetectClassicError()
        {
            // Nothing is checked while RlRuleMgr has a non-auto rule set, and the timer keeps its
            // value in that case.
            if (RlRuleMgr.m_Inst.m_NonAutoRule == null)
            {
                if (HasBadCardOnRightSide())
                {
                    // The hint fires only on a later call more than 1.0 second after the first
                    // sighting, so a bad card that goes away sooner is never reported.
                    if (m_ClassicErrorStartTime >= 0 && Time.time > m_ClassicErrorStartTime + 1.0f)
                    {
                        AddText("MthTutoAddOnWrongSide", new Vector2(400, 70), -6, FontManager.Type.Tuto, 3, 0, false);
                        AddArrow(new Vector2(724, 70), "Images/Fx/Arrows/fl01NE", 0);
                        base.StartAction();
                        m_HasDoneTheClassicError = true;
                        m_ClassicErrorStartTime = -1;
                        return;
                    }

                    // The timer starts at the first sighting and is reset once the bad card is
                    // gone, so a bad card that returns counts from its new sighting.
                    if (m_ClassicErrorStartTime < 0)
                    {
                        m_ClassicErrorStartTime = Time.time;
                    }
                }
                else
                {
                    m_ClassicErrorStartTime = -1;
                    CardGroupAdd CGR = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_RightSide);
                    CardGroupAdd CGL = (CardGroupAdd)(LevelController.instance.GetEqtLine().m_LeftSide);

                    // The snapshot and allowed list are retaken only when a side's element count
                    // differs from the recorded one.
                    if (m_NbCardOnRight != CGR.m_LEqtGroupElt.Count || m_NbCardOnLeft != CGL.m_LEqtGroupElt.Count)
                    {
                        LLastStepCard = StorePresentCard();
                        LPossibleCard = DetectAllPossibleCard();
                    }
                }
            }
        }

        public override void DoUndo()
        {
            Clear();
            // Only re-arms detection; the timer, the snapshot and the allowed list stay as they
            // were.
            m_HasDoneTheClassicError = false;
        }

        public override bool DoAction()
        {
            if (!m_HasDoneTheClassicError)
            {
                DetectClassicError();
            }
            // Always true, so this action never ends itself from here.
            return (true);
        }
    }
}
