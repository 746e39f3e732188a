/*
 * Plays the opening animation of a level's equation. Its cards are hidden, and most are replaced
 * by clones that rotate and grow from zero zoom, while an optional tutorial bubble shows.
 * StartAction builds an ActionSerie: a 0.4 s wait, then one ActionParallel holding the bubble and
 * every per-card animation. It also blocks card input. DoAction and OnGUI drive that serie, and
 * EndAction clears the clones, shows the real cards again and unblocks input.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    /// <summary>
    /// This action will go animate an eqt when it's show to the player in the start of the game, putting the decomposition of the card on screen and after
    /// giving back the normal equation. Note that one show a dialog if wanted. m_DoAction is a variable to tell if you should still do this action.
    /// </summary>
    public class ActionAnimEqtStart : ActionBase
    {
        /// <summary>
        /// Set true at the end of StartAction and false when the serie finishes; while false,
        /// DoAction and OnGUI both call EndAction.
        /// </summary>
        public bool m_DoAction;
        CardLine m_Eqt = null;
        List<Card> m_LCardInEqt = new List<Card>();
        ActionSerie m_ActS = new ActionSerie();
        ActionParallel m_ActPara = new ActionParallel();

        private float m_TimeToWait;
        string m_Message = "";
        bool m_ShowMessage;
        /// <summary>
        /// An empty message means no bubble. _timeToWait only goes to the bubble, because the
        /// opening wait is fixed at 0.4 s.
        /// </summary>
        public ActionAnimEqtStart(float _timeToWait = .4f, string _message = "") {
            m_TimeToWait = _timeToWait;
            m_Message = _message;
            if(m_Message!="")
                m_ShowMessage = true;
        }

        public override void StartAction()
        {
            m_Eqt = LevelController.instance.GetEqtLine();
            // Lays the line out at zoom one with no offset before its cards and their global
            // values are read below.
            m_Eqt.ComputeEqtPosZoom(Vector2.one, Vector2.zero);
            LevelController.instance.ActivateDplMgr(true);
            m_Eqt.ComputeEqtPosZoom(Vector2.one, Vector2.zero);
            LevelController.instance.ActivateDplMgr(true);
            m_LCardInEqt = m_Eqt.GetEqCard();

            m_ActS.AddAction(new ActionWait(.4f));

            // Both sides are hidden. Cards "x" and "-x" are switched back on below, and every
            // other card is seen only through its clone.
            m_Eqt.m_LeftSide.ShowCard(false);
            m_Eqt.m_RightSide.ShowCard(false);
            ActionParallel botad = new ActionParallel();
            if (m_ShowMessage)
            {
                botad.AddAction(new ActionBulleTuto(m_Message, m_TimeToWait));
            }
            m_ActPara.AddAction(botad);
            for (int i = 0; i < m_LCardInEqt.Count; i++)
            {
                // Cards whose string is exactly "x" or "-x" skip the animation. The real card is
                // shown, and its clone copies global position and zoom into local.
                if (m_LCardInEqt[i] is CardElementString && ((m_LCardInEqt[i] as CardElementString).m_StrValue == "x" ||
                  (m_LCardInEqt[i] as CardElementString).m_StrValue == "-x"))
                {
                    m_LCardInEqt[i].ShowCard(true);
                    Card c = m_LCardInEqt[i].Clone();
                    c.m_WL2 = c.m_WG2;
                    c.m_ZL2 = c.m_ZG2;
                    LevelController.instance.m_LCardInde.Add(c);
                    continue;
                }
                Card cCur = m_LCardInEqt[i].Clone();
                cCur.m_WL2 = cCur.m_WG2;
                // Zeroing both zooms makes the clone start invisible. ActionCardZoom then grows it
                // to the original's m_ZG2 over 0.4 s while it rotates.
                cCur.m_ZG2 = Vector2.zero;
                cCur.m_ZL2 = Vector2.zero;
                cCur.ShowCard(true);
                LevelController.instance.m_LCardInde.Add(cCur);
                ActionParallel ap = new ActionParallel();

                ap.AddAction(new ActionCard.ActionCardRotation(cCur, 5, .4f));
                ap.AddAction(new ActionCard.ActionCardZoom(cCur, cCur.GetGlobalPos(), m_LCardInEqt[i].m_ZG2, .4f));

                // Every card's parallel goes into the same m_ActPara, so all cards animate at
                // once.
                m_ActPara.AddAction(ap);
            }
            m_ActS.AddAction(m_ActPara);
            m_ActS.StartAction();
            m_DoAction = true;
            // Input stays blocked on both sides until EndAction.
            LevelController.instance.GetEqtLine().m_LeftSide.BlockCardInput(true);
            LevelController.instance.GetEqtLine().m_RightSide.BlockCardInput(true);
        }
        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // When the serie reports it is done, the flag is cleared, so EndAction runs on the
            // next call.
            if (!m_ActS.DoAction())
            {
                m_DoAction = false;
            }
            return true;
        }
        /// <summary>
        /// Put back the views like before the operation
        /// </summary>
        public override void EndAction()
        {
            // Removes every clone, the "x" copies included.
            LevelController.instance.m_LCardInde.Clear();
            m_Eqt.m_LeftSide.ShowCard(true);
            m_Eqt.m_RightSide.ShowCard(true);
            LevelController.instance.GetEqtLine().m_LeftSide.BlockCardInput(false);
            LevelController.instance.GetEqtLine().m_RightSide.BlockCardInput(false);
            CardFuncBracket.m_TemporaryStopDrawBracket = 2;
        }
        /// <summary>
        /// If the DoAction test is false (do nothing)
        /// </summary>
        public override bool OnGUI() 
        {
            // OnGUI also reaches EndAction when finished, so EndAction can be triggered from
            // either path.
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }
            if (m_ActS != null)
            {
                m_ActS.OnGUI();
            }
            return true;
        }
	
	}
}
