/*
 * Removes a factor 1 from a product, either by tap, by a swipe gesture, or automatically during
 * simplification. CanExecute records the card in m_Card, along with two position flags: whether it
 * is a positive (upper) factor and whether it is not the first factor of its sign. ExecuteDragEnd
 * filters swipe directions and, when a drag kills, sets m_KillByDrag before calling ExecuteClic.
 * ExecuteClic refuses to remove the only positive factor. Otherwise it plays a directional kill
 * animation, optionally zooms the product, then destroys the card and refreshes the board.
 * TrySimplify repeats SimplifySide on each side until a full pass removes nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleKill1 : RlRuleBase
    {
        /// <summary>
        /// Set by CanExecute; ExecuteDragEnd and ExecuteClic read it, so CanExecute must run first
        /// for the same card.
        /// </summary>
        public Card m_Card;
        /// <summary>
        /// Tells ExecuteClic to take the animation direction from the swipe rather than from the
        /// card's position.
        /// </summary>
        public bool m_KillByDrag = false;

        /// <summary>
        /// True when the card is a positive factor of its product, that is, on the upper side.
        /// </summary>
        public bool m_IsOnUpperSide = true;
        /// <summary>
        /// False when the card is the first element of its sign in the product, as computed in
        /// CanExecute.
        /// </summary>
        public bool m_IsOnRightSide = true;

        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            // Cleared on every check, so a previous drag never leaks into a later tap.
            m_KillByDrag = false;

            if (_Card == null)
                return false;

            if (!(_Card is CardElementNumber))
                return false;

            if ((_Card as CardElementNumber).m_Value != 1)
                return false;

            if (LevelFunc.CardIsOnDeck(_Card))
                return false;

            m_Card = _Card;

            Card gp = _Card.parent; ;
            bool hasSeenPositiv = false;
            bool hasSeenNegativ = false;

            if (gp != null && gp is CardGroupMult)
            {
                CardGroupMult _gm = (CardGroupMult)gp;

                if (_gm.CardIsPositiv(_Card))
                    m_IsOnUpperSide = true;
                else
                    m_IsOnUpperSide = false;

                m_IsOnRightSide = true;

                // Scans the factors up to the card while tracking which signs appeared earlier.
                // Example: in a·1/b, the 1 follows the positive a, so the flag stays true; in
                // 1·a/b, it is the first positive, so the flag becomes false. The same test
                // applies to negative factors with earlier negatives.
                for (int i = 0; i < _gm.Count(); i++)
                {
                    if (_gm.m_LEqtGroupElt[i].m_Value == _Card)
                    {
                        if (_gm.m_LEqtGroupElt[i].m_Positiv && !hasSeenPositiv)
                            m_IsOnRightSide = false;

                        if (_gm.m_LEqtGroupElt[i].m_Positiv || hasSeenNegativ)
                            break;

                        m_IsOnRightSide = false;
                        break;
                    }

                    if (_gm.m_LEqtGroupElt[i].m_Positiv)
                        hasSeenPositiv = true;
                    else
                        hasSeenNegativ = true;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns false without killing when m_Card is unset or the gesture lacks swipe timing.
        /// </summary>
        public override bool ExecuteDragEnd(MouseController.Evt _Evt, Card _Card)
        {
            if (m_Card == null)
                return false;

            if (MouseController.HasSwipeTiming(_Evt) == false)
                return false;

            Card current = m_Card;

            CardGroupMult parent = current.parent as CardGroupMult;
            if (parent != null)
            {
                // Leftmost and rightmost matter because several swipe directions are refused only
                // at an end of the product.
                bool isLeft = parent.IsCardTheLeftMostElt(m_Card);
                bool isRight = parent.IsCardTheRightMostElt(m_Card);

                //We don't want to allow swipe forward to kill 1x1 when we are able to createa a 1/x on x-1...
                if (MouseController.m_SwipeDirection == MouseController.SwipeDirection.Down)
                {
                    // A straight down swipe never kills. It reports false when the rule
                    // "CreateAOnA" is active, and true otherwise.
                    if (RlRuleMgr.m_Inst.IsRulesActivated("CreateAOnA"))
                    {
                        return false;
                    }
                    return true;
                }
                else if (MouseController.m_SwipeDirection == MouseController.SwipeDirection.DownRight && isRight)
                {
                    if (RlRuleMgr.m_Inst.IsRulesActivated("CreateAOnA"))
                    {
                        return false;
                    }
                    return true;
                }
                else if (MouseController.m_SwipeDirection == MouseController.SwipeDirection.DownLeft && isLeft)
                {
                    if (RlRuleMgr.m_Inst.IsRulesActivated("CreateAOnA"))
                    {
                        return false;
                    }
                    return true;
                }
                else if (MouseController.m_SwipeDirection == MouseController.SwipeDirection.UpRight && isRight)
                    return false;
                else if (MouseController.m_SwipeDirection == MouseController.SwipeDirection.UpLeft && isLeft)
                    return false;
                else if (isLeft && MouseController.m_SwipeDirection == MouseController.SwipeDirection.Left)
                    return false;
                else if (isRight && MouseController.m_SwipeDirection == MouseController.SwipeDirection.Right)
                    return false;
            }

            // Every swipe not caught above counts as a drag kill.
            m_KillByDrag = true;
            ExecuteClic(_Evt, m_Card);
            return true;
        }

        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            // The move is counted before the forbidden check, so a refused kill still adds a move.
            LevelController.AddAMove();

            //forbid killing the last positive term
            bool isLeftElt = ((m_Card.parent as CardGroupMult).IsCardTheLeftMostElt(m_Card));
            CardGroup newGp = (CardGroup)_Card.parent;
            if (newGp != null && newGp is CardGroupMult)
            {
                CardGroupMult _cgLeft = (CardGroupMult)newGp;
                // Removing the only positive factor is refused, with the forbidden animation and
                // sound.
                if (_cgLeft.CardIsPositiv(_Card) && _cgLeft.CountPositiv() == 1)
                {
                    StartAction(new ActionAnimKill1Forbidden(_Card));
                    StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_WrongSolution_tuer1"));
                    return;
                }
            }
            

            ActionSerie _act = new ActionSerie();
            // Left is the default, and it is kept for any swipe direction not listed in the
            // switch.
            ActionAnimKill1.Direction _dir = ActionAnimKill1.Direction.Left;

            if (m_KillByDrag)
            {
                switch(MouseController.m_SwipeDirection){
                    case MouseController.SwipeDirection.Left:
                    case MouseController.SwipeDirection.UpLeft:
                    case MouseController.SwipeDirection.DownLeft:
                        _dir = ActionAnimKill1.Direction.Left;
                        break;
                    case MouseController.SwipeDirection.Right:
                    case MouseController.SwipeDirection.UpRight:
                    case MouseController.SwipeDirection.DownRight:
                        _dir = ActionAnimKill1.Direction.Right;
                        break;
                    case MouseController.SwipeDirection.Up:
                        if (!isLeftElt)
                            _dir = ActionAnimKill1.Direction.Left;
                        else
                            _dir = ActionAnimKill1.Direction.Right;
                        break;
                }
            }
            else
            {
                // For a tap, only the first child gets a position-based direction; every other
                // card goes left.
                if (_Card.GetIndexInParent() == 0)
                {
                    if (!isLeftElt)
                        _dir = ActionAnimKill1.Direction.Left;
                    else
                        _dir = ActionAnimKill1.Direction.Right;
                }
            }
            

            ActionParallel _actP = new ActionParallel();

            //Animation KO avec Zoom div
            float _anim_time_ratio = 0.1f;
            // 0.1 is the animation time ratio. Because movement is not blocked, the zoom below can
            // run alongside.
            ActionAnimKill1 act = new ActionAnimKill1(_Card, _dir, _anim_time_ratio);
            act.m_BlockMovement = false;

            _actP.AddAction(act);

            // Applies only when the card is the first of its sign and the product has more
            // positives than negatives.
            if (!m_IsOnRightSide && newGp.CountPositiv() > newGp.CountNegativ())
            {
                float wX = _Card.m_WG2.width;

                // The shift is halved when negatives exist and the positives exceed them by
                // exactly one. Example: with a card width of 40, three positives and two
                // negatives, the product slides by 20.
                if(newGp.CountNegativ()>0 && newGp.CountPositiv() == newGp.CountNegativ()+1)
                    wX = wX / 2;
                Vector2 _ctrGp2 = new Vector2(newGp.m_WG2.x + wX , newGp.m_WG2.y);

                // The zoom is limited to cards at most two levels below the board level, and it
                // lasts as long as the kill animation.
                if (m_Card.CountLevel() <= Card.m_BoardLevel + 2)
                {
                    float _time = act.m_HowLong;
                    ActionCardZoom _act2 = new ActionCardZoom(newGp, _ctrGp2, newGp.m_ZG2, _time);
                    _actP.AddAction(_act2);
                }
            }

            _act.AddAction(_actP);

            // The destroy is queued after the parallel animation, so the card disappears only once
            // the animation and zoom finish.
            ActionCardDestroy _actD = new ActionCardDestroy(_Card);
            _act.AddAction(_actD);
            _act.AddAction(new ActionRefreshBoard());
            StartAction(_act);
            StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_Kill1"));
        }

        /// <summary>
        /// Each side is simplified repeatedly because SimplifySide stops after its first removal.
        /// The method returns true if any pass changed something.
        /// </summary>
        public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
        {   
            bool ret = false;

            CardGroupAdd _gaLeft = _Eqt.m_LeftSide as CardGroupAdd;
            CardGroupAdd _gaRight = _Eqt.m_RightSide as CardGroupAdd;

            bool reloop = false;

            do
            {
                reloop = SimplifySide(ref _gaLeft);
                if (reloop == true)
                    ret = true;
            }
            while (reloop == true);

            do
            {
                reloop = SimplifySide(ref _gaRight);
                if (reloop == true)
                    ret = true;
            }
            while (reloop == true);
            return ret;
        }

        /// <summary>
        /// Collects every product under the side, including nested ones, and removes at most one
        /// factor 1 per call.
        /// </summary>
        private bool SimplifySide(ref CardGroupAdd _Gp)
        {
            List<CardGroupMult> _ListMcg = new List<CardGroupMult>();
            _Gp.GetLGpMultRecursiv(ref _ListMcg);
            foreach (CardGroupMult _mcg in _ListMcg)
            {
                int _nbPos = 0;
                int _nbNeg = 0;
                CardGroup.EqtGroupElt _toKill = null;
                for (int i = 0; i < _mcg.m_LEqtGroupElt.Count; i++)
                {
                    if (_mcg.m_LEqtGroupElt[i].m_Positiv == false)
                    {
                        _nbNeg++;
                    }
                    else
                    {
                        _nbPos++;
                    }

                    // Only the last "1" in the product is remembered, because later ones overwrite
                    // _toKill.
                    if (_mcg.m_LEqtGroupElt[i].m_Value is CardElementNumber)
                    {
                        if ((_mcg.m_LEqtGroupElt[i].m_Value as CardElementNumber).m_StrValue == "1")
                        {
                            _toKill = _mcg.m_LEqtGroupElt[i];
                        }
                    }
                }

                // don't kill the only positive variable or term (to avoid an undesired equation result)
                if (_nbNeg > 0 && _nbPos == 1 && _toKill != null && _toKill.m_Positiv == true)
                    continue;
                
                //We can killOne here:
                if (_toKill != null)
                {
                    _mcg.m_LEqtGroupElt.Remove(_toKill);
                    // A product left with a single element is replaced by a clone of that element.
                    // The replacement goes into its parent sum, or into the side itself when the
                    // parent is not a CardGroupAdd.
                    if (_mcg.m_LEqtGroupElt.Count == 1)
                    {
                        Card temp = _mcg.m_LEqtGroupElt[0].m_Value.Clone();
                        CardGroupAdd _owner = (_mcg.parent as CardGroupAdd) ?? _Gp;
                        _owner.RemoveChild(_mcg);
                        _owner.Add(temp);
                    }
                  
                    // Returning right away avoids continuing over a list taken before the tree
                    // changed; the caller loops to rescan.
                    return true;
                }
            }

            return false;
        }
    }
}
