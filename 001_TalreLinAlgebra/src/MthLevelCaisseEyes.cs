/*
 * A static timer periodically picks a random card from LevelFunc.FindAllX and, if it is a
 * CardElementString of type Pokemon, attaches the single shared ActionCaisseEyes as its draw
 * action. StartEyes schedules the first run, and FixedUpdate must be called regularly to fire
 * RepeatEyes once the time is reached.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

public class MthLevelCaisseEyes
{
    private static ActionCaisseEyes m_ACE = new ActionCaisseEyes();
    static private float m_StartTime;
    static private float m_NextTime;

    static public void StartEyes()
    {
        // The integer Random.Range excludes its maximum, so the first run comes 18 or 19 s later.
        m_NextTime = Time.time + 15 + UnityEngine.Random.Range(3, 5);
    }

    static public void RepeatEyes()
    {
        List<Card> LCardX = LevelFunc.FindAllX();
        if (LCardX.Count > 0)
        {
            int nCard = UnityEngine.Random.Range(0, LCardX.Count);

            CardElementString cex = LCardX[nCard] as CardElementString;
            if (cex != null && cex.prototype.m_CardType == CardPrototype.CardType.Pokemon)
            {
                // Only the string "-x" marks the card as negative.
                m_ACE.m_IsCardNegative = cex.m_StrValue == "-x";
                m_ACE.ComputeNameTex();
                m_ACE.m_LaCaisse = LCardX[nCard];
                m_ACE.StartAction();
                cex.m_ActionDraw = m_ACE;
            }

            // The next run comes 13 to 16 s later. It is only rescheduled when cards exist, so
            // with none, every FixedUpdate tries again.
            m_NextTime = Time.time + 5 + UnityEngine.Random.Range(8, 12);
        }
    }

    static public void FixedUpdate()
    {
        float dT = Time.time - m_NextTime;
        if (dT > 0)
        {
            RepeatEyes();
        }
    }
}
