/*
 * Swaps the deck's cards for a new list with a shrink-then-grow animation. If the deck holds
 * cards, StartAction queues a shrink to 0.001 scale for each of them. When the tracked shrink
 * finishes, DoAction calls CardGroupDeck.ChangeDeck, snaps the new cards to the shrunk scale and
 * queues zooms back to full size. If the deck is empty, StartAction does the swap and queues the
 * grow at once. CardCapsule wrappers made for parented cards are destroyed when the deck is
 * replaced and when the tracked grow ends.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Equations;
using static TalreLin.Algebra.Core.Equations.CardGroup;
using TalreLin.Algebra.Menus.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionChangeDeck : ActionStandard.ActionBase
    {
        public bool m_DoAction = false;

        /// <summary>
        /// Holds only the last card's shrink zoom; DoAction waits on that one alone.
        /// </summary>
        public ActionCard.ActionCardZoom m_Zoom1 = null;
        /// <summary>
        /// Holds only the last card's grow zoom; it stays null when the new deck is empty.
        /// </summary>
        public ActionCard.ActionCardZoom m_Zoom2 = null;
        public float m_TimeLength = 0;

        public List<EqtGroupElt> LCard;
        public List<Card> m_LCard = new List<Card>();
        public CardCapsule m_Capsule;
        public int m_CurrentZoom = 1;
        public List<CardCapsule> m_LCapsule = new List<CardCapsule>();
        /// <summary>
        /// Ensures the swap to m_NewDeck happens only once per run.
        /// </summary>
        public bool m_DeckChanged = false;
        public List<Card> m_NewDeck;

        public ActionChangeDeck(List<Card> _NewDeck)
        {
            m_NewDeck = _NewDeck;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_DeckChanged = false;
            LCard = ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.m_LEqtGroupElt;
            // A non-empty deck shrinks first; the swap waits for DoAction.
            if (LCard.Count != 0)
            {
                for (int i = 0; i < LCard.Count; i++)
                {
                    m_LCard.Add(LCard[i].m_Value);
                    if (m_LCard[i].parent != null)
                    {
                        m_LCapsule.Add(new CardCapsule(m_LCard[i]));
                    }

                    m_TimeLength = 0.5f;

                    Vector2 Zoom = Vector2.one;
                    Zoom.x = Zoom.y = 0.001f;

                    Vector2 Pivot;
                    // Every card uses a point taken from the first card: half its width minus half
                    // its X offset. For example, width 80 and offset 6 give 37.
                    Pivot.x = LCard[0].m_Value.m_WL2.width / 2 - LCard[0].m_Value.m_DecalCardX / 2;
                    Pivot.y = LCard[0].m_Value.m_WL2.height / 2 - LCard[0].m_Value.m_DecalCardY / 2;
                    m_Zoom1 = new ActionCard.ActionCardZoom(m_LCard[i], Pivot, Zoom, m_TimeLength / 2.0f);
                    m_CurrentZoom = 1;

                    // Queued on the scene's action manager rather than started here; the manager
                    // runs all the shrinks in parallel.
                    ScPlayBase.m_CurrentScene.actionManager.Add(m_Zoom1);
                }
            }
            else
            {
                m_DeckChanged = true;
                // An empty new deck still gets swapped in, but the action then finishes on the
                // next DoAction.
                if (m_NewDeck.Count == 0) m_DoAction = false;
                CardGroupDeck.ChangeDeck(m_NewDeck);
                LCard = ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.m_LEqtGroupElt;

                for (int i = 0; i < LCard.Count; i++)
                {
                    m_LCard.Add(LCard[i].m_Value);
                    if (m_LCard[i].parent != null)
                    {
                        m_LCapsule.Add(new CardCapsule(m_LCard[i]));
                    }

                    m_TimeLength = 0.5f;

                    Vector2 Zoom = Vector2.one;
                    Zoom.x = Zoom.y = 0.001f;

                    Vector2 Pivot;
                    Pivot.x = LCard[0].m_Value.m_WL2.width / 2 - LCard[0].m_Value.m_DecalCardX / 2;
                    Pivot.y = LCard[0].m_Value.m_WL2.height / 2 - LCard[0].m_Value.m_DecalCardY / 2;
                    m_Zoom1 = new ActionCard.ActionCardZoom(m_LCard[i], Pivot, Zoom, m_TimeLength / 2.0f);
                    m_CurrentZoom = 1;

                    // StartAction plus ToTheEnd applies the near-zero scale immediately, so the
                    // grow starts from a collapsed card.
                    m_Zoom1.StartAction();
                    m_Zoom1.ToTheEnd();

                    if (m_NewDeck.Count != 0)
                    {
                        // Grows back to a zero offset at full scale over half of m_TimeLength,
                        // 0.25 s.
                        m_Zoom2 = new ActionCard.ActionCardZoom(m_LCard[i], Vector2.zero, Vector2.one, m_TimeLength / 2.0f);
                        ScPlayBase.m_CurrentScene.actionManager.Add(m_Zoom2);
                    }
                    else m_DoAction = false;
                }
            }

        }

        public override bool DoAction()
        {
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            // Runs only once the tracked shrink has finished; the manager still ticks the other
            // cards' zooms.
            if (m_Zoom1 != null && !m_Zoom1.m_DoAction)
            {
                if (!m_DeckChanged)
                {
                    m_DeckChanged = true;
                    // The old cards' wrappers are destroyed before the deck is replaced.
                    for (int i = 0; i < m_LCapsule.Count; i++)
                        m_LCapsule[i].Destroy();
                    m_LCapsule.Clear();
                    m_LCard.Clear();

                    CardGroupDeck.ChangeDeck(m_NewDeck);
                    LCard = ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.m_LEqtGroupElt;


                    for (int i = 0; i < LCard.Count; i++)
                    {
                        m_LCard.Add(LCard[i].m_Value);
                        if (m_LCard[i].parent != null)
                        {
                            m_LCapsule.Add(new CardCapsule(m_LCard[i]));
                        }

                        m_TimeLength = 0.5f;

                        Vector2 Zoom = Vector2.one;
                        Zoom.x = Zoom.y = 0.001f;

                        Vector2 Pivot;
                        Pivot.x = LCard[0].m_Value.m_WL2.width / 2 - LCard[0].m_Value.m_DecalCardX / 2;
                        Pivot.y = LCard[0].m_Value.m_WL2.height / 2 - LCard[0].m_Value.m_DecalCardY / 2;
                        m_Zoom1 = new ActionCard.ActionCardZoom(m_LCard[i], Pivot, Zoom, m_TimeLength / 2.0f);
                        m_CurrentZoom = 1;

                        m_Zoom1.StartAction();
                        m_Zoom1.ToTheEnd();

                        if (m_NewDeck.Count != 0)
                        {
                            m_Zoom2 = new ActionCard.ActionCardZoom(m_LCard[i], Vector2.zero, Vector2.one, m_TimeLength / 2.0f);
                            ScPlayBase.m_CurrentScene.actionManager.Add(m_Zoom2);
                        }
                        else m_DoAction = false;
                    }
                    // With no new cards there is nothing to grow, so the action ends.
                    if (m_NewDeck.Count == 0) m_DoAction = false;
                }

                // The count check comes first, so m_Zoom2 is read only when a grow zoom was
                // created.
                if (m_NewDeck.Count != 0 && !m_Zoom2.m_DoAction)
                {
                    for (int i = 0; i < m_LCapsule.Count; i++)
                        m_LCapsule[i].Destroy();
                    m_LCapsule.Clear();
                    m_DoAction = false;
                }
            }

            return true;
        }
    }
}
