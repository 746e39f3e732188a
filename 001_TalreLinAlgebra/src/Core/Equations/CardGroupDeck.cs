/*
 * Holds the player's deck as a card group and the button that switches it between number cards and
 * letter cards. The static m_Inst and m_BtDeckNext are replaced by each construction. The static
 * helpers use them, so a deck must exist first. ChangeDeck rebuilds the level's deck group and its
 * stored card names from a list, then appends the created complex cards. Hiding and showing cards
 * is undone through m_CurrentUndoCard, which AddOneLine pushes onto m_LUndoCard and DoUndo pops.
 * DoUndo first makes the complex cards in the deck match those on the equation line.
 */
using TalreLin.Algebra.Core.Rules.Tool;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardGroupDeck : CardGroup
    {
        /// <summary>
        /// Last deck constructed; RemoveCard and ShowCard use it.
        /// </summary>
        public static CardGroupDeck m_Inst = null;
        /// <summary>
        /// Zoom given to every deck card in ComputeLocal: half size.
        /// </summary>
        public static float m_DeckZoom = 0.5f;
        public static DBButton m_BtDeckNext;

        /// <summary>
        /// Loaded once, when the type is set up; its size sets the button size and offset.
        /// </summary>
        private static Texture2D m_TxtDeckNext = Resources.Load("Images/Fx/btnVolet") as Texture2D;
        /// <summary>
        /// Last card hidden by ShowCard since the previous AddOneLine, or null.
        /// </summary>
        private Card m_CurrentUndoCard;
        /// <summary>
        /// Undo stack with one entry per AddOneLine; an entry is null for a line that hid no card.
        /// </summary>
        private List<Card> m_LUndoCard = new List<Card>();

        public CardGroupDeck() : base()
        {
            m_Inst = this;
            
            m_BtDeckNext = new DBButton("BtDeckNext",
                new Vector2(0.78f, 0.84f),
                new Vector2(m_TxtDeckNext.width, m_TxtDeckNext.height), m_TxtDeckNext, null, null);

            // Moves the button's pixel inset y by the texture height plus 10.
            m_BtDeckNext.m_BtPixelInset.y += m_TxtDeckNext.height + 10;
            m_BtDeckNext.InputDown += delegate

              {
                  // Reads the first deck card, so the deck must not be empty when the button is
                  // pressed. A letter card (a string that is not a number) switches to the number
                  // deck; anything else switches to the letters plus the created complex cards.
                  // Either change is queued as an action.
                  if (m_LEqtGroupElt[0].m_Value is CardElementString && !(m_LEqtGroupElt[0].m_Value
                          is CardElementNumber))
                  {
                      ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(
                          CardPrototypeBank.numberCards));
                  }
                  else
                  {
                      List<Card> letterAndCpx = new List<Card>();
                      letterAndCpx.AddRange(CardPrototypeBank.letterCards);

                      if (RlRuleCreateCard.m_LCardCpx != null)
                      {
                          letterAndCpx.AddRange(RlRuleCreateCard.m_LCardCpx);
                      }
                    
                      ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(
                          letterAndCpx));
                  }
              };

            ButtonManager.Instance.ClearCache();
            ButtonManager.Instance.AddButton(m_BtDeckNext);
            // Added hidden and inactive; setFullDeckValue(true) reveals it.
            m_BtDeckNext.m_Activated = false;
            m_BtDeckNext.m_Visible = false;
        }

        public static void setFullDeckValue(bool _value)
        {
            // Shows the button and queues a switch to the letter cards only, without the complex
            // cards the button adds. False only hides the button and leaves the deck as it is.
            if (_value)
            {
                m_BtDeckNext.m_Activated = true;
                m_BtDeckNext.m_Visible = true; 
                
                List<Card> letterAndCpx = new List<Card>();
                letterAndCpx.AddRange(CardPrototypeBank.letterCards);

                ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(
                    letterAndCpx));
            }
            else
            {
                m_BtDeckNext.m_Activated = false;
                m_BtDeckNext.m_Visible = false;
            }
        }

        public static void RemoveCard(Card _card)
        {
            List<Card> listCard = new List<Card>();
            // Works on a list built from the current deck, not on the deck itself.
            m_Inst.GetLCardInGroup(ref listCard);

            for (int i = 0; i < listCard.Count; i++)
            {
                // A match by absolute value in either sign counts. Only the first match is removed
                // and the deck is rebuilt from the rest; break stops the loop before the shifted
                // indices matter. Without a match the deck is unchanged.
                if (listCard[i].CompareAbsoluteValue(_card) != ComparedAbsoluteValue.DifferentValue)
                {
                    listCard.Remove(listCard[i]);
                    CardGroupDeck.ChangeDeck(listCard);
                    break;
                }
            }
        }

        public override void DrawCard()
        {
            if (!m_ShowCard)
                return;

            base.DrawCard();
        }


        public List<Card> GetLCardDeck()
        {
            List<Card> ltmpCard = new List<Card>();

            foreach (EqtGroupElt elt in m_LEqtGroupElt)
            {
                // The caller gets the children's Clone results in a new list, not the children
                // themselves.
                ltmpCard.Add(elt.m_Value.Clone());
            }

            return ltmpCard;
        }

        public override Vector2 ComputeLocal()
        {
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                Card c = m_LEqtGroupElt[i].m_Value;

                // Children keep the positions they computed for themselves and only their zoom is
                // set; the returned Vector2.one is not a measured size.
                c.ComputeLocal();

                c.m_WL2.x = c.m_WL2.x;
                c.m_WL2.y = c.m_WL2.y;

                c.m_ZL2 = Vector2.one * m_DeckZoom;
            }

            return Vector2.one;
        }

        public void ComputeEqtPosZoom(Vector2 _zoom, Vector2 _pos)
        {
            // Layout first, then each child is placed globally with the same zoom and position.
            ComputeLocal();
            for (int i = 0, count = m_LEqtGroupElt.Count; i < count; i++)
                m_LEqtGroupElt[i].m_Value.ComputeGlobal(_zoom, _pos);
        }

        public static void ChangeDeck(List<Card> _LCard)
        {
            // The deck group and m_LDeckCardStr are both cleared and then filled together, so the
            // names line up with the non-complex cards added from _LCard.
            ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.m_LEqtGroupElt.Clear();
      
            ScPlayBase.m_CurrentScene.levelController.levelPrototype.m_LDeckCardStr.Clear();

            for (var index = 0; index < _LCard.Count; index++)
            {
                // Complex cards in the list are skipped; complex cards come only from
                // RlRuleCreateCard.m_LCardCpx, appended after the loop.
                if(_LCard[index] is CardElementComplex) continue;
                
                if (_LCard[index] is CardElementBubble)
                {
                    // Replaces a bubble card with a new one, also in the caller's list.
                    _LCard[index] = new CardElementBubble();
                }

                ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.Add(_LCard[index]);

                // The cast on the next lines needs every card kept here to be a CardElementString.
                BugFix.FailIf(!(_LCard[index] is CardElementString), "Unexpected type for _LCard: " + _LCard[index]);

                // A card that is not recto is stored with a "-" prefix, so a verso card named x is
                // stored as -x.
                string cardStr = (_LCard[index].m_IsRecto ? "" : "-") +
                                 ((CardElementString)_LCard[index]).prototype.m_CardName;
                ScPlayBase.m_CurrentScene.levelController.levelPrototype.m_LDeckCardStr.Add(cardStr);
            }

            for (int j = 0; j < RlRuleCreateCard.m_LCardCpx.Count; j++)
                ScPlayBase.m_CurrentScene.levelController.m_CardGroupDeck.Add(RlRuleCreateCard.m_LCardCpx[j]);

            ScPlayBase.m_CurrentScene.levelController.CreateDeckPosition();
        }

        public static void UpdateDeckListCardStr(CardGroupDeck _mcgd)
        {
            List<Card> listCard = new List<Card>();
            // Rebuilds through ChangeDeck from the group's own cards, refreshing m_LDeckCardStr to
            // match them.
            foreach (EqtGroupElt eqt in _mcgd.m_LEqtGroupElt)
            {
                listCard.Add(eqt.m_Value);
            }

            ChangeDeck(listCard);
        }

        public static void ShowCard(Card _Mcb, bool _b)
        {
            var levelPrototype = ScPlayBase.m_CurrentScene.levelController.levelPrototype;
            var levelController = ScPlayBase.m_CurrentScene.levelController;
            
            // Acts only in a guided level using Selected deck mode with one card in the deck, and
            // only for a non-null card. Every deck card identical to _Mcb is shown or hidden, and
            // input on it is blocked while it is hidden.
            if (levelPrototype.m_Guidance && levelPrototype.m_DeckMode == LevelPrototype.DeckMode.Selected &&
                levelPrototype.m_OneCardInDeck && _Mcb != null)
            {
                for (int i = 0; i < levelController.m_CardGroupDeck.m_LEqtGroupElt.Count; i++)
                {
                    if (levelController.m_CardGroupDeck.m_LEqtGroupElt[i].m_Value.IsIdentic(_Mcb))
                    {
                        levelController.m_CardGroupDeck.m_LEqtGroupElt[i].m_Value.m_ShowCard = _b;
                        levelController.m_CardGroupDeck.m_LEqtGroupElt[i].m_Value.m_InputCardBlocked = !_b;
                        //remember the last card hide
                        if (!_b)
                            m_Inst.m_CurrentUndoCard = levelController.m_CardGroupDeck.m_LEqtGroupElt[i].m_Value;
                    }
                }
            }
        }

        //At every new eqtLine we add the previous
        public void AddOneLine()
        {
            // Pushed even when null, so the stack holds one entry per line and DoUndo pops a
            // single line; the field is reset for the next line.
            m_LUndoCard.Add(m_CurrentUndoCard);
            m_CurrentUndoCard = null;
        }

        // Remove _id last card from the undo tab and re_show this card
        public void DoUndo()
        {
            // Runs before the empty check, so the complex cards are reconciled even when there is
            // nothing to undo.
            CheckIfCpxNeeded();
            
            if (m_LUndoCard.Count == 0)
                return;

            Card newCard = m_LUndoCard[m_LUndoCard.Count - 1];
            m_LUndoCard.RemoveAt(m_LUndoCard.Count - 1);
            // A null entry uses one undo step without showing any card.
            if (newCard != null)
            {
                newCard.m_InputCardBlocked = false;
                newCard.m_ShowCard = true;
            }
        }

        // On undo check if we remove complex recipe card or not, to not have a cpx in deck without recipe
        private void CheckIfCpxNeeded()
        {
            // Gathers the distinct complex cards on the equation line, treating two cards as one
            // when their absolute values match in either sign.
            List<Card> currentCard = LevelController.instance.GetEqtLine().GetEqCard();

            //Get all complex card in eqtLine
            List<Card> cpxInLine = new List<Card>();
            for (int i = 0; i < currentCard.Count; i++)
            {
                if (currentCard[i] is CardElementComplex)
                {
                    bool skipAdd = false;
                    for (int j = 0; j < cpxInLine.Count; j++)
                    {
                        if (cpxInLine[j].CompareAbsoluteValue(currentCard[i]) != ComparedAbsoluteValue.DifferentValue)
                        {
                            skipAdd = true;
                        }
                    }

                    if (!skipAdd)
                    {
                        cpxInLine.Add(currentCard[i]);
                    }
                }
            }

            var deckVisibleCards = GetLCardDeck();
            
            //if the new card exist in the deck we do nothing, but if not we need to put back the new complex recipe in the deck
            for (int i = 0; i < deckVisibleCards.Count; i++)
            {
                // A complex card in the deck that no line card matches is removed from the working
                // list and from every matching entry of RlRuleCreateCard.m_LCardCpx; decrementing
                // the indices keeps them on the next entry after each removal.
                if (deckVisibleCards[i] is CardElementComplex)
                {
                    bool removeCard = true;
                    for (int j = 0; j < cpxInLine.Count; j++)
                    {
                        if (cpxInLine[j].CompareAbsoluteValue(deckVisibleCards[i]) != ComparedAbsoluteValue.DifferentValue)
                        {
                            removeCard = false;
                            break;
                        }
                    }

                    if (!removeCard)
                        continue;

                    for (int j = 0; j < RlRuleCreateCard.m_LCardCpx.Count; j++)
                    {
                        if (RlRuleCreateCard.m_LCardCpx[j].CompareAbsoluteValue(deckVisibleCards[i]) != ComparedAbsoluteValue.DifferentValue)
                        {
                            RlRuleCreateCard.m_LCardCpx.Remove(RlRuleCreateCard.m_LCardCpx[j]);
                            --j;
                        }
                    }
                    deckVisibleCards.Remove(deckVisibleCards[i]);
                    --i;
                }
            }


            //Add back the recipe in deck, need to refresh all the screen if cpx needed to be showned again
            for (int i = 0; i < cpxInLine.Count; i++)
            {
                // ContainCpxValue checks the deck as it is before the rebuild, so a line card
                // already in the deck is not added to m_LCardCpx again.
                if (!ContainCpxValue((CardElementComplex)cpxInLine[i]))
                {
                    RlRuleCreateCard.m_LCardCpx.Add(cpxInLine[i].Clone());
                }
            }

            ChangeDeck(deckVisibleCards);
            LevelController.instance.CreateDeckPosition();

            //Change the card hide and block factor due to changedeck
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                for (int j = 0; j < deckVisibleCards.Count; j++)
                {
                    // Show and block flags are taken from the list entry with the same value and
                    // side, so cards hidden before the rebuild stay hidden.
                    if (m_LEqtGroupElt[i].m_Value.IsSameValue(deckVisibleCards[j]) &&
                        m_LEqtGroupElt[i].m_Value.m_IsRecto == deckVisibleCards[j].m_IsRecto)
                    {
                        m_LEqtGroupElt[i].m_Value.m_ShowCard = deckVisibleCards[j].m_ShowCard;
                        m_LEqtGroupElt[i].m_Value.m_InputCardBlocked = deckVisibleCards[j].m_InputCardBlocked;
                    }
                }
            }

            //Change the cardsInTab in case we show back a card
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                for (int j = 0; j < m_LUndoCard.Count; j++)
                {
                    if (m_LEqtGroupElt[i].m_Value.IsSameValue(m_LUndoCard[j]) &&
                        m_LEqtGroupElt[i].m_Value.m_IsRecto == m_LUndoCard[j].m_IsRecto)
                    {
                        // Undo entries are pointed at the current deck children with the same
                        // value and side, so a later DoUndo shows the card actually in the deck.
                        m_LUndoCard[j] = m_LEqtGroupElt[i].m_Value;
                    }
                }
            }
        }

        //Decorelate complex only from the value not from the ID because clone change it.
        private bool ContainCpxValue(CardElementComplex _cardCpx)
        {
            // Matches on absolute value in either sign rather than on identity, since clones are
            // different objects.
            for (int i = 0; i < m_LEqtGroupElt.Count; i++)
            {
                if (m_LEqtGroupElt[i].m_Value is CardElementComplex &&
                    m_LEqtGroupElt[i].m_Value.CompareAbsoluteValue(_cardCpx) != ComparedAbsoluteValue.DifferentValue)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
