/*
 * Removes a zero number card from a sum or product, either on the player's tap or drag, or
 * automatically during simplification and verification. CanExecute accepts the card. ExecuteClic
 * then picks the card or group to delete through GetKillTarget and refuses with forbidden feedback
 * in protected cases. Otherwise it queues a kill animation or calls DestroyOrRespawn. TrySimplify
 * and ApplyRule both gather every "0" leaf through LookFor0 and destroy each kill target at once.
 * ApplyRule does this on a clone and records the result as a new verification node.
 */
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleKill0 : RlRuleBase
    {
        /// <summary>
        /// Accepts only a number card that is zero and whose direct parent is a sum or a product.
        /// </summary>
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
                return false;

            if (!(_Card is CardElementNumber))
                return false;

            if (!(_Card as CardElementNumber).Is0())
                return false;

            // Inside a product, a zero already owned by a running ActionAnimKillZero is refused,
            // so the same kill cannot be queued twice.
            if (_Card.parent is CardGroupMult)
            {
                List<ActionCardBase> ls_action = ScPlayBase.m_CurrentScene.actionManager.GetLActionCBFromCard(_Card);
                for (int i = 0; i < ls_action.Count; i++)
                {
                    ActionCardBase action = ls_action[i];
                    if (action is ActionAnimKillZero)
                        return false;
                }
            }
            
            Card _group = _Card.parent;
            if (_group != null)
            {
                if (_group is CardGroupAdd || _group is CardGroupMult)
                    return true;
            }

            return false;
        }

        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            // The target starts as the zero itself, or as an enclosing product chosen by
            // GetKillTarget.
            Card _group = GetKillTarget(_Card);

            if (_Card.parent is CardGroupAdd)
            {
                CardGroupAdd _gpa = (CardGroupAdd)_Card.parent;
                // A bracketed sum holding only this zero and sitting in a product widens the
                // target to that product; for example, tapping the zero in 3·(0) targets all of
                // 3·(0).
                if (_gpa.m_Bracket != null && _gpa.m_LEqtGroupElt.Count == 1 && _gpa.parent is CardGroupMult)
                {
                    _group = _gpa.parent;
                }
            }
            
            //Security check, if there is less than 3 terms containing x (parent x * ?, x * ?, x)
            //you cannot destroy it is game over
            bool isXEmptying = false;
            if (_group is CardGroup)
            {
                // isXEmptying is set only when the target is a CardGroup; a bare element target
                // never triggers the x check.
                isXEmptying = LevelFunc.GroupContainsLastRemainingXInstances((CardGroup)_group);
               
            }

            //When deleting 0 in (x-1)*0 or 0*(x-1) it tries to delete the other x-1....
            if ((((CardGroup)_Card.GetBoardParent()).m_LEqtGroupElt.Count == 1  && ((CardGroup)_Card.GetBoardParent()).m_LEqtGroupElt[0].m_Value.IsAGroup() == false) ||
               (_Card is CardElementString && (_Card as CardElementString).m_Locked) || isXEmptying)
            {
                // Reached when the board-level group has a single non-group element, when the card
                // is a locked string, or when removal would leave no x. In these cases only
                // feedback is played and no move is counted.
                StartAction(new ActionAnimKill1Forbidden(_Card));
                StartAction(ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_A_WrongSolution_tuer1"));
                if (isXEmptying)
                {
                    ScPlayHelp.m_PopupXEliminationError.OpenPopup();
                }
                return;
            }

            ActionSerie _act = new ActionSerie();

            // A group target gets the animated kill and counts as a move; an element target goes
            // through DestroyOrRespawn without adding a move.
            if (_group.IsAGroup())
            {
                _act.AddAction(new ActionAnimKillZero(_Card, (CardGroup)_group));
                LevelController.AddAMove();
            }
            else
            {
                DestroyOrRespawn(_group);
            }
            
            _act.AddAction(new ActionRefreshBoard());
            StartAction(_act);
            
            ScPlayBase.m_CurrentScene.SetAvatarState(MthDecorAvatar.State.Kill0, _Card);
        }

        public override void ExecuteDragStart(MouseController.Evt _Evt, Card _Card)
        {
            ExecuteClic(_Evt, _Card);
        }

        /// <summary>
        /// Walks up from the zero. Example: for 2·(3·0), the zero's product 3·0 is the only element
        /// of a sum that is a factor of the outer product, so the whole 2·(3·0) is returned. A zero
        /// not in a product is returned itself.
        /// </summary>
        private Card GetKillTarget(Card _Card)
        {
            Card _group = _Card;

            if (_Card.parent is CardGroupMult)
            {
                _group = _Card.parent;
                //This is AxAx where only the second A is a group (CardGroupMult) in a multiplication CardGroupAdd in a CardGroupMult we want the whole card 
                if (_group.parent is CardGroupAdd &&
                    _group.parent.parent is CardGroupMult &&
                    (_group.parent as CardGroupAdd).m_LEqtGroupElt.Count == 1)
                {
                    _group = _group.parent.parent;
                }
            }
            return _group;
        }

        /// <summary>
        /// Depth-first scan that appends every non-group element whose string value is "0". Each
        /// non-group element is cast to CardElementString.
        /// </summary>
        public void LookFor0(CardGroup _gp, ref List<Card> _List)
        {
            foreach (CardGroup.EqtGroupElt _elt in _gp.m_LEqtGroupElt)
            {
                if (_elt.m_Value.IsAGroup())
                    LookFor0(_elt.m_Value as CardGroup, ref _List);
                else if (((CardElementString)_elt.m_Value).m_StrValue == "0")
                    _List.Add(_elt.m_Value);
            }
        }

        /// <summary>
        /// Returns true as soon as any zero is found. Each target is destroyed immediately through
        /// DoAction, so the equation is already changed when this returns.
        /// </summary>
        public override bool TrySimplify(ref CardLine _Eqt, List<Card> _LCard)
        {
            bool ret = false;

            List<Card> _AllZeroRight = new List<Card>();

            LookFor0(_Eqt.m_LeftSide as CardGroup, ref _AllZeroRight);
            LookFor0(_Eqt.m_RightSide as CardGroup, ref  _AllZeroRight);

            if (_AllZeroRight.Count > 0)
                ret = true;

            foreach (Card _card in _AllZeroRight)
            {
                // not to mess up the KillCounter for the player we're doing the kill automatically
                ActionCardDestroy _act = new ActionCardDestroy(GetKillTarget(_card));
                StartAction(_act);
                _act.DoAction();
            }

            return ret;
        }

        public override void ApplyRule(ref VerificationManager.VfNode _CurrentNode, ref VerificationManager.VfNode[] _ANode, ref int _NbNode, CardLine _eqt, List<Card> _LCard, bool _ForcedAction = false) 
        {
            List<Card> _AllZeroRight = new List<Card>();
            // Works on a clone so the caller's equation stays as it was; the destroys below affect
            // only the clone's cards.
            CardLine currentEqt = _eqt.Clone() as CardLine;

            LookFor0(currentEqt.m_LeftSide as CardGroup, ref _AllZeroRight);
            LookFor0(currentEqt.m_RightSide as CardGroup, ref  _AllZeroRight);

            foreach (Card _card in _AllZeroRight)
            {
                // not to mess up the KillCounter for the player we're doing the kill automatically
                ActionCardDestroy _act = new ActionCardDestroy(GetKillTarget(_card));
                StartAction(_act);
                _act.DoAction();
            }

            // The new node takes index _NbNode, records the current node as its parent and sits
            // one layer deeper. _ANode must have room at _NbNode.
            _ANode[_NbNode] = new VerificationManager.VfNode(currentEqt, _NbNode, _CurrentNode.m_MyID, _CurrentNode.m_MyCouche + 1);
            _NbNode++;
        }
    }
}
