/*
 * Animates the equation just added to the history and decides whether it is accepted. The
 * constructor clones the history's current line and compares it with the list's first line.
 * StartAction sets up a slide toward (0,-100) at half size and plays a sound. DoAction then picks
 * one of three per-frame updates from the static check flag and that comparison, and OnGUI draws
 * either the moving line or a cross over the equal sign. The good and classic paths add a history
 * tile when the slide finishes, and EndAction may empty the board equation.
 */
using System;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Actions.ActionMisc
{
    public class ActionAddEqtToHist : ActionBase
    {

        #region Parameters

        /// <summary>
        /// Kept so the update that finishes the slide can call AddTile on it.
        /// </summary>
        private readonly CardLineHistory history;

        public CardLine m_Eqt;
        public Vector2 m_PosToGo = Vector2.zero;
        public Vector2 m_PosStart = Vector2.zero;
        public Vector2 m_ZoomStart = Vector2.one;
        public Vector2 m_ZoomToGo = Vector2.one;
        /// <summary>
        /// The lerp factor is m_Timer * m_Speed, so at 1.5 the slide is complete once m_Timer
        /// passes about 0.67 s.
        /// </summary>
        public float m_Speed = 1.5f;
        public float m_Timer;
        public float m_XStart;

        public bool m_DoAction = true;
        /// <summary>
        /// Set once in the constructor; with check mode on, it chooses the slide (true) or the
        /// cross animation (false).
        /// </summary>
        public bool m_EqtIsGood;

        #region Answer: falseEqt

        /// <summary>
        /// Built from the equal-sign rectangle scaled by 2, it is resized every frame by
        /// UpdateBadEqt and is where OnGUI draws the cross.
        /// </summary>
        private Rect m_WrongRect;
        #endregion
        #endregion

        #region Constructor
        /// <summary>
        /// Will use the last equation in the hist to have the one to be animated
        /// </summary>
        public ActionAddEqtToHist(CardLineHistory history)
        {

            // The animation moves this clone, not the history's own line object.
            m_Eqt = history.m_EqtList.GetEqtLine().Clone() as CardLine;

            var verif = new VerificationManager();
            // Only SameValue against the first line counts as good; every other comparison result
            // marks the line wrong.
            if (verif.ProcessVerif(history.m_EqtList.m_LEqtLine[0].Clone() as CardLine, m_Eqt) == Card.ComparedAbsoluteValue.SameValue)
            {
                m_EqtIsGood = true;
            }
            else
            {
                m_EqtIsGood = false;
            }
            CardLine A = history.m_EqtList.GetEqtLine();
            m_WrongRect = TalreLin.Algebra.Utilities.GeometryUtility.ZoomRect(A.m_REqualSign, 2f);
            m_DoAction = true;
            this.history = history;
        }

        #endregion

        #region Voidualizer

        public override bool DoAction()
        {
            // Once an update clears m_DoAction, EndAction runs on the next call, which also
            // returns false to end the action.
            if (!m_DoAction)
            {
                EndAction();
                return false;
            }

            if (CardLineHistory.m_CheckLine)
            {
                if (m_EqtIsGood)
                {
                    UpdateGoodEqt();
                }
                else
                {
                    UpdateBadEqt();
                }
            }
            else
            {
                UpdateClassic();
            }
            // The timer grows after the update, so the first frame draws at the start position and
            // zoom.
            m_Timer += Time.deltaTime;
            return true;
        }


        public void UpdateGoodEqt()
        {
            Vector2 Pos = Vector2.Lerp(m_PosStart, m_PosToGo, m_Timer * m_Speed);
            Vector2 Zoom = Vector2.Lerp(m_ZoomStart, m_ZoomToGo, m_Timer * m_Speed);
            // This shifts x by m_XStart times the shrink. With m_XStart 100 and Zoom.x reaching
            // 0.5, Pos.x gains 50; at zoom 1 nothing is added.
            Pos.x += m_XStart * (1 - Zoom.x);
            m_Eqt.ComputeEqtPosZoom(Zoom, Pos);
            // Vector2.Lerp clamps its factor, so by this point the line already sits at the
            // target.
            if (m_Timer * m_Speed > 1)
            {
                // Reveals the last tile's equation, which StartAction hid for the slide.
                CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_ShowEqt = true;
                if (m_EqtIsGood)
                {
                    AudioManager.PlayClip2D("Sons/SndEff_A_3rd_star_sound");
                    history.AddTile();
                    if (CardLineHistory.m_CheckLine)
                    {
                        CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_TxtResult = Resources.Load("Images/Fx/Tick64") as Texture2D;
                        CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_Checked = true;
                        // Only accepted lines in check mode advance the index of the line to check
                        // next.
                        CardLineHistory.m_IndexToCheck++;
                    }
                }
                m_DoAction = false;
            }
        }

        public void UpdateClassic()
        {
            Vector2 Pos = Vector2.Lerp(m_PosStart, m_PosToGo, m_Timer * m_Speed);
            Vector2 Zoom = Vector2.Lerp(m_ZoomStart, m_ZoomToGo, m_Timer * m_Speed);
            Pos.x += m_XStart * (1f - Zoom.x);
            m_Eqt.ComputeEqtPosZoom(Zoom, Pos);
            if (m_Timer * m_Speed > 1f)
            {
                CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_ShowEqt = true;
                AudioManager.PlayClip2D("Sons/SndEff_A_3rd_star_sound");
                history.AddTile();
                m_DoAction = false;
            }
        }

        public void UpdateBadEqt()
        {
            if (m_Timer < 1)
            {
                // The sine of Time.time*25 makes the cross pulse by up to one unit per frame. This
                // runs while the unscaled m_Timer is under 1 s.
                m_WrongRect.width += (float)Math.Sin((float)(Time.time * 25));
                m_WrongRect.height += (float)Math.Sin((float)(Time.time * 25));
            }
            else
            {
                // A wrong line adds no tile and does not advance the check index.
                m_DoAction = false;
            }
        }


        public override void EndAction()
        {
            // In NoHelp mode both sides of the board equation are replaced with empty groups.
            if (CardLineHistory.m_HistMode == LevelPrototype.HistoryMode.NoHelp)
            {
                CardLine Eq = ScPlayBase.m_CurrentScene.levelController.GetEqtLine();
                Eq.m_LeftSide = new CardGroupAdd();
                Eq.m_RightSide = new CardGroupAdd();
            }
        }

        public override void StartAction()
        {
            m_PosStart = Vector2.zero;
            m_PosToGo = new Vector2(0, -100);
            m_ZoomStart = Vector2.one;
            m_ZoomToGo = Vector2.one / 2;
            // Used by the x correction in the updates.
            m_XStart = LevelController.instance.board.m_RectBoard2.x;
            if (CardLineHistory.m_CheckLine)
            {
                if (m_EqtIsGood)
                {
                    AudioManager.PlayClip2D("Sons/SndEff_A_CardsToBox");
                    // Hidden during the slide and shown again when it ends.
                    CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_ShowEqt = false;
                }
                else
                {
                    AudioManager.PlayClip2D("Sons/SndEff_A_WrongSolution_tuer1");
                }
            }
            else
            {
                CardLineHistory.m_LEqtTile[CardLineHistory.m_LEqtTile.Count - 1].m_ShowEqt = false;
            }
        }

        public override bool OnGUI()
        {
            if (CardLineHistory.m_CheckLine)
            {
                if (m_EqtIsGood)
                {
                    m_Eqt.DrawLine();
                }
                else
                {
                    GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_WrongRect), Resources.Load("Images/Fx/Cross64") as Texture2D);
                }
            }
            else
            {
                m_Eqt.DrawLine();
            }
            return true;
        }
        #endregion
    }
}
