using System;
using UnityEngine;

using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Rules {
/// <summary>
/// Flips a card that sits in the deck; it adds no move to the count.
/// </summary>
public class RlRuleTurnInDeck : RlRuleBase
{
    public override bool    CanExecute(MouseController.Evt _Evt, Card _Card)
    {
        if (_Card == null)
            return false;

        // Capsules and empty bubbles are not turned even when in the deck.
        if (_Card is CardCapsule)
        {
            // don+t turn the capsule itself
            // capsule not trigger this action
            return false;
        }

        // just for turning card in deck
        if (!LevelFunc.CardIsOnDeck(_Card))
            return false;

        //ignore empty bubble
        if (_Card is CardElementBubble)
            return false;

        return true;
    }

    /// <summary>
    /// Returning false keeps the click from also being handled as a drop by the generic rule.
    /// </summary>
    public override bool    ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
                            {
        // clic should not trigger a second event at rlruleany
        return false;
    }


    public override void    ExecuteClic(MouseController.Evt _Evt, Card _Card)
                            {
        // all following event are for card on the board
        TurnCard(_Card);
    }

    //////////////////
    // internal rule code
    //////////////////

    private void             TurnCard(Card _Card) {
        ActionSerie Action = new ActionSerie();

        ActionCardTurn ActionCardTurn = new ActionCardTurn(_Card, 0.5f);
        Action.AddAction(ActionCardTurn);

        ActionBlockInput abu = new ActionBlockInput(m_Name);
        Action.AddAction(abu);

        ActionRefreshBoard arb = new ActionRefreshBoard();
        Action.AddAction(arb);

        StartAction(Action);


        StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInDeck"));
    }


}
}
