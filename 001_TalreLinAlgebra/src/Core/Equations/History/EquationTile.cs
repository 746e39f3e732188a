/*
 * Draws a single history row for an equation line and offers a redo button that rolls the level
 * back to that line. Tiles share a static offset and zoom, and a static counter gives each tile
 * its index, which places it in the stack. A redo press rewrites the working line and drives
 * CardLineHistory's undo through its static state.
 */
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Equations.History
{
    public class EquationTile
    {
        public Vector2 m_Size = new Vector2(1000, 200);
        /// <summary>
        /// Shared offset of the newest row; CardLineHistory moves it while the history is dragged.
        /// </summary>
        public static Vector2 m_HistDecalage = Vector2.zero;
        public static Vector2 m_Zoom = Vector2.one / 2;
        private Vector2 m_RealPos = Vector2.zero;
        public Vector2 m_Position = Vector2.zero;
        public bool m_AllowRedo = true;
        public bool m_ShowEqt = true;
        public CardLine m_Eqt;

        public Texture m_TxtResult;

        public bool m_Checked;
        public int m_MyIndex;
        /// <summary>
        /// Next index to assign; lowering it on redo also shifts where every tile is drawn.
        /// </summary>
        public static int m_EqtIndex = 0;

        public Texture2D m_TxtBt = Resources.Load("Images/Fx/histoInterface/retourHisto") as Texture2D;

        public EquationTile(CardLine _Eqt)
        {
            m_MyIndex = m_EqtIndex;
            m_EqtIndex++;
            if (_Eqt != null)
            {
                InitWithEqt(_Eqt);
            }
        }

        public void InitWithEqt(CardLine _Eqt)
        {
            m_Eqt = _Eqt;
            m_Eqt.m_IsInLine = true;
        }


        /// <summary>
        /// Centered on the position computed by the last Draw call, so it is only meaningful after
        /// a draw.
        /// </summary>
        public Rect GetVisibleRect()
        {
            return new Rect(m_RealPos.x - (m_Size.x * m_Zoom.x) / 2, m_RealPos.y - (m_Size.y * m_Zoom.y) / 2, m_Size.x * m_Zoom.x, m_Size.y * m_Zoom.y);

        }

        public void Draw()
        {
            m_RealPos.x = m_Position.x + m_HistDecalage.x;
            // Rows stack upward by one scaled height each: with a height of 200 and zoom 0.5, tile
            // 9 under a counter of 12 sits 200 units above the newest row.
            m_RealPos.y = m_Position.y + m_HistDecalage.y - (m_Size.y * m_Zoom.y) * ((m_EqtIndex - 1) - m_MyIndex);
            Vector2 avPos = GUIUtility.AdaptToScreen(m_RealPos, false);
            GUIStyle backStyle = new GUIStyle();
            if (m_Eqt != null)
            {
                m_Eqt.ComputeEqtPosZoom(m_Zoom, new Vector2(-30 * m_Zoom.x + m_RealPos.x - (m_Size.x * m_Zoom.x) / 2, -(m_Size.y * m_Zoom.y) + m_RealPos.y - (m_Size.y * m_Zoom.y) / 2));
            }
            // Alternates two backgrounds by index parity so neighbouring rows differ.
            if (m_MyIndex % 2 == 0)
            {
                backStyle.normal.background = Resources.Load("Images/Fx/histoInterface/voletBlanc") as Texture2D;
            }
            else
            {
                backStyle.normal.background = Resources.Load("Images/Fx/histoInterface/voletNoir") as Texture2D;
            }
            GUI.Box(GUIUtility.AdaptToScreenRect(new Rect(m_RealPos.x - (2200 * m_Zoom.x) / 2, m_RealPos.y - (m_Size.y * m_Zoom.y) / 2, (2200) * m_Zoom.x, m_Size.y * m_Zoom.y), false), "", backStyle);


            if (m_Eqt != null)
            {
                if (m_ShowEqt)
                    m_Eqt.DrawLine();
            }

            if (m_TxtResult != null)
            {
                if (m_ShowEqt)
                    GUI.DrawTexture(new Rect(avPos.x + (m_Size.x / 2) * m_Zoom.x, avPos.y - m_TxtResult.height / 2f, m_TxtResult.width, m_TxtResult.height), m_TxtResult);
            }

            if (m_Eqt != null && m_AllowRedo && m_ShowEqt)
            {
                // Redo replaces the working line with a clone of this tile's line and makes this
                // tile the newest.
                if (GUI.Button(new Rect(avPos.x + (m_Size.x / 2) * m_Zoom.x + 50, avPos.y - m_TxtBt.height / 2f, m_TxtBt.width, m_TxtBt.height), m_TxtBt, new GUIStyle()))
                {
                    LevelController.instance.m_EqtLineList.m_LEqtLine[LevelController.instance.m_EqtLineList.m_LEqtLine.Count - 1] = m_Eqt.Clone() as CardLine;
                    EquationTile.m_EqtIndex = m_MyIndex + 1;
                    CardLineHistory.ApplyUndo();
                    CardLineHistory.m_HistState = CardLineHistory.State.OPENING;
                    CardLineHistory.m_ActEncircle = null;
                    if (CardLineHistory.m_TxtEncircleEqt != null)
                    {
                        CardLineHistory.m_TxtEncircleEqt = null;
                    }
                    // Keeps the index to check from pointing past the surviving tiles.
                    if (CardLineHistory.m_IndexToCheck > m_MyIndex)
                    {
                        CardLineHistory.m_IndexToCheck = m_MyIndex + 1;
                    }
                    CardLineHistory.m_ActuEqList = true;
                }
            }
        }
        public void Kill()
        {

        }
    }
}
