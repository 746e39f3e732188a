/*
 * Walks the end-of-level equation history and decides whether to queue the stamp action. In
 * history mode it raises the history offset, opens the panel and scrolls to the first unchecked
 * tile from index 11 on. It then checks tiles one by one against tile 10's equation, stopping at
 * the first mismatch or after the last tile. In the other mode it checks the single tile at
 * m_index, which starts at the last tile. EndAction sets the panel state, queues an ActionStamp on
 * success and gives control back to the user. CardLineHistory's static fields carry the shared
 * state throughout.
 */
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionEndLvlNoHelp : ActionBase
    {
        public enum ActionStep
        {
            ShowHist,
            PosHist,
            CheckList
        }

        /// <summary>
        /// Steps run ShowHist, then PosHist, then CheckList in history mode; the single-check mode
        /// goes straight to CheckList.
        /// </summary>
        public ActionStep m_Step = ActionStep.ShowHist;
        public float m_Timer = 0;
        /// <summary>
        /// Index of the next tile to handle. History mode begins at 11, while tile 10's equation is
        /// what CheckEqt compares every tile with.
        /// </summary>
        public int m_index = 11;
        public bool m_DoAction = true;
        public bool m_EqtChecked = false;
        public bool m_EqtFinalResult = false;
        public int m_NbrEqtChecked = 0;
        public bool m_ShowHist = false;
        /// <summary>
        /// Scroll target returned by GetScrollPos. It starts at 720 and grows by one tile height
        /// for each tile passed.
        /// </summary>
        public float VTemp = 720f;
        public bool m_Ended = false;
        public bool m_Init = false;

        public ActionEndLvlNoHelp()
        {
            m_DoAction = true;
            // The user has no control of the history from construction until EndAction.
            CardLineHistory.m_UserControl = false;
            m_Ended = false;
            m_Init = false;
        }

        public override void StartAction()
        {
            // m_CheckLine picks the mode: false runs the full history walk, true checks a single
            // tile.
            m_ShowHist = !CardLineHistory.m_CheckLine;
            m_index = CardLineHistory.m_IndexToCheck;

            if( m_ShowHist )
                m_Step = ActionStep.ShowHist;
            else
                m_Step = ActionStep.CheckList;

            if( m_ShowHist )
            {
                m_NbrEqtChecked = 0;
                m_index = 11;
                VTemp = 720f;
                // Counts the unbroken run of already checked tiles from index 11 so the walk
                // resumes after them. Example: with 11 and 12 checked and 13 unchecked, the count
                // is 2, m_index becomes 13 and VTemp becomes 720 plus two tile heights.
                for( int i = 11; i < CardLineHistory.m_LEqtTile.Count; ++i )
                {
                    if( !CardLineHistory.m_LEqtTile[i].m_Checked )
                        break;
                    else
                        m_NbrEqtChecked++;
                }
                // Tile 0's visible height stands for every tile's height, so the history needs at
                // least one tile here.
                VTemp += CardLineHistory.m_LEqtTile[0].GetVisibleRect().height * m_NbrEqtChecked;
                m_index += m_NbrEqtChecked;
            }
            else
                m_index = CardLineHistory.m_LEqtTile.Count - 1;

            m_Ended = false;
            m_Init = true;
        }

        public override bool DoAction()
        {
            // The first call only initialises and returns true. Work starts on the next call. Once
            // a call finds m_DoAction false, it runs EndAction and returns false.
            if( !m_Init )
                StartAction();
            else
            {
                if( !m_DoAction )
                {
                    EndAction();
                    return false;
                }

                switch( m_Step )
                {
                    case ActionStep.ShowHist:
                        {
                            // Increases the history offset's y at 200 units per second up to 400.
                            // It then opens the panel with the scroll at x 1000 and y at 70% of
                            // the full history height.
                            if( EquationTile.m_HistDecalage.y < 400 )
                                EquationTile.m_HistDecalage.y += 200f * UnityEngine.Time.deltaTime;
                            else
                            {
                                EquationTile.m_HistDecalage.y = 400;
                                m_Step = ActionStep.PosHist;
                                CardLineHistory.m_HistState = CardLineHistory.State.OPEN;
                                CardLineHistory.m_ScrollHist = new UnityEngine.Vector2( 1000, CardLineHistory.GetFullRect().height * 70 / 100 );
                            }
                            break;
                        }

                    case ActionStep.PosHist:
                        {
                            // Scrolls up at 250 units per second until reaching VTemp, snaps there
                            // and keeps that position as the new target. If the start position is
                            // already at or below the target, it snaps at once.
                            if( CardLineHistory.m_ScrollHist.y > GetScrollPos( m_index ) )
                                CardLineHistory.m_ScrollHist.y -= 250f * UnityEngine.Time.deltaTime;
                            else
                            {
                                CardLineHistory.m_ScrollHist.y = GetScrollPos( m_index );
                                VTemp = CardLineHistory.m_ScrollHist.y;
                                m_Step = ActionStep.CheckList;
                            }
                            break;
                        }

                    case ActionStep.CheckList:
                        {
                            // On scroll jusqu'à la première eqt non vérifier, puis on regarde si on a dépassé le nombre d'eqt que l'on peux checker. 
                            if( !ScrolltTo( m_index ) && m_ShowHist )
                            {
                                m_DoAction = false;
                                m_EqtFinalResult = false;
                                CardLineHistory.m_TxtEncircleEqt = null;
                                for( int i = m_index; i < CardLineHistory.m_LEqtTile.Count; ++i )
                                {
                                    CardLineHistory.m_LEqtTile[i].m_AllowRedo = false;
                                }
                            }
                            else if( !m_ShowHist )
                            {
                                // Single-check mode finishes in one call: the tile is marked
                                // checked and its result alone decides whether the stamp is
                                // queued.
                                bool _checked = CheckEqt( m_index );
                                CardLineHistory.m_LEqtTile[m_index].m_Checked = true;
                                m_DoAction = false;
                                m_EqtFinalResult = _checked;
                            }

                            if( m_ShowHist )
                            {
                                // Passing the last tile without a mismatch ends the walk as a
                                // success.
                                if( m_index > CardLineHistory.m_LEqtTile.Count - 1 )
                                {
                                    m_DoAction = false;
                                    m_EqtFinalResult = true;
                                }
                            }
                            break;
                        }
                }
            }
            return true;
        }

        /// <summary>
        /// History mode leaves the panel OPENING with a stamp queued on success, or OPEN on
        /// failure. Single-check mode queues the stamp on success and always sets CLOSE. Both paths
        /// restore user control and set m_Ended.
        /// </summary>
        public override void EndAction()
        {
            // On ferme l'historique, puis on affiche le tampon.
            if( m_ShowHist )
            {
                if( m_EqtFinalResult )
                {
                    CardLineHistory.m_HistState = CardLineHistory.State.OPENING;
                    LevelController.instance.root.actionManager.Add( new ActionStamp() );
                }
                else
                    CardLineHistory.m_HistState = CardLineHistory.State.OPEN;
            }
            // On affiche directement le tampon, puis on ferme l'historique.
            else
            {
                if( m_EqtFinalResult )
                {
                    LevelController.instance.root.actionManager.Add( new ActionStamp() );
                }

                CardLineHistory.m_HistState = CardLineHistory.State.CLOSE;
            }
            CardLineHistory.m_UserControl = true;
            m_Ended = true;
        }

        /// <summary>
        /// Returns VTemp whatever index is passed.
        /// </summary>
        private float GetScrollPos( int _EqtIndex )
        {
            return VTemp;
        }

        /// <summary>
        /// Performs one step of the walk per call and returns false only on the call where CheckEqt
        /// reports a mismatch. While the scroll is below the target, it climbs at 100 units per
        /// second and resets the timer. A tile already marked checked is skipped at once, raising
        /// the target by one tile height. Otherwise the scroll holds at the target and the check
        /// runs once the timer passes 0.5 seconds. Because that marks the tile checked, the next
        /// call moves on to the following tile.
        /// </summary>
        public bool ScrolltTo( int _index )
        {
            bool Checked = true;

            if( CardLineHistory.m_ScrollHist.y < GetScrollPos( _index ) )
            {
                CardLineHistory.m_ScrollHist.y += 100 * UnityEngine.Time.deltaTime;
                m_Timer = 0;
            }
            else if( _index > CardLineHistory.m_LEqtTile.Count - 1 )
                Checked = true;
            else
                if( CardLineHistory.m_LEqtTile[m_index].m_Checked )
                {
                    // On indique la prochaine eqt à vérifier. 
                    m_index += 1;

                    // On bouge le scroll de la hauteur d'une tile.
                    VTemp = CardLineHistory.m_ScrollHist.y + CardLineHistory.m_LEqtTile[0].GetVisibleRect().height;

                    m_EqtChecked = false;
                }
                else
                {
                    m_Timer += UnityEngine.Time.deltaTime;

                    CardLineHistory.m_ScrollHist.y = GetScrollPos( _index );

                    // On fait appel au vérificateur d'eqt, puis on active la croix ou le check.
                    if( m_Timer > 0.5f && !m_EqtChecked )
                    {
                        Checked = CheckEqt( m_index );
                        m_EqtChecked = true;
                        CardLineHistory.m_LEqtTile[m_index].m_Checked = true;
                    }

                    if( m_Timer > 1.5f )
                    {
                        // On indique la prochaine eqt à vérifier. 
                        m_index += 1;

                        // On bouge le scroll de la hauteur d'une tile.
                        VTemp = CardLineHistory.m_ScrollHist.y + CardLineHistory.m_LEqtTile[0].GetVisibleRect().height;

                        m_EqtChecked = false;
                    }
                }

            return Checked;
        }

        /// <summary>
        /// Compares clones of tile 10's equation and the given tile's equation, so the verification
        /// cannot change either history entry. SameValue shows the tick, plays the success sound,
        /// advances m_IndexToCheck and returns true. Any other result shows the cross, plays the
        /// failure sound and returns false.
        /// </summary>
        private bool CheckEqt( int _EqtIndex )
        {
            CardLine m_FinalEq = ( CardLineHistory.m_LEqtTile[10].m_Eqt.Clone() as CardLine );
            CardLine m_Eqt = ( CardLineHistory.m_LEqtTile[_EqtIndex].m_Eqt.Clone() as CardLine );

            Equations.Verification.VerificationManager m_Verif = new Equations.Verification.VerificationManager();
            Card.ComparedAbsoluteValue result = m_Verif.ProcessVerif( m_FinalEq, m_Eqt );

            if( result == Card.ComparedAbsoluteValue.SameValue )
            {
                // Faire apparaître la coche, et on passe à l'équation suivante.
                CardLineHistory.m_LEqtTile[_EqtIndex].m_TxtResult = UnityEngine.Resources.Load( "Images/Fx/Tick64" ) as UnityEngine.Texture2D;
                Audio.AudioManager.PlayClip2D( "Sons/SndEff_A_3rd_star_sound" );
                CardLineHistory.m_IndexToCheck++;
            }
            else
            {
                // Faire apparaître une croix, et on arrête tout.
                CardLineHistory.m_LEqtTile[_EqtIndex].m_TxtResult = UnityEngine.Resources.Load( "Images/Fx/Cross64" ) as UnityEngine.Texture2D;
                Audio.AudioManager.PlayClip2D( "Sons/SndEff_A_WrongSolution_tuer1" );
                return false;
            }

            return true;
        }
    }
}
