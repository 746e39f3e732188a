/*
 * Cross-fades a string card's texture to a given texture and back, once or several times, through
 * a series of ActionCardFadeTex steps. The card must be a CardElementString, since its prototype
 * textures are read and written through that cast. EndAction puts back the prototype's texture
 * names and textures. With m_StayTransformed it also swaps the card for a transparent "x" card at
 * the same place. DoAction advances the series, and one call after the series finishes it runs
 * EndAction and returns false.
 */
using UnityEngine ;

using TalreLin.Algebra.Core.Actions.ActionStandard ;

using TalreLin.Algebra.Core.Equations ;
using TalreLin.Algebra.Core.Rules ;
using TalreLin.Algebra.Core.Actions.ActionCard;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
	public class ActionXTransformation : ActionCard.ActionCardBase
    {
        public bool                                     m_DoAction      = false ;

        ActionSerie m_ActSerie;
        
        Texture2D m_TextureOrignale ;
        Texture2D m_TextureOrignaleInv ;
        Texture2D m_TextureFade;

        bool m_StayTransformed = false ; 
        
        float m_ElapseTime = 1 ;
        int m_NbrLoop = 1 ;
        

        public string m_TexName ;
        public string m_TexInvName ;


        public ActionXTransformation(Card _card, float _elapseTime, Texture2D _textureFade, int _NbrLoop = 1, bool _StayTransformed = false )
        {
            SetCard( _card) ;
            m_ElapseTime = _elapseTime;
            m_ActSerie = new ActionSerie();
            // The original textures are captured at construction, while the texture names are
            // captured in StartAction. EndAction writes both back.
            m_TextureOrignale = (m_Card as CardElementString).prototype.m_TexIma;
            m_TextureOrignaleInv = (m_Card as CardElementString).prototype.m_TexInv;
            m_TextureFade = _textureFade;
            m_NbrLoop = _NbrLoop;
            m_StayTransformed = _StayTransformed;
        }


        public override void StartAction()
        {
            m_DoAction       = true ;

            m_TexName = (m_Card as CardElementString).prototype.m_TexName;
            m_TexInvName = (m_Card as CardElementString).prototype.m_TexInvName;
            // With no loops there is one fade step of m_ElapseTime. Otherwise, with loops = 2 and
            // m_ElapseTime = 1 the steps are fade 2 s, original 1 s, fade 2 s, original 1 s, plus
            // a final 1 s fade when staying transformed.
            if(m_NbrLoop == 0){
                m_ActSerie.AddAction (new ActionCardFadeTex (m_Card, m_TextureFade , m_ElapseTime, 1f));
            }
            else{
                for(int i = 0; i < m_NbrLoop ; i ++){
                    m_ActSerie.AddAction (new ActionCardFadeTex (m_Card, m_TextureFade , m_ElapseTime * 2, 1f));
                    m_ActSerie.AddAction (new ActionCardFadeTex (m_Card, m_TextureOrignale , m_ElapseTime, 0.5f));
                }
                if (m_StayTransformed){
                    m_ActSerie.AddAction (new ActionCardFadeTex (m_Card, m_TextureFade , m_ElapseTime, 1f));
                }
            }
            m_ActSerie.StartAction();
        }



        public override bool DoAction()
        {
            if ( m_DoAction == false )
            {
                EndAction() ;
                return false ;
            }
            
            if (!m_ActSerie.DoAction())
                m_DoAction = false;

            return true ;
        }



        /// <summary>
        /// Besides DoAction, OnGUI also calls this whenever the flag is false.
        /// </summary>
        public override void EndAction()
        {
            (m_Card as CardElementString).prototype.m_TexName = m_TexName;
            (m_Card as CardElementString).prototype.m_TexInvName = m_TexInvName;
            
            (m_Card as CardElementString).prototype.m_TexIma = m_TextureOrignale;
            (m_Card as CardElementString).prototype.m_TexInv = m_TextureOrignaleInv;
            if (m_StayTransformed) {
                // The replacement card copies the old card's global and local rectangles, so it
                // appears in the same spot.
                CardElementString cardX = new  CardElementString("x" ,CardPrototype.CardType.Transparent);
                cardX.m_WG2 = m_Card.m_WG2;
                cardX.m_WL2 =m_Card.m_WL2;
                m_Card.parent.ReplaceChild(m_Card, cardX);
            }       
        }


        public override bool OnGUI ()
        {
            if ( m_DoAction == false )
            {
                EndAction() ;
                return false ;
            }
            // Drawing is passed on to the series, so each fade step can draw its texture.
            m_ActSerie.OnGUI();

            return true ;
        }

    }
}
