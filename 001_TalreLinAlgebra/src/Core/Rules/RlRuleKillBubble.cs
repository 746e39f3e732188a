/*
 * Handles a tap on a bracketed sum, or "bubble". CanExecute finds the bracket around the tapped
 * card through FindParentBracketRecursiv and stores it in m_Mcga. It can also require the tap to
 * fall near the bubble, and it looks up the particle objects once. ExecuteClic then either plays
 * the burst, sets m_CanSimplify on the sum and queues a board refresh, or, for an armored bracket,
 * plays the refusal feedback.
 */
using System;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Rules
{
    public class RlRuleKillBubble : RlRuleBase
    {
        /// <summary>
        /// Set by CanExecute and used by every later step, so CanExecute must precede ExecuteClic.
        /// </summary>
        private CardGroupAdd m_Mcga;
        public Card m_CardSnapped;

        UnityEngine.Texture2D m_TexCannotKillBubble;
        GameObject m_ParticleKillBubble;

        /// <summary>
        /// Secondary burst circles; CanExecute fills four of them, indexed 0 to 3.
        /// </summary>
        GameObject[] m_ParticleKillBubble2;

        #region CONDITIONS DE VALIDITE DE LA REGLE
        public bool IsBubble(Card _Card)
        {
            CardGroupAdd gp = _Card as CardGroupAdd;

            if (gp == null)
                return false;

            return gp.HasBracket();
        }

        /// <summary>
        /// Walks up from the card and stops at the first bracketed sum. It checks at most
        /// CountLevel minus two levels, so the top two levels are never returned.
        /// </summary>
        public CardGroupAdd FindParentBracket(Card _Card)
        {
            Card _current = _Card; //card snappé par la boule
            for (int i = _Card.CountLevel(); i > 2; i--)
            {
                if (IsBubble(_current))
                {
                    return _current as CardGroupAdd;
                }
                _current = _current.parent;
            }

            return null;
        }

        /// <summary>
        /// Climbs one parent per pass and re-searches from there, so the same bracket can be seen
        /// several times. _mcga_ok ends as the last unarmored bracket reached on the way up, and
        /// _mcga_last as the last bracket of any kind.
        /// </summary>
        public CardGroupAdd FindParentBracketRecursiv(Card _Card)
        {
            CardGroupAdd _mcga_last = null;
            CardGroupAdd _mcga_ok = null;
            
            CardGroupAdd _mcga_tested = FindParentBracket(_Card);

            //Brackets might be imbricated
            while (_mcga_tested != null && _mcga_tested.m_Bracket != null)
            {
                if (!_mcga_tested.m_Bracket.IsArmored())
                    _mcga_ok = _mcga_tested;

                _mcga_last = _mcga_tested;

                if (_Card.parent != null)
                {
                    _Card = _Card.parent;
                    _mcga_tested = FindParentBracket(_Card);
                }
                else _mcga_tested = null;
            }

            //try to find the first bracket without armor
            if (_mcga_ok != null)
                return _mcga_ok;

            // When every bracket found is armored, the last one found is returned, so the caller
            // can still show the armored feedback.
            return _mcga_last;
        }
        #endregion

        /// <summary>
        /// The bubble's rectangle is moved to screen space and grown by a quarter of the card size,
        /// so taps just outside the bracket still count.
        /// </summary>
        private bool IsClickedInKillZone(Vector2 _Pos, CardGroupAdd _Mcga)
        {
            Rect _eRect = GUIUtility.AdaptToScreenRect(_Mcga.m_WG2, false);
            _eRect = GeometryUtility.ExpandRect(_eRect, AppStatusManager.CardSize / 4);

            return _eRect.Contains(_Pos);
        }

        //Conditions de validité de la règle
        public override bool CanExecute(MouseController.Evt _Evt, Card _Card)
        {
            if (_Card == null)
                return false;

            Card _current = _Card; //card

            m_Mcga = FindParentBracketRecursiv(_current);
            if (m_Mcga == null || m_Mcga.m_Bracket == null)
                return false;

            // For an armored bracket, only a tap on a group goes on, to the refusal feedback; a
            // tap on a single element is not handled.
            if (m_Mcga.m_Bracket.IsArmored())
            {
                if (!_Card.IsAGroup())
                    return false;
            }

            if (AppStatusManager.UseKillBubbleCorner == true && 
                !IsClickedInKillZone(GUIUtility.AdaptToScreen(_Evt.m_Pos, false), m_Mcga))
                return false;

            // The particle objects are looked up by scene path only on the first call and then
            // kept in the fields.
            if (m_ParticleKillBubble == null)
            {
                m_ParticleKillBubble = GameObject.Find("PartKillBubble/CercleExplose");
                m_ParticleKillBubble2 = new GameObject[4];
                for (int i = 0; i < m_ParticleKillBubble2.Length; i++)
                {
                    m_ParticleKillBubble2[i] = GameObject.Find("PartKillBubble/Cercle" + i.ToString());
                }
            }
            

            return true;
        }

        //Action à réaliser dès que la regle peut être appliquée
        public override void ExecuteClic(MouseController.Evt _Evt, Card _Card)
        {
            if (m_Mcga.m_Bracket.IsArmored() == false)
            {
                CreateFinalAction(_Evt, _Card);
            }
            else
            {
                CreateActionForbidden();
            }
        }

        private void CreateActionForbidden()
        {
            // The feedback texture covers the bracket's own rectangle and is loaded once.
            Rect _r = m_Mcga.m_Bracket.m_Where;
            if (m_TexCannotKillBubble == null)
            {
                m_TexCannotKillBubble = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Anims/brackets/BulleArmureFeedback");
            }
            
            // Without the texture, nothing plays at all, not even the sound or the sign animation.
            if (m_TexCannotKillBubble == null)
                return;

            ActionShowTexture _act1 = new ActionShowTexture(_r, m_TexCannotKillBubble, 1, Color.white);

            // The texture is skipped when the preferred card type is Transparent, while the sound
            // still plays.
            if(RlRuleMgr.GetPreferedCardType() != CardPrototype.CardType.Transparent)
                StartAction(_act1);

            ActionPlaySound _act2 = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Abort");

            StartAction(_act2);

            // Both the bubble and its parent group get the sign animation; the parent is cast to
            // CardGroup.
            ActionAnimSign _act3 = new ActionAnimSign(m_Mcga, 1);
            ActionAnimSign _act4 = new ActionAnimSign((CardGroup)m_Mcga.parent, 1);

            StartAction(_act3);
            StartAction(_act4);
        }

        private void CreateFinalAction(MouseController.Evt _Evt, Card _Card)
        {
            //This count for one Move

            LevelController.AddAMove();

            // The bracket is not removed here; this flag and the queued board refresh are the only
            // changes to the equation.
            m_Mcga.m_CanSimplify = true;

            //BUBBLE KILL PARTICLES
            int _nBubblePart = 1; 
            // One secondary circle per 70 units of width, clamped to between 1 and 4. Example:
            // width 250 gives 3, width 50 gives 1, width 400 gives 4.
            _nBubblePart = Mathf.Max(1, Mathf.Min(((int)m_Mcga.m_WG2.width) / (70), m_ParticleKillBubble2.Length));
            Vector3 _BubbleV3Pos = MthDrawX.ParticuleV2ToV3(m_Mcga.m_WG2.center);
            // The main burst starts at the tap point, while the secondary circles sit at the
            // bubble's center.
            m_ParticleKillBubble.transform.localPosition = MthDrawX.ParticuleV2ToV3(_Evt.m_Pos);
            for (int i = 0; i < _nBubblePart; i++)
            {
                m_ParticleKillBubble2[i].transform.localPosition = _BubbleV3Pos;
            }

            Vector3 _bScale = new Vector3(1, 1, 1);
            // The scale follows the bubble's size relative to 500 units while z stays 1. Example:
            // a 250 by 100 bubble gives a scale of (0.5, 0.2, 1).
            _bScale.x = m_Mcga.m_WG2.width / 500;
            _bScale.y = m_Mcga.m_WG2.height / 500;

            m_ParticleKillBubble.transform.localScale = _bScale;
            for (int i = 0; i < _nBubblePart; i++)
            {
                m_ParticleKillBubble2[i].transform.localScale = _bScale;
            }

            m_ParticleKillBubble.GetComponent<ParticleSystem>().Play();
            for (int i = 0; i < _nBubblePart; i++)
            {
                m_ParticleKillBubble2[i].GetComponent<ParticleSystem>().Play();
            }
            ActionPlaySound _act2 = ActionPlaySound.CreatePlaySoundDefault("Sons/SndEff_Bubble_destroy");
            StartAction(_act2);

            StartAction(new ActionRefreshBoard());
        }
    }
}
