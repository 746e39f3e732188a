/*
 * Animates a marker stroke drawn around an equation line, one side at a time. The constructor pads
 * the line's visible rect by m_border and places four zero-length strips at its corners. DoAction
 * grows the strips in turn: top going right, right going down, bottom going left, left going up.
 * Each side gets eased speed, one of three sounds at its start, and a 0.1 second pause before the
 * next side. OnGUI paints every strip up to the current one. m_ActualIndex is the shared progress
 * counter: 0 to 3 while drawing and 4 when done, after which DoAction stops the action.
 */
using System;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Utilities;
using UnityEngine;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionEncircleEq : ActionBase
    {
        public bool m_DoAction;

        public CardLine m_Eqt;

        public Texture2D m_DrawableTexture;
        private Texture2D m_EncircleTxt;
        private Texture2D m_EncircleTxt2;
        private Rect m_RctEqt;
        private Rect m_LineUp = new Rect( 0f, 0f, 0f, 0f );
        private Rect m_LineDown = new Rect( 0f, 0f, 0f, 0f );
        private Rect m_LineRight = new Rect( 0f, 0f, 0f, 0f );
        private Rect m_LineLeft = new Rect( 0f, 0f, 0f, 0f );
        private float m_Timer;
        private float m_PauseTimer;
        /// <summary>
        /// Stroke thickness before screen adaptation. It is the height of the horizontal strips and
        /// the width of the vertical ones.
        /// </summary>
        public float m_Tickness = 10f;
        public float m_Speed = 5f;
        /// <summary>
        /// Reset value for m_Speed at start and after each finished side; m_Speed is the value that
        /// changes every frame.
        /// </summary>
        public float m_SpeedStd = 60f;
        int m_ActualIndex;
        public bool m_Init;
        private Rect[] m_RctTab;
        /// <summary>
        /// Gap kept between the equation's visible rect and the stroke on every side.
        /// </summary>
        private float m_border = 15f;
        int m_Sign = 1;

        public ActionEncircleEq( CardLine _eqt )
        {
            m_Eqt = _eqt;

            m_EncircleTxt = Resources.Load( "Images/Fx/Encirc" ) as Texture2D;
            m_EncircleTxt2 = Resources.Load( "Images/Fx/Encirc2" ) as Texture2D;

            m_RctEqt = m_Eqt.GetVisibleSizePos();

            Vector2 PosUp = new Vector2( m_RctEqt.x - m_border, m_RctEqt.y - m_border );
            Vector2 PosUpR = new Vector2( m_RctEqt.x + m_RctEqt.width + m_border, m_RctEqt.y - m_border );
            Vector2 PosDown = new Vector2( m_RctEqt.x - m_border, m_RctEqt.y + m_RctEqt.height + m_border );
            Vector2 PosDownR = new Vector2( m_RctEqt.x + m_RctEqt.width + m_border, m_RctEqt.y + m_RctEqt.height + m_border );

            m_LineUp = new Rect( PosUp.x, PosUp.y, 0, m_Tickness );
            m_LineDown = new Rect( PosDownR.x, PosDownR.y, 0, m_Tickness );
            m_LineLeft = new Rect( PosDown.x, PosDown.y, m_Tickness, 0 );
            m_LineRight = new Rect( PosUpR.x, PosUpR.y, m_Tickness, 0 );
            // Array order is drawing order: top, right, bottom, left, matching the DoAction
            // switch. Rect is a struct, so the array holds copies, and later growth changes only
            // these entries, not the m_Line fields.
            m_RctTab = new Rect[4];
            m_RctTab[0] = m_LineUp;
            m_RctTab[1] = m_LineRight;
            m_RctTab[2] = m_LineDown;
            m_RctTab[3] = m_LineLeft;
        }

        public override void StartAction()
        {
            m_DoAction = true;
            m_ActualIndex = 0;
            m_Speed = m_SpeedStd;
            m_Init = true;
        }

        public override bool DoAction()
        {
            // If the manager calls DoAction before StartAction, the action starts itself.
            if( !m_Init ) StartAction();
            if( !m_DoAction ) return false;

            float Size = 0;

            // Target length of the current side. Example for a 200 x 40 rect with a border of 15:
            // top 200+30+5=235, right 40+30+8=78, bottom 200+15+8=223, left 40+15=55. The negative
            // sign makes the bottom strip grow leftwards and the left strip grow upwards.
            switch( m_ActualIndex )
            {
                case ( 0 ):
                    Size = m_RctEqt.width + m_border * 2 + 5;
                    m_Sign = 1;
                    break;
                case ( 1 ):
                    Size = m_RctEqt.height + m_border * 2 + 8;
                    m_Sign = 1;
                    break;
                case ( 2 ):
                    Size = m_RctEqt.width + m_border + 8;
                    m_Sign = -1;
                    break;
                case ( 3 ):
                    Size = m_RctEqt.height + m_border;
                    m_Sign = -1;
                    break;
            }

            // Nothing grows during the pause between sides. When the pause runs out the next side
            // starts, and after the fourth side the index reaches 4.
            if( m_PauseTimer > 0f )
            {
                m_PauseTimer -= Time.deltaTime;
                if( m_PauseTimer <= 0 )
                    m_ActualIndex += 1;
            }
            else
                if( m_ActualIndex < 4 )
                {
                    // m_Timer is 0 only on a side's first frame, so each side plays one sound.
                    // Random.Range's upper bound is exclusive, so the suffix is 1, 2 or 3.
                    if( m_Timer == 0f )
                    {
                        string _snd = "Sons/Snd_Marqueur";
                        int _i = UnityEngine.Random.Range( 0, 3 ) + 1;
                        AudioManager.PlayClip2D( _snd + _i.ToString(), 1 );
                    }
                    m_Timer += Time.deltaTime;

                    // Speed rises 6% per frame while the strip is under half its target and falls
                    // 6% per frame after that, so each side speeds up and then slows down.
                    // Per-frame growth is deltaTime * 20 * m_Speed.
                    if( ( Mathf.Abs( m_RctTab[m_ActualIndex].width ) * 100 / Size ) < 50 )
                        m_Speed *= 1.06f;
                    else
                        m_Speed *= 0.94f;

                    if( m_ActualIndex % 2 == 0 )
                    {
                        if( Mathf.Abs( m_RctTab[m_ActualIndex].width ) < Size )
                            m_RctTab[m_ActualIndex].width += Time.deltaTime * 20 * m_Speed * m_Sign;
                        if( Mathf.Abs( m_RctTab[m_ActualIndex].width ) >= Size )
                        {
                            // Snaps to exactly the target with its sign, removing any overshoot
                            // from the last step, then resets speed and timer and starts the
                            // pause.
                            m_RctTab[m_ActualIndex].width = Size * m_Sign;
                            m_Speed = m_SpeedStd;
                            m_Timer = 0;
                            m_PauseTimer = 0.1f;
                        }
                    }
                    else
                    {
                        if( Mathf.Abs( m_RctTab[m_ActualIndex].height ) < Size )
                            m_RctTab[m_ActualIndex].height += Time.deltaTime * 20 * m_Speed * m_Sign;
                        if( Mathf.Abs( m_RctTab[m_ActualIndex].height ) >= Size )
                        {
                            m_RctTab[m_ActualIndex].height = Size * m_Sign;
                            m_Speed = m_SpeedStd;
                            m_Timer = 0;
                            m_PauseTimer = 0.1f;
                        }
                    }
                }
                else
                {
                    m_DoAction = false;
                }

            return true;
        }

        //Déclenché quand l'action est finit (en attente d'être supprimée.)
        public override void EndAction()
        {
        }

        /// <summary>
        /// Draws strips 0 to m_ActualIndex, capped at 3, so finished sides stay visible next to the
        /// one in progress. When the history offset's y passes 150, strips move down by the excess;
        /// an offset of 400 moves them 250. Drawing happens only on Repaint events. Horizontal
        /// strips keep 7-unit left and right borders and vertical strips keep 7-unit top and bottom
        /// borders.
        /// </summary>
        public override bool OnGUI()
        {
            Rect l_MyRect;

            for( int i = 0; i < m_ActualIndex + 1; ++i )
            {
                if( i < 4 )
                {
                    l_MyRect = m_RctTab[i];

                    if( EquationTile.m_HistDecalage.y > 150f )
                    {
                        l_MyRect.y += EquationTile.m_HistDecalage.y - 150f;
                    }

                    if( Event.current.type.Equals( EventType.Repaint ) )
                    {
                        if( i % 2 == 0 )
                            Graphics.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect( l_MyRect, false ), m_EncircleTxt, 7, 7, 0, 0 );
                        else
                            Graphics.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect( l_MyRect, false ), m_EncircleTxt2, 0, 0, 7, 7 );
                    }
                }
            }
            return true;
        }
    }
}
