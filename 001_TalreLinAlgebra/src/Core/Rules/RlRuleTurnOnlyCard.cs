/*
 * Wraps a lone card as -1 × card and turns the card. CanExecute accepts only non-group, non-zero
 * cards outside the deck that are not bubbles and whose parent is not a CardGroupMult. ExecuteClic
 * builds the product, swaps it into the parent in the card's place, then queues the turn, input
 * blocking, a board refresh and a sound.
 */
using UnityEngine;

using TalreLin.Algebra.Core.Equations;

using TalreLin.Algebra.Core.Actions.ActionCard;

using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;

using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Rules {
public class RlRuleTurnOnlyCard : RlRuleBase
{
    private CardGroupAdd        m_Board;




    public override bool        CanExecute(MouseController.Evt _Evt, Card _Card)
    {
        if (_Card == null)
        {
            return false;
        }

        // just turn card
        if (_Card.IsAGroup())
        {
            return false;
        }

        // useless to multiply by zero
        if (_Card is CardElementNumber)
        {
            if (((CardElementNumber) _Card).Is0())
            {
                return false;
            }
        }

        // never multiply elements in deck
        if (LevelFunc.CardIsOnDeck(_Card))
        {
            return false;
        }

        // already multiply by -1
        if (_Card.parent is CardGroupMult)
        {
            return false;
        }

        //ignore bubble empty
        if (_Card is CardElementBubble)
            return false;


        return true;
    }




    public override void        ExecuteClic(MouseController.Evt _Evt, Card _Card)
    {
        LevelController.AddAMove();


        // Assumes the parent is a CardGroup; the cast throws otherwise.
        CardGroup cg = (CardGroup) _Card.parent;


        CardGroupMult cgm      = new CardGroupMult();
        // copy back x from original card
        CardElementNumber cen  = new CardElementNumber(-1, RlRuleMgr.GetPreferedCardType());

        // The -1 takes the card's local and global zoom so both factors match in size.
        cen.m_ZL2 = _Card.m_ZL2;
        cen.m_ZG2 = _Card.m_ZG2;

        cgm.Add(cen);
        cgm.Add (_Card);


        cgm.m_WL2 = _Card.m_WL2;
        // The group sits at the card's old spot, moved left by one card width scaled by the group
        // zoom, the same shift RlRuleTurnInMult applies when it adds a -1.
        cgm.m_WL2.x -= AppStatusManager.CardSize * cgm.m_ZG2.x;



        // The card's position is now relative to the new group, so it is reset to the group's
        // origin.
        _Card.m_WL2.x = 0;
        _Card.m_WL2.y = 0;


        cg.ReplaceChild (_Card, cgm);


        ActionSerie Action = new ActionSerie();
        Action.AddAction(new ActionCardTurn(_Card, 0.5f));

        ActionBlockInput abu = new ActionBlockInput(m_Name);
        Action.AddAction(abu);

        ActionRefreshBoard arb = new ActionRefreshBoard();
        Action.AddAction(arb);

        StartAction(Action);


        StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_T_TurnInMult"));

    }

}
}
