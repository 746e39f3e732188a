/*
 * Animates a numerator card and a dragged card merging into a "1". A clone of the numerator and
 * the dragged card are moved onto the numerator's on-screen spot, pulled apart, enlarged and
 * tilted. They are then turned back and shrunk to the centre while a new number-1 card grows in
 * their place. In the equation itself, the original numerator is replaced at once by a hidden 1
 * card, which is shown when the animation ends. The temporary cards live in
 * LevelController.instance.m_LCardInde while the series runs, and EndAction removes them.
 */
using System ;
using System.Collections.Generic ;

using UnityEngine ;

using TalreLin.Algebra.Core.Actions.ActionStandard ;
using TalreLin.Algebra.Core.Rules ;
using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Levels ;

namespace TalreLin.Algebra.Core.Actions.ActionCard
{
    public class ActionAnimAdivA :  ActionCardBase
    {
        ActionSerie m_ActSerie = new ActionSerie();
        ActionParallel m_ActShowNumDenum = new ActionParallel();
        ActionParallel m_ActHideNumDenum = new ActionParallel();

        private bool m_DoAction = false ;
        Card m_CardNum;
        Card m_CardNumOriginal;

        Card m_CardDrag;

        Card CardOneCopie;

        public ActionAnimAdivA( Card _cardDen, Card _cardNum, Card _cardDrag)
        {
            m_CardDrag = _cardDrag;
            m_CardNumOriginal = _cardNum;
            // The clone can be moved and scaled without touching the card that sits in the
            // equation tree.
            m_CardNum = m_CardNumOriginal.Clone();
        }


        public override void StartAction()
        {
            new ActionDelegate ().m_DoAction = true;
            m_DoAction = true ;
            // These are read before the original is replaced further down, so the whole animation
            // uses the old card's placement.
            Rect r = m_CardNumOriginal.m_DplMgrComputedRect;
            Vector2 currentZoom = m_CardNumOriginal.m_DplMgrComputedZoom;
            
            // The 1 card starts hidden, at the centre of the numerator's rectangle, with zero
            // zoom. The delegate step shows it, and the hide step grows it to the numerator's
            // position and zoom.
            CardOneCopie = new CardElementNumber (1, RlRuleMgr.PreferedCardType);
            CardOneCopie.m_WG2 = CardOneCopie.m_WL2 = r;
            CardOneCopie.m_WG2.x = CardOneCopie.m_WL2.x= r.center.x;
            CardOneCopie.m_WG2.y = CardOneCopie.m_WL2.y = r.center.y;
            CardOneCopie.m_ZL2.x = 0;
            CardOneCopie.m_ZL2.y = 0;
            CardOneCopie.ShowCard(false);
            LevelController.instance.m_LCardInde.Add(CardOneCopie);

            // The clone takes the original's global rectangle and zoom as its local ones, so it
            // first appears exactly over the original.
            m_CardNum.m_WL2 = m_CardNumOriginal.m_WG2;
            m_CardNum.m_ZL2 = m_CardNumOriginal.m_ZG2;
            LevelController.instance.m_LCardInde.Add(m_CardNum);
            LevelController.instance.m_LCardInde.Add(m_CardDrag);

            
            ActionParallel p = new ActionParallel();
            // First step: both moving cards snap to the numerator's computed position and zoom in
            // 0.1 s.
            p.AddAction (new ActionCardZoom(m_CardDrag, new Vector2( m_CardNumOriginal.m_DplMgrComputedRect.x, m_CardNumOriginal.m_DplMgrComputedRect.y), m_CardNumOriginal.m_DplMgrComputedZoom, 0.1f));
            p.AddAction (new ActionCardZoom(m_CardNum, new Vector2( m_CardNumOriginal.m_DplMgrComputedRect.x, m_CardNumOriginal.m_DplMgrComputedRect.y), m_CardNumOriginal.m_DplMgrComputedZoom, 0.1f));
            m_ActSerie.AddAction (p);

            Vector2 pos = new Vector2 (r.x, r.y );
            Vector2 zoom = currentZoom;
            // Zoom grows by a fifth: (1, 1) becomes (1.2, 1.2). The offsets (-15, -5) and (15, 5)
            // pull the two cards apart, and the rotations of -30 and 30 tilt them away from each
            // other.
            m_ActShowNumDenum.AddAction (new ActionCardZoom(m_CardNum, pos + new Vector2(-15, -5), zoom + new Vector2(zoom.x/5, zoom.y/5), 0.1f));
            m_ActShowNumDenum.AddAction (new ActionCardZoom(m_CardDrag, pos + new Vector2(15, 5), zoom + new Vector2(zoom.x/5, zoom.y/5), 0.1f));
            m_ActShowNumDenum.AddAction (new ActionCardRotation(m_CardNum, -30));
            m_ActShowNumDenum.AddAction (new ActionCardRotation(m_CardDrag, 30)); 

            // Placed between the show and hide steps, this delegate makes the 1 card visible just
            // as the shrink begins.
            ActionDelegate delg = new ActionDelegate();
            delg.StartActionEvent += () => {CardOneCopie.ShowCard(true);};



            // During the hide step, all moves take 0.6 s: both cards turn to 10 and -10, shrink to
            // zero at the rectangle centre, and the 1 card grows to pos and zoom.
            float time = 0.6f;
            m_ActHideNumDenum.AddAction (new ActionCardRotation(m_CardNum, 10, time));
            m_ActHideNumDenum.AddAction (new ActionCardRotation(m_CardDrag, -10, time));
            m_ActHideNumDenum.AddAction (new ActionCardZoom(m_CardNum, r.center, Vector2.zero, time));
            m_ActHideNumDenum.AddAction (new ActionCardZoom(m_CardDrag, r.center, Vector2.zero, time));
            m_ActHideNumDenum.AddAction (new ActionCardZoom(CardOneCopie, pos, zoom, time));

            m_ActSerie.AddAction (m_ActShowNumDenum);
            m_ActSerie.AddAction (delg);        
            m_ActSerie.AddAction (m_ActHideNumDenum);

            // The series is started here, and DoAction only advances it.
            m_ActSerie.StartAction();

            Card mEr = new CardElementNumber (1, RlRuleMgr.PreferedCardType);
            // From here on m_CardNumOriginal refers to the hidden replacement, which EndAction
            // shows.
            m_CardNumOriginal. parent.ReplaceChild (m_CardNumOriginal, mEr);
            m_CardNumOriginal = mEr;
            m_CardNumOriginal.ShowCard (false);
        }

        void InitData ()
        {
        }

        /// <summary>
        /// Runs in two phases. While the series runs it returns true. Once the series reports it is
        /// done, the flag is cleared, and the next call runs EndAction and returns false.
        /// </summary>
        public override bool DoAction()
        {
            if ( m_DoAction == false )
            {
                EndAction() ;
                return false ;
            }
            if (!m_ActSerie.DoAction()) {
                m_DoAction = false;
            }
            
            return true ;
        }




        /// <summary>
        /// Removes the three temporary cards from the level's card list and shows the replacement 1
        /// card.
        /// </summary>
        public override void EndAction()
        {
            LevelController.instance.m_LCardInde.Remove (m_CardDrag);
            LevelController.instance.m_LCardInde.Remove (m_CardNum);
            m_CardNumOriginal.ShowCard (true);
            LevelController.instance.m_LCardInde.Remove( CardOneCopie);

        }

    
    }
}
