/*
 * Keeps the screen layout of an equation's two sides: the rectangles of the two boards (side by
 * side or stacked), the deck strip and the equals sign position, plus hit tests and a zoom lookup
 * against those rectangles. Start stores this object in the static m_Instance, resets both board
 * zooms to 1, fills the board rectangles through SetBoardSize and then places the deck. The static
 * GetBoardZoom and GetBoardCardSize read m_Instance, so Start must have run first. Which
 * rectangles become board 1 and board 2 depends on m_DisplayLeftSideOnly and m_DisplayHorizontaly
 * at the moment SetBoardSize runs.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;

namespace TalreLin.Algebra.Core.Equations
{
    public class Board
    {
        public static Board m_Instance;

        // Regions of the board
        public Rect m_RectBoard1, m_RectBoard2;
        public Rect m_RectPokemonBoard1, m_RectPokemonBoard2;
        public Rect m_RectInLineBoard1, m_RectInLineBoard2;
        public Rect m_RectInLineTop, m_RectInLineBottom;
        public Rect m_RectPokemonTwoBoards;
        public Rect m_RectDeck;

        public Vector2 m_EqualSignPos;

        // if snap a card can go on the left / right board
        public static bool m_SnapPossibleLeft, m_SnapPossibleRight;

        // is the level is a classic level or an inline one ?
        // For the equation-editor level, ismay reverse dislay
        public bool m_IsInLine;

        // in Star Level, only the left board is displayed
        public bool m_DisplayLeftSideOnly;

        public void Start(bool _IsInLine)
        {
            m_Instance = this;
            // If we want to display left AND right site, or only the left side
            m_IsInLine = _IsInLine;
            // The zooms are static, so this reset affects every caller of GetBoardZoom, not just
            // this instance.
            m_ZoomBoardLeft = m_ZoomBoardRight = 1f;

            int edge = 20;

            // Depends on if it's inline level ou not
            SetBoardSize(_IsInLine, edge);

            // The deck is 65% of the IpadScreen width and centred on it. It starts 100 units above
            // the standard screen bottom and is 80 high, which leaves 20 units below it.
            float size = GUIUtility.IpadScreen.x * 65 / 100;

            m_RectDeck.width = size;
            m_RectDeck.x = (GUIUtility.IpadScreen.x / 2 - size / 2);
            // The magic Number STILL a lot of problems if the pixel format is 
            m_RectDeck.y = (ScreenManager.ScreenStandard.height - 100);
            m_RectDeck.height = 80;
        }


        public float m_LineHeight = 500f;

        public void SetBoardSize(bool _IsInLine, int _edge)
        {
            m_RectPokemonBoard1 = new Rect(39f, 40f, 890f, 552f);
            // Used when only the left side shows. It sits at x 2000 with zero size, so
            // Rect.Contains never accepts a point and every right-board test returns false.
            m_RectPokemonBoard2 = new Rect(2000f, 36f, 0f, 0f);

            m_RectPokemonTwoBoards = GeometryUtility.Union(m_RectPokemonBoard1, m_RectPokemonBoard2);

            m_RectInLineBoard1 = new Rect(39f, 40f, ScreenManager.ScreenStandard.width * 0.43f, ScreenManager.ScreenStandard.height * 0.71f);
            m_RectInLineBoard2 = new Rect(541f, 36f, ScreenManager.ScreenStandard.width * 0.43f, ScreenManager.ScreenStandard.height * 0.71f);


            m_RectInLineTop = new Rect(39f, 40f, 960f, 252f);
            m_RectInLineBottom = new Rect(39f, 340f, 960f, 252f);


            // m_DisplayLeftSideOnly takes precedence. Otherwise m_DisplayHorizontaly, which starts
            // as true, picks side-by-side or stacked boards, so set both flags before this runs.
            if (m_DisplayLeftSideOnly)
            {
                m_RectBoard1 = m_RectPokemonBoard1;
                m_RectBoard2 = m_RectPokemonBoard2;
            }
            else
            {
                if (m_DisplayHorizontaly)
                {
                    m_RectBoard1 = m_RectInLineBoard1;
                    m_RectBoard2 = m_RectInLineBoard2;
                }
                else
                {
                    m_RectBoard1 = m_RectInLineTop;
                    m_RectBoard2 = m_RectInLineBottom;
                }
            }

            m_EqualSignPos.x = (m_RectBoard1.x + m_RectBoard1.width + m_RectBoard2.x) / 2f;

            // Side by side, the sign goes halfway across the gap from board 1's right edge to
            // board 2's left edge, at board 1's vertical centre. Stacked, it goes at the middle of
            // board 1's bottom edge: for the top rect (39, 40, 960, 252) that is (519, 292), just
            // above the bottom board at y 340.
            if (m_DisplayHorizontaly)
            {
                m_EqualSignPos.x = (m_RectBoard1.x + m_RectBoard1.width + m_RectBoard2.x) / 2f;
                m_EqualSignPos.y = m_RectBoard1.y + m_RectBoard1.height / 2f;
            }
            else
            {
                m_EqualSignPos.x = m_RectBoard1.x + m_RectBoard1.width / 2f;
                m_EqualSignPos.y = m_RectBoard1.y + m_RectBoard1.height;
            }
        }
        public bool m_DisplayHorizontaly = true;

        public bool IsInBoard(Vector2 _p)
        {
            return (IsInBoardLeft(_p) || IsInBoardRight(_p));
        }

        public bool IsInBoardLeft(Vector2 _p)
        {
            return (m_RectBoard1.Contains(_p));
        }
        public bool IsInBoardRight(Vector2 _p)
        {
            return (m_RectBoard2.Contains(_p));
        }
        public bool IsInBoard(Vector2 _p, float _size)
        {
            return (IsInBoardLeft(_p, _size) || IsInBoardRight(_p, _size));
        }
        /// <summary>
        /// A square of side _size centred on _p counts only if all four of its corners fall inside
        /// this board. GetBoardZoom passes 10 here.
        /// </summary>
        public bool IsInBoardRight(Vector2 _p, float _size)
        {
            bool b1 = IsInBoardRight(new Vector2(_p.x - _size / 2, _p.y - _size / 2));
            bool b2 = IsInBoardRight(new Vector2(_p.x + _size / 2, _p.y - _size / 2));
            bool b3 = IsInBoardRight(new Vector2(_p.x + _size / 2, _p.y + _size / 2));
            bool b4 = IsInBoardRight(new Vector2(_p.x - _size / 2, _p.y + _size / 2));
            return (b1 && b2 && b3 && b4);
        }
        public bool IsInBoardLeft(Vector2 _p, float _size)
        {
            bool b1 = IsInBoardLeft(new Vector2(_p.x - _size / 2, _p.y - _size / 2));
            bool b2 = IsInBoardLeft(new Vector2(_p.x + _size / 2, _p.y - _size / 2));
            bool b3 = IsInBoardLeft(new Vector2(_p.x + _size / 2, _p.y + _size / 2));
            bool b4 = IsInBoardLeft(new Vector2(_p.x - _size / 2, _p.y + _size / 2));
            return (b1 && b2 && b3 && b4);
        }
        public bool IsInBoard(Rect _R)
        {
            return (IsInBoardLeft(_R) || IsInBoardRight(_R));
        }

        /// <summary>
        /// Tests the rect's four corners. A rect that straddles both boards is in neither, so
        /// IsInBoard(Rect) returns false for it.
        /// </summary>
        public bool IsInBoardLeft(Rect _R)
        {
            bool b1 = IsInBoardLeft(new Vector2(_R.x, _R.y));
            bool b2 = IsInBoardLeft(new Vector2(_R.x + _R.width, _R.y));
            bool b3 = IsInBoardLeft(new Vector2(_R.x + _R.width, _R.y + _R.height));
            bool b4 = IsInBoardLeft(new Vector2(_R.x, _R.y + _R.height));
            return (b1 && b2 && b3 && b4);
        }
        public bool IsInBoardRight(Rect _R)
        {
            bool b1 = IsInBoardRight(new Vector2(_R.x, _R.y));
            bool b2 = IsInBoardRight(new Vector2(_R.x + _R.width, _R.y));
            bool b3 = IsInBoardRight(new Vector2(_R.x + _R.width, _R.y + _R.height));
            bool b4 = IsInBoardRight(new Vector2(_R.x, _R.y + _R.height));
            return (b1 && b2 && b3 && b4);
        }

        public Vector2 GetMirrorPos(Vector2 Pos)
        {
            Vector2 pmirror = Pos;
            pmirror.x = ScreenManager.ScreenStandardCached.width - pmirror.x;
            return (pmirror);
        }
        /// <summary>
        /// The net x is screenWidth - R.x - R.width + DecalX: the rect is reflected horizontally
        /// about the cached standard screen width and then shifted right by DecalX. With a width of
        /// 1000, R.x 100, R.width 50 and DecalX 10, the new x is 860.
        /// </summary>
        public Rect GetMirrorRect(Rect R, float DecalX)
        {
            Rect pmirror = R;
            pmirror.x = R.x + R.width / 2 - DecalX / 2;
            pmirror.x = ScreenManager.ScreenStandardCached.width - pmirror.x - R.width / 2 + DecalX / 2;
            return (pmirror);
        }



        public static float m_ZoomBoardLeft = 1f, m_ZoomBoardRight = 1f;

        /// <summary>
        /// Inside a board, that board's own zoom is returned. Outside, each board gets a weight
        /// that falls from 1 at its edge to 0 at 50 units away, and the two zooms are blended with
        /// a neutral 1. For example, 25 units from board 1 and far from board 2 gives weights 0.5
        /// and 0, so the result is 0.5*zoomLeft + 0.5, which is 1.5 when zoomLeft is 2. Far from
        /// both boards, the result is 1.
        /// </summary>
        public static float GetBoardZoom(Vector2 P)
        {
            if (m_Instance.IsInBoardLeft(P, 10f)) return (m_ZoomBoardLeft);
            if (m_Instance.IsInBoardRight(P, 10f)) return (m_ZoomBoardRight);
            float d = GeometryUtility.DistToRect(m_Instance.m_RectBoard1, P);
            float coefZoomleft = 1f - d / 50f;
            coefZoomleft = coefZoomleft < 0 ? 0 : coefZoomleft;
            float d2 = GeometryUtility.DistToRect(m_Instance.m_RectBoard2, P);
            float coefZoomright = 1f - d2 / 50f;
            coefZoomright = coefZoomright < 0 ? 0 : coefZoomright;
            // should normalize to 1 at the end
            return ((coefZoomleft * m_ZoomBoardLeft + coefZoomright * m_ZoomBoardRight + (1f - coefZoomleft) * (1f - coefZoomright)) / (1f + coefZoomleft * coefZoomright));
        }

        /// <summary>
        /// Scales the base card size from AppStatusManager by the position-dependent board zoom.
        /// </summary>
        public static float GetBoardCardSize(Vector2 P)
        {
            return AppStatusManager.CardSize * GetBoardZoom(P);
        }

        public void OnGUI()
        {
        }
    }
}
