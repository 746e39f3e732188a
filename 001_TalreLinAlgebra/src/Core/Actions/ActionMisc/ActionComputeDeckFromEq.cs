/*
 * Rebuilds the level's deck from the cards currently on the equation line. StartAction clears both
 * the deck group and the prototype's list of deck card names, then seeds that list with the names
 * of a number-one card, the bubble card and a number-zero card. It then walks both sides of the
 * equation depth-first and adds each card name not already in the list. Finally it refills the
 * deck group by decoding every stored name and recomputes deck positions. DoAction then reports
 * the action as finished.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Rules;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionComputeDeckFromEq : ActionBase
    {
        public bool m_DoAction;

        public ScPlayBase m_RootScene;
        /// <summary>
        /// Built once with the preferred card type; only its prototype name is used, as the third
        /// seeded deck entry.
        /// </summary>
        public CardElementNumber m_CdZero;

        public ActionComputeDeckFromEq( ScPlayBase _ScRoot )
        {
            m_RootScene = _ScRoot;
            m_CdZero = new CardElementNumber( 0, RlRuleMgr.PreferedCardType );
        }

        public override void StartAction()
        {
            m_RootScene.levelController.m_CardGroupDeck.m_LEqtGroupElt.Clear();
            m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Clear();

            CardElementNumber tmpCE = new CardElementNumber( 1, RlRuleMgr.PreferedCardType );

            m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Add( tmpCE.prototype.m_CardName );
            m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Add( CardPrototypeBank.m_CardBubble.prototype.m_CardName );
            m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Add( m_CdZero.prototype.m_CardName );

            // Each side is cast to CardGroupAdd, so both sides must be additive groups or the cast
            // throws. The right side is walked first, so its new cards come earlier in the name
            // list.
            ComputeNewDeck( ( (CardGroupAdd)m_RootScene.levelController.GetEqtLine().m_RightSide ).m_LEqtGroupElt );
            ComputeNewDeck( ( (CardGroupAdd)m_RootScene.levelController.GetEqtLine().m_LeftSide ).m_LEqtGroupElt );

            // The cards added during the walk are dropped here. The deck is rebuilt from the name
            // list, so seeded cards and equation cards both come through the same decoding step.
            m_RootScene.levelController.m_CardGroupDeck.Clear();

            for( int index = 0; index < m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Count; ++index )
            {
                bool is_valid = true;
                // Names are decoded in list order, so the deck order is the three seeded cards,
                // then right-side cards, then left-side cards.
                Card card = CardDecoder.Decode( ref is_valid, m_RootScene.levelController.levelPrototype.m_LDeckCardStr[index] );

                m_RootScene.levelController.m_CardGroupDeck.Add( card );
            }

            m_RootScene.levelController.CreateDeckPosition();

            m_DoAction = false;
        }

        /// <summary>
        /// Recurses into groups, and each leaf must be a CardElementString or the cast throws.
        /// Duplicates are filtered by prototype name: two cards with the same name on the line give
        /// one deck entry.
        /// </summary>
        private void ComputeNewDeck( List<CardGroup.EqtGroupElt> _list )
        {
            foreach( CardGroup.EqtGroupElt elt in _list )
            {
                if( elt.m_Value.IsAGroup() )
                {
                    ComputeNewDeck( ( (CardGroup)elt.m_Value ).m_LEqtGroupElt );
                }
                else
                {
                    if( !m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Contains( ( (CardElementString)elt.m_Value ).prototype.m_CardName ) )
                    {
                        m_RootScene.levelController.m_CardGroupDeck.Add( elt.m_Value );
                        m_RootScene.levelController.levelPrototype.m_LDeckCardStr.Add( ( (CardElementString)elt.m_Value ).prototype.m_CardName );
                    }
                }
            }
        }

        // Retourne faux quand il n'y a plus rien à faire. Vrai sinon.
        public override bool DoAction()
        {
            // StartAction clears m_DoAction at its end, so the first call after it returns false.
            if( !m_DoAction ) return false;

            return true;
        }

        public override void EndAction()
        {
            base.EndAction();
        }
    }
}
