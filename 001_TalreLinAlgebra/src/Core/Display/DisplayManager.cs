/*
 * Lays out the cards of each side of an equation inside that side's board rectangle, either as one
 * padded row (line mode) or by an iterative push-apart relaxation over the whole board. For each
 * side, a SetBoardAndEquation method loads the board and one MovingRect per top-level card into
 * the shared movingRects list. A compute step then resizes and places those rects and writes the
 * side's zoom into Board's static m_ZoomBoardLeft or m_ZoomBoardRight, and a final step either
 * queues ActionCardZoom animations or writes the card fields directly. Because movingRects and
 * board are reused, one side's results must be consumed before the next side is loaded. The static
 * ComputeEquationRect path runs the same layout on a temporary instance and stores the results in
 * each card's m_DplMgrComputedRect and m_DplMgrComputedZoom, recursing into nested groups and
 * complex cards.
 */
using System.Collections.Generic;
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionCard;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Display
{
    public class DisplayManager
    {
        /// <summary>
        /// Last constructed instance: every constructor overwrites it, including the temporary
        /// instances built by ComputeEquationRectInternal.
        /// </summary>
        public static TalreLin.Algebra.Core.Display.DisplayManager instance;
        /// <summary>
        /// One entry per top-level card of the side being laid out. It is cleared and refilled by
        /// each SetBoardAndEquation call, so every method after that call acts on that side only.
        /// </summary>
        private readonly List<TalreLin.Algebra.Core.Display.DisplayManager.MovingRect> movingRects = new List<TalreLin.Algebra.Core.Display.DisplayManager.MovingRect>();
        /// <summary>
        /// Used only to reach the action manager when queuing animations; the parameterless
        /// constructor leaves it null, so the CreateAction methods need the other constructor.
        /// </summary>
        private readonly TalreLin.Algebra.Core.Levels.LevelController levelController;
        /// <summary>
        /// Board rectangle of the side currently loaded, set together with movingRects and read by
        /// every layout step.
        /// </summary>
        private UnityEngine.Rect board;
        private const float alphaStart = 0.1f;
        private const float alphaEnd = 0.1f;
        /// <summary>
        /// Number of relaxation passes in ComputeFullBoardDpl. Each pass moves a rect by at most
        /// one unit per axis, so a rect travels at most 200 units per run.
        /// </summary>
        private const int iterations = 200;
        /// <summary>
        /// Per-pass zoom factor: 200 consecutive shrinking passes take a zoom of 1 down to about
        /// 0.819 (0.999^200).
        /// </summary>
        private const float iterationZoom = 0.999f;
        private const float boardFact = 3f;
        private const float minGap = 25f;
        private UnityEngine.Texture2D debugTexture;
        private const float boardMinGap = 5f;
        private const float cardMinGap = 25f;
        /// <summary>
        /// Height limit read by Line_RestrainOnY; ComputeDisplayForLine resets it to maxLineYStart
        /// before each line layout.
        /// </summary>
        private float maxLineY = 240f;
        private const float maxLineYStart = 240f;
        /// <summary>
        /// Placement order used by Line_Justify and Line_Centered, as indexes into movingRects;
        /// Line_ComputeOrder must fill it first.
        /// </summary>
        private int[] lineOrders;
        public DisplayManager()
        {
            instance = this;
        }

        public DisplayManager(TalreLin.Algebra.Core.Levels.LevelController _Root)
        {
            instance = this;
            levelController = _Root;
        }

        /// <summary>
        /// Returns the largest of the four signed gaps between the point and the rectangle's edges:
        /// positive outside (the larger axis distance), negative inside (minus the distance to the
        /// nearest edge). For R=(0,0,10,10), point (15,5) gives 5 and point (5,5) gives -5.
        /// </summary>
        private static float SquareDist(UnityEngine.Vector2 _Pos, UnityEngine.Rect _R)
        {
            float num = (_R.x - _Pos.x);
            float num2 = (_Pos.x - (_R.x + _R.width));
            float num3 = Mathf.Max(num, num2);
            num = (_R.y - _Pos.y);
            num2 = (_Pos.y - (_R.y + _R.height));
            return Mathf.Max(num3, Mathf.Max(num, num2));
        }

        /// <summary>
        /// Samples a grid in the board and returns the sample whose smallest clearance (to the
        /// board edges and to every rect in _LRect, via SquareDist) is largest. For board
        /// (0,0,100,100) with no rects, the samples (25,25), (25,75), (75,25) and (75,75) all have
        /// clearance 25, and the first, (25,25), is returned.
        /// </summary>
        public static UnityEngine.Vector2 FindFurtherPosition(UnityEngine.Rect _B, List<UnityEngine.Rect> _LRect)
        {
            // Sampling step: samples start half a step (25) inside the board and advance by 50 on
            // each axis.
            int num = 50;
            float num2 = -100000f;
            int num3 = -1;
            int num4 = 0;
            int num5;
            float num9;
            // A board without positive height is treated as a horizontal segment, and is sampled
            // only along x at _B.y.
            if (_B.height > 0f)
            {
                int num6 = num / 2;
                int num7;
                while (num6 < _B.width)
                {
                    num7 = num / 2;
                    while (num7 < _B.height)
                    {
                        // Clearance starts as the distance to the nearest board edge, then drops
                        // to any smaller SquareDist to a rect; a sample inside a rect gets a
                        // negative clearance.
                        float num8 = 1000000f;
                        if (num6 < num8)
                        {
                            num8 = num6;
                        }
                        if (_B.width - num6 < num8)
                        {
                            num8 = _B.width - num6;
                        }
                        if (num7 < num8)
                        {
                            num8 = num7;
                        }
                        if (_B.height - num7 < num8)
                        {
                            num8 = _B.height - num7;
                        }
                        using (List<UnityEngine.Rect>.Enumerator enumerator = _LRect.GetEnumerator())
                        {
                            while (enumerator.MoveNext())
                            {
                                UnityEngine.Rect current = enumerator.Current;
                                num9 = TalreLin.Algebra.Core.Display.DisplayManager.SquareDist(new UnityEngine.Vector2(_B.x + num6, _B.y + num7), current);
                                if (num9 < num8)
                                {
                                    num8 = num9;
                                }
                            }
                        }
                        // The strict comparison keeps the first sample in scan order (x outer, y
                        // inner) when several samples tie.
                        if (num8 > num2)
                        {
                            num3 = num6;
                            num4 = num7;
                            num2 = num8;
                        }
                        num7 += num;
                    }
                    num6 += num;
                }
            }
            else
            {
                num5 = num / 2;
                while (num5 < _B.width)
                {
                    float num8 = 1000000f;
                    if (num5 < num8)
                    {
                        num8 = num5;
                    }
                    if (_B.width - num5 < num8)
                    {
                        num8 = _B.width - num5;
                    }
                    using (List<UnityEngine.Rect>.Enumerator enumerator = _LRect.GetEnumerator())
                    {
                        while (enumerator.MoveNext())
                        {
                            UnityEngine.Rect current2 = enumerator.Current;
                            num9 = TalreLin.Algebra.Core.Display.DisplayManager.SquareDist(new UnityEngine.Vector2(_B.x + num5, _B.y), current2);
                            if (num9 < num8)
                            {
                                num8 = num9;
                            }
                        }
                    }
                    if (num8 > num2)
                    {
                        num3 = num5;
                        num2 = num8;
                    }
                    num5 += num;
                }
            }
            // If the width is 25 or less, no sample is taken; num3 stays -1 and the result is
            // (_B.x - 1, _B.y). The same happens when the height is positive but 25 or less.
            return new UnityEngine.Vector2(_B.x + num3, _B.y + num4);
        }

        /// <summary>
        /// Draws the loaded texture over every current moving rect, after mapping each rect to
        /// screen space; the texture is loaded once, on first use.
        /// </summary>
        public void OnGUIDebug()
        {
            if (debugTexture == null)
            {
                debugTexture = (Texture2D)Resources.Load("Images/Fx/EffetSnap");
            }
            foreach (var movingRect in movingRects)
            {
                Rect rect = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(movingRect.rect, false);
                GUI.DrawTexture(rect, debugTexture);
            }
        }

        /// <summary>
        /// Full-board layout of both sides of the current equation. Each side must create its
        /// actions before the next SetBoardAndEquation call clears movingRects.
        /// </summary>
        public void FullBoardProcess()
        {
            CardGroupAdd cardGroupAdd = TalreLin.Algebra.Core.Levels.LevelController.instance.GetEqtLine().m_LeftSide as TalreLin.Algebra.Core.Equations.CardGroupAdd;
            CardGroupAdd cardGroupAdd2 = TalreLin.Algebra.Core.Levels.LevelController.instance.GetEqtLine().m_RightSide as TalreLin.Algebra.Core.Equations.CardGroupAdd;
            this.FullBoard_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard1, cardGroupAdd);
            this.ComputeFullBoardDpl(true);
            this.FullBoard_CreateAction();
            this.FullBoard_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard2, cardGroupAdd2);
            this.ComputeFullBoardDpl(false);
            this.FullBoard_CreateAction();
        }

        /// <summary>
        /// Loads one side for the relaxation layout: each rect starts at the card's current m_WG2
        /// position and size, and its original size is m_WL2's size.
        /// </summary>
        public void FullBoard_SetBoardAndEquation(UnityEngine.Rect _B, TalreLin.Algebra.Core.Equations.CardGroup _mcga)
        {
            board = _B;
            movingRects.Clear();
            float num = 0f;
            float num2 = 0f;
            // ComputeLocal runs on every element before the second loop reads m_WL2 and m_WG2.
            foreach (var current in _mcga.m_LEqtGroupElt)
            {
                current.m_Value.ComputeLocal();
                num += current.m_Value.m_WL2.width;
                num2 += 1f;
            }
            foreach (var current2 in _mcga.m_LEqtGroupElt)
            {
                var movingRect = new TalreLin.Algebra.Core.Display.DisplayManager.MovingRect();
                movingRect.rect = current2.m_Value.m_WG2;
                movingRect.originalSize.x = current2.m_Value.m_WL2.width;
                movingRect.originalSize.y = current2.m_Value.m_WL2.height;
                movingRect.card = current2.m_Value;
                movingRects.Add(movingRect);
            }
        }

        /// <summary>
        /// Runs 200 relaxation passes on the loaded side, adjusting the left or right board zoom as
        /// it goes.
        /// </summary>
        public void ComputeFullBoardDpl(bool _IsLeft)
        {
            for (int i = 0; i < iterations; i++)
            {
                foreach (var movingRect in movingRects)
                {
                    // Influences are summed with += during a pass, so they must be cleared before
                    // each pass.
                    movingRect.ResetInfluence();
                }
                // Blends 0.1 to 0.1 linearly over the 200 passes, so the value passed is 0.1 on
                // every pass.
                float num = i / 200f;
                float num2 = 0.1f * (1f - num) + 0.1f * num;
                ComputeOneDpl(num2, _IsLeft);
            }
        }

        /// <summary>
        /// One relaxation pass. First every rect sums pressure from the board edges and from every
        /// other rect. Then the side's zoom is adjusted from how squeezed the rects are, and
        /// finally each rect steps one unit and is resized to the new zoom.
        /// </summary>
        public void ComputeOneDpl(float _Alpha, bool _IsLeft)
        {
            foreach (var movingRect in movingRects)
            {
                // Turns true once the inner loop reaches the rect itself, so it tells
                // AddCardInfluence whether the neighbour comes after this rect in the list; that
                // breaks ties between equal centres.
                var movingLeft = false;
                movingRect.AddBoardInfluence(board);
                foreach (var movingRect2 in movingRects)
                {
                    if (movingRect != movingRect2)
                    {
                        movingRect.AddCardInfluence(movingRect2.rect, movingLeft, board);
                    }
                    else
                    {
                        movingLeft = true;
                    }
                }
            }
			// A rect pressed from both sides of an axis has a nonzero min(left,right) or
			// min(bottom,top). The largest such squeeze over all rects drives the zoom.
			float num = 0f;
			float num2 = 0f;
			float num3 = 0f;
			float num4 = 0f;
			foreach (var movingRect2 in movingRects)
			{
				num = Mathf.Min(movingRect2.influenceLeft, movingRect2.influenceRight);
				num2 = Mathf.Min(movingRect2.influenceBottom, movingRect2.influenceTop);
				num3 = Mathf.Max(num3, num);
				num4 = Mathf.Max(num4, num2);
			}
			// Both axes are merged into one value, so a squeeze on either axis counts.
			num3 = (num4 = Mathf.Max(num3, num4));
			if (_IsLeft)
			{
				// If some rect is squeezed by more than 1, the zoom shrinks by 0.999. If no rect
				// is squeezed at all (exactly 0), it grows by 1/0.999. Between 0 and 1 it is kept.
				if (num3 > 1f)
				{
					TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft *= iterationZoom;
				}
				else
				{
					if (num3 == 0f)
					{
						TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft /= iterationZoom;
					}
				}
				// Zoom is capped at 1, so cards are never enlarged beyond their original size.
				if (TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft > 1f)
				{
					TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft = 1f;
				}
				// Every rect is resized to originalSize times this zoom, even when it does not
				// move.
				foreach (var movingRect4 in movingRects)
				{
					movingRect4.DoMove(board, TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft);
				}
			}
			if (!_IsLeft)
			{
				if (num3 > 1f)
				{
					TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight *= iterationZoom;
				}
				else
				{
					if (num3 == 0f)
					{
						TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight /= iterationZoom;
					}
				}
				if (TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight > 1f)
				{
					TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight = 1f;
				}
				foreach (var movingRect4 in movingRects)
				{
					movingRect4.DoMove(board, TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight);
				}
			}
        }

        /// <summary>
        /// Queues one ActionCardZoom per rect, moving the card to the rect's top-left with a zoom
        /// equal to its current size over its original size, with 0.3 as the last argument.
        /// </summary>
        public void FullBoard_CreateAction()
        {
            foreach (var movingRect in movingRects)
            {
                var uliTargetPos = new UnityEngine.Vector2(movingRect.rect.x, movingRect.rect.y);
                Vector2 uvizoom;
                // Example: original width 200 and final rect width 150 give a zoom of 0.75.
                uvizoom.x = movingRect.rect.width / movingRect.originalSize.x;
                uvizoom.y = movingRect.rect.height / movingRect.originalSize.y;

                ActionCardZoom actionCardZoom = new ActionCardZoom(movingRect.card, uliTargetPos, uvizoom, 0.3f);
                levelController.root.actionManager.Add(actionCardZoom);
            }
        }

        /// <summary>
        /// Line-mode layout of both sides of _mcl: the left side in board rect 1, the right side in
        /// board rect 2. With _Immediate the card fields are written at once; otherwise zoom
        /// actions are queued.
        /// </summary>
        public void InlineProcess(CardLine _mcl, bool _Immediate)
        { 
            CardGroupAdd cardGroupAdd = _mcl.m_LeftSide as CardGroupAdd;
            CardGroupAdd cardGroupAdd2 = _mcl.m_RightSide as CardGroupAdd;
            // The left side is placed and consumed before the right side reloads the shared
            // movingRects.
            Line_SetBoardAndEquation(Board.m_Instance.m_RectBoard1, cardGroupAdd);
            ComputeDisplayForLine(true);
            if (_Immediate)
            {
                Line_SetPosition();
            }
            else
            {
                Line_CreateAction();
            }
            Line_SetBoardAndEquation(Board.m_Instance.m_RectBoard2, cardGroupAdd2);
            ComputeDisplayForLine(false);
            if (_Immediate)
            {
                Line_SetPosition();
                return;
            }
            Line_CreateAction();
        }
        /// <summary>
        /// Loads one side for the line layout. Each rect is the card's m_WG2 grown by 25 on every
        /// side, so neighbouring cards keep a 50-unit gap; later steps remove that padding using
        /// originalSize + 50.
        /// </summary>
        public void Line_SetBoardAndEquation(UnityEngine.Rect _B, TalreLin.Algebra.Core.Equations.CardGroup _mcga)
        {
            board = _B;
            this.movingRects.Clear();
            foreach (CardGroup.EqtGroupElt current in _mcga.m_LEqtGroupElt)
            {
                var movingRect = new TalreLin.Algebra.Core.Display.DisplayManager.MovingRect();
                movingRect.rect = current.m_Value.m_WG2;
                movingRect.originalSize.x = current.m_Value.m_WL2.width;
                movingRect.originalSize.y = current.m_Value.m_WL2.height;
                movingRect.rect.x -= 25f;
                movingRect.rect.y -= 25f;
                movingRect.rect.width += 50f;
                movingRect.rect.height += 50f;
                movingRect.card = current.m_Value;
                this.movingRects.Add(movingRect);
            }
        }
        /// <summary>
        /// Scales each rect taller than maxLineY down uniformly to that height. Example: height 480
        /// with limit 240 halves both width and height.
        /// </summary>
        public void Line_RestrainOnY()
        {
            foreach (var movingRect in movingRects)
            {
                if (movingRect.rect.height > maxLineY)
                {
                    var num = this.maxLineY / movingRect.rect.height;
                    movingRect.rect.width *= num;
                    movingRect.rect.height *= num;
                }
            }
        }
        /// <summary>
        /// Fits the padded row into the board width with a single scale, capped at 1, applies it to
        /// every rect's padded original size, and returns it as the side's zoom.
        /// </summary>
        public float Line_RestrainOnX()
        {
            float num = 0f;
            foreach (var movingRect in movingRects)
            {
                num += movingRect.originalSize.x + 50f;
            }
            // Example: board width 600 and three cards 250 wide give padded widths of 300 each
            // (900 in total), so the scale is 600/900, about 0.667. Two such cards give exactly 1.
            var num2 = board.width / num;
            if (num2 >= 1f)
            {
                num2 = 1f;
            }
            foreach (var movingRect in movingRects)
            {
                movingRect.rect.width = (movingRect.originalSize.x + 50f) * num2;
                movingRect.rect.height = (movingRect.originalSize.y + 50f) * num2;
            }
            return num2;
        }
        /// <summary>
        /// Identity order: rects are placed in the same order as the group's elements.
        /// </summary>
        public void Line_ComputeOrder()
        {
            lineOrders = new int[movingRects.Count];
            for (int i = 0; i < lineOrders.Length; i++)
            {
                lineOrders[i] = i;
            }
        }
        /// <summary>
        /// Packs the rects edge to edge, each centred vertically in the board. With _LeftFirst true
        /// the row starts at the board's left edge; otherwise it ends at the right edge, placed
        /// from the last rect back so the order stays left to right.
        /// </summary>
        public void Line_Justify(bool _LeftFirst)
        {
			float num;
			Rect rect;
			if (_LeftFirst)
			{
				num = board.x;
				for (int i = 0; i < lineOrders.Length; i++)
				{
					// Rect is a struct, so the copy is edited and then written back into the list
					// entry.
					rect = this.movingRects[this.lineOrders[i]].rect;
					rect.x = num;
					num += rect.width;
					rect.y = (board.yMax + board.yMin) / 2f - rect.height / 2f;
					this.movingRects[this.lineOrders[i]].rect = rect;
				}
			}
			else
			{
				num = this.board.x + this.board.width;
				for (int i = lineOrders.Length - 1; i >= 0; i--)
				{
					rect = this.movingRects[this.lineOrders[i]].rect;
					rect.x = num - rect.width;
					num -= rect.width;
					rect.y = (board.yMax + board.yMin) / 2f - rect.height / 2f;
					this.movingRects[this.lineOrders[i]].rect = rect;
				}
			}
        }
        /// <summary>
        /// Packs the rects edge to edge as one row centred horizontally and vertically in the
        /// board.
        /// </summary>
        public void Line_Centered()
        {
            var a = 0f;
            for (var i = 0; i < lineOrders.Length; i++)
            {
                var rect = movingRects[lineOrders[i]].rect;
                a += rect.width;
            }
            // Example: board x 0 and width 600 with a row 400 wide start at x 100 and end at 500.
            var num = board.x + board.width / 2f - a / 2f;
            a = 0f;
            for (var i = 0; i < lineOrders.Length; i++)
            {
                var rect = movingRects[lineOrders[i]].rect;
                rect.x = num + a;
                a += rect.width;
                rect.y = (board.yMax + board.yMin) / 2f - rect.height / 2f;
                movingRects[lineOrders[i]].rect = rect;
            }
        }

        /// <summary>
        /// Lays out the loaded side as a single row: scales it to fit the board width, stores that
        /// scale as the side's static board zoom, then justifies or centres it depending on
        /// Board.m_DisplayHorizontaly.
        /// </summary>
        public void ComputeDisplayForLine(bool _LeftSide)
        {
            // With no cards nothing is changed, including the board zoom; this also keeps
            // Line_RestrainOnX from dividing by a zero total width.
            if (movingRects.Count == 0)
            {
                return;
            }

            maxLineY = maxLineYStart;
            var rect = this.Line_RestrainOnX();
            if (_LeftSide)
            {
                TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardLeft = rect;
            }
            else
            {
                TalreLin.Algebra.Core.Equations.Board.m_ZoomBoardRight = rect;
            }
            this.Line_ComputeOrder();
            if (TalreLin.Algebra.Core.Equations.Board.m_Instance.m_DisplayHorizontaly)
            {
                // The flag is inverted: the left side is packed against its board's right edge,
                // and the right side against its board's left edge.
                this.Line_Justify(!_LeftSide);
                return;
            }
            this.Line_Centered();
        }

        /// <summary>
        /// Queues one zoom action per rect after removing the padding: the zoom is the padded rect
        /// size over the padded original size, and the 25-unit padding, scaled by that zoom, is
        /// added back to the position. Example: original width 200 (padded 250) and rect width 125
        /// give a zoom of 0.5; rect.x 100 gives a card x of 112.5.
        /// </summary>
        public void Line_CreateAction()
        {
            foreach (var movingRect in movingRects)
            {
                Vector2 uvizoom;
                uvizoom.x = movingRect.rect.width / (movingRect.originalSize.x + 50f);
                uvizoom.y = movingRect.rect.height / (movingRect.originalSize.y + 50f);
                Vector2 uliTargetPos;
                uliTargetPos.x = movingRect.rect.x + 25f * uvizoom.x;
                uliTargetPos.y = movingRect.rect.y + 25f * uvizoom.y;
                var ActCv = new ActionCardZoom(movingRect.card, uliTargetPos, uvizoom, 0.3f);
                this.levelController.root.actionManager.Add(ActCv);
            }
        }
        /// <summary>
        /// Same target as Line_CreateAction, but written directly into both the local (m_ZL2,
        /// m_WL2) and global (m_ZG2, m_WG2) zoom and position, with no animation.
        /// </summary>
        public void Line_SetPosition()
        {
            foreach (var movingRect in movingRects)
            {
                Vector2 uvizoom;
                uvizoom.x = movingRect.rect.width / (movingRect.originalSize.x + 50f);
                uvizoom.y = movingRect.rect.height / (movingRect.originalSize.y + 50f);
                Vector2 uliTargetPos;
                uliTargetPos.x = movingRect.rect.x + 25f * uvizoom.x;
                uliTargetPos.y = movingRect.rect.y + 25f * uvizoom.y;
                movingRect.card.m_ZL2 = uvizoom;
                movingRect.card.m_WL2.x = uliTargetPos.x;
                movingRect.card.m_WL2.y = uliTargetPos.y;
                movingRect.card.m_ZG2 = uvizoom;
                movingRect.card.m_WG2.x = uliTargetPos.x;
                movingRect.card.m_WG2.y = uliTargetPos.y;
            }
        }

        /// <summary>
        /// Computes where one side's cards would be displayed without moving them. It runs the line
        /// or full-board layout, then stores each top-level card's rect and zoom in its
        /// m_DplMgrComputed fields and recurses into its children.
        /// </summary>
        private static void ComputeEquationRectInternal(TalreLin.Algebra.Core.Equations.CardGroup _Gpb, bool _IsLeft)
        {
            // Building this instance replaces the static DisplayManager.instance. Both layout
            // paths also overwrite the static board zoom for this side.
            var displayManager = new TalreLin.Algebra.Core.Display.DisplayManager(TalreLin.Algebra.Core.Levels.LevelController.instance);
            // The level prototype's m_FormatInLine flag chooses the line layout over the
            // relaxation layout.
            if (TalreLin.Algebra.Core.Levels.LevelController.instance.levelPrototype.m_FormatInLine)
            {
                if (_IsLeft)
                {
                    displayManager.Line_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard1, _Gpb);
                }
                else
                {
                    displayManager.Line_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard2, _Gpb);
                }
                displayManager.ComputeDisplayForLine(_IsLeft);
                foreach (var movingRect in displayManager.movingRects)
                {
                    Vector2 uvizoom;
                    uvizoom.x = movingRect.rect.width / (movingRect.originalSize.x + 50f);
                    uvizoom.y = movingRect.rect.height / (movingRect.originalSize.y + 50f);
                    Vector2 uliTargetPos;
                    uliTargetPos.x = movingRect.rect.x + 25f * uvizoom.x;
                    uliTargetPos.y = movingRect.rect.y + 25f * uvizoom.y;
                    // The stored rect is the unpadded card: original size times zoom, with the
                    // same padding offset that Line_CreateAction uses.
                    movingRect.card.m_DplMgrComputedRect.width = movingRect.originalSize.x * uvizoom.x;
                    movingRect.card.m_DplMgrComputedRect.height = movingRect.originalSize.y * uvizoom.y;
                    movingRect.card.m_DplMgrComputedRect.x = uliTargetPos.x;
                    movingRect.card.m_DplMgrComputedRect.y = uliTargetPos.y;
                    movingRect.card.m_DplMgrComputedZoom.x = uvizoom.x;
                    movingRect.card.m_DplMgrComputedZoom.y = uvizoom.y;
                    // Complex cards and groups pass their computed rect and zoom down, so each
                    // child's values build on the parent's.
                    if (movingRect.card as TalreLin.Algebra.Core.Equations.CardElementComplex != null)
                    {
                        TalreLin.Algebra.Core.Display.DisplayManager.ComputeCardCpxRectChildRecursive(movingRect.card as TalreLin.Algebra.Core.Equations.CardElementComplex);
                    }
                    if (movingRect.card.IsAGroup())
                    {
                        TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectChildRecursive(movingRect.card as TalreLin.Algebra.Core.Equations.CardGroup);
                    }
                }
                return;
            }
            if (_IsLeft)
            {
                displayManager.FullBoard_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard1, _Gpb);
            }
            else
            {
                displayManager.FullBoard_SetBoardAndEquation(TalreLin.Algebra.Core.Levels.LevelController.instance.board.m_RectBoard2, _Gpb);
            }
            // Runs the full 200-pass relaxation, which changes Board.m_ZoomBoardLeft or
            // m_ZoomBoardRight as a side effect.
            displayManager.ComputeFullBoardDpl(_IsLeft);
            foreach (var movingRect in displayManager.movingRects)
            {
                Vector2 uliTargetPos;
                uliTargetPos.x = movingRect.rect.x;
                uliTargetPos.y = movingRect.rect.y;
                Vector2 uvizoom;
                // In this mode there is no padding, so the zoom is simply the rect size over the
                // original size.
                uvizoom.x = movingRect.rect.width / movingRect.originalSize.x;
                uvizoom.y = movingRect.rect.height / movingRect.originalSize.y;
                movingRect.card.m_DplMgrComputedRect.width = movingRect.originalSize.x * uvizoom.x;
                movingRect.card.m_DplMgrComputedRect.height = movingRect.originalSize.y * uvizoom.y;
                movingRect.card.m_DplMgrComputedRect.x = uliTargetPos.x;
                movingRect.card.m_DplMgrComputedRect.y = uliTargetPos.y;
                movingRect.card.m_DplMgrComputedZoom.x = uvizoom.x;
                movingRect.card.m_DplMgrComputedZoom.y = uvizoom.y;
                if (movingRect.card as TalreLin.Algebra.Core.Equations.CardElementComplex != null)
                {
                    TalreLin.Algebra.Core.Display.DisplayManager.ComputeCardCpxRectChildRecursive(movingRect.card as TalreLin.Algebra.Core.Equations.CardElementComplex);
                }
                if (movingRect.card.IsAGroup())
                {
                    TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectChildRecursive(movingRect.card as TalreLin.Algebra.Core.Equations.CardGroup);
                }
            }
        }

        /// <summary>
        /// Places a complex card's inner card relative to the outer card's computed rect. Its width
        /// and height come from its own m_WL2 size scaled by m_ZG2, and its zoom is multiplied by
        /// the outer card's computed zoom.
        /// </summary>
        private static void ComputeCardCpxRectChildRecursive(TalreLin.Algebra.Core.Equations.CardElementComplex _cardCpx)
        {
            // Only x is shifted by half of CardElementComplex.m_BorderSign, in addition to the
            // child's scaled local offset.
            _cardCpx.m_CardValue.m_DplMgrComputedRect.x = _cardCpx.m_DplMgrComputedRect.x + TalreLin.Algebra.Core.Equations.CardElementComplex.m_BorderSign / 2f + (_cardCpx.m_CardValue.m_WL2.x * _cardCpx.m_CardValue.m_ZG2.x);
            _cardCpx.m_CardValue.m_DplMgrComputedRect.y = _cardCpx.m_DplMgrComputedRect.y + (_cardCpx.m_CardValue.m_WL2.y * _cardCpx.m_CardValue.m_ZG2.y);
            _cardCpx.m_CardValue.m_DplMgrComputedRect.width = _cardCpx.m_CardValue.m_WL2.width * _cardCpx.m_CardValue.m_ZG2.x;
            _cardCpx.m_CardValue.m_DplMgrComputedRect.height = _cardCpx.m_CardValue.m_WL2.height * _cardCpx.m_CardValue.m_ZG2.y;
            // Example: a computed width of 40 over m_WG2.width 80 divided by m_ZL2.x 1 gives 0.5;
            // a parent computed zoom of 0.8 then makes it 0.4.
            _cardCpx.m_CardValue.m_DplMgrComputedZoom.x = _cardCpx.m_CardValue.m_DplMgrComputedRect.width / (_cardCpx.m_CardValue.m_WG2.width / _cardCpx.m_CardValue.m_ZL2.x);
            _cardCpx.m_CardValue.m_DplMgrComputedZoom.y = _cardCpx.m_CardValue.m_DplMgrComputedRect.height / (_cardCpx.m_CardValue.m_WG2.height / _cardCpx.m_CardValue.m_ZL2.y);
            _cardCpx.m_CardValue.m_DplMgrComputedZoom.x *= _cardCpx.m_DplMgrComputedZoom.x;
            _cardCpx.m_CardValue.m_DplMgrComputedZoom.y *= _cardCpx.m_DplMgrComputedZoom.y;
            if (_cardCpx.m_CardValue.IsAGroup())
            {
                TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectChildRecursive(_cardCpx.m_CardValue as TalreLin.Algebra.Core.Equations.CardGroup);
            }
        }
        /// <summary>
        /// Same derivation as for a complex card's inner card, without the border offset, applied
        /// to every element of the group and recursing into nested complex cards and groups.
        /// </summary>
        private static void ComputeEquationRectChildRecursive(TalreLin.Algebra.Core.Equations.CardGroup _gp)
        {
            for (int i = 0; i < _gp.m_LEqtGroupElt.Count; i++)
            {
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.x = _gp.m_DplMgrComputedRect.x + (_gp.m_LEqtGroupElt[i].m_Value.m_WL2.x * _gp.m_LEqtGroupElt[i].m_Value.m_ZG2.x);
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.y = _gp.m_DplMgrComputedRect.y + (_gp.m_LEqtGroupElt[i].m_Value.m_WL2.y * _gp.m_LEqtGroupElt[i].m_Value.m_ZG2.y);
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.width = _gp.m_LEqtGroupElt[i].m_Value.m_WL2.width * _gp.m_LEqtGroupElt[i].m_Value.m_ZG2.x;
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.height = _gp.m_LEqtGroupElt[i].m_Value.m_WL2.height * _gp.m_LEqtGroupElt[i].m_Value.m_ZG2.y;
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedZoom.x = _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.width / (_gp.m_LEqtGroupElt[i].m_Value.m_WG2.width / _gp.m_LEqtGroupElt[i].m_Value.m_ZL2.x);
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedZoom.y = _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedRect.height / (_gp.m_LEqtGroupElt[i].m_Value.m_WG2.height / _gp.m_LEqtGroupElt[i].m_Value.m_ZL2.y);
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedZoom.x *= _gp.m_DplMgrComputedZoom.x;
                _gp.m_LEqtGroupElt[i].m_Value.m_DplMgrComputedZoom.y *= _gp.m_DplMgrComputedZoom.y;
                if (_gp.m_LEqtGroupElt[i].m_Value as TalreLin.Algebra.Core.Equations.CardElementComplex != null)
                {
                    TalreLin.Algebra.Core.Display.DisplayManager.ComputeCardCpxRectChildRecursive(_gp.m_LEqtGroupElt[i].m_Value as TalreLin.Algebra.Core.Equations.CardElementComplex);
                }
                if (_gp.m_LEqtGroupElt[i].m_Value.IsAGroup())
                {
                    TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectChildRecursive(_gp.m_LEqtGroupElt[i].m_Value as TalreLin.Algebra.Core.Equations.CardGroup);
                }
            }
        }
        /// <summary>
        /// Fills m_DplMgrComputedRect and m_DplMgrComputedZoom for every card of both sides of the
        /// equation.
        /// </summary>
        public static void ComputeEquationRect(TalreLin.Algebra.Core.Equations.CardLine _Eqt)
        {
            var leftGroup = _Eqt.m_LeftSide as TalreLin.Algebra.Core.Equations.CardGroup;
            var rightGroup = _Eqt.m_RightSide as TalreLin.Algebra.Core.Equations.CardGroup;
            // Runs with unit zoom and zero offset before either side is laid out, since the
            // layouts read the cards' m_WG2, m_WL2 and zoom fields.
            _Eqt.ComputeEqtPosZoom(UnityEngine.Vector2.one, Vector2.zero);
            TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectInternal(leftGroup, true);
            TalreLin.Algebra.Core.Display.DisplayManager.ComputeEquationRectInternal(rightGroup, false);
        }
        /// <summary>
        /// Fits the equation into R with one uniform zoom and an offset that moves the inline
        /// boards' reference point onto R's centre.
        /// </summary>
        public static void PlaceEquationInRect(TalreLin.Algebra.Core.Equations.CardLine _Eqt, UnityEngine.Rect R)
        {
            var num = TalreLin.Algebra.App.AppStatusManager.CardSize * 2f;
            num = Mathf.Max(Mathf.Max(_Eqt.m_LeftSide.m_WG2.height, _Eqt.m_RightSide.m_WG2.height), num);
            // The zoom is R's height over two card sizes, capped at 1. Example: if CardSize were
            // 50, a height of 80 gives 0.8 and a height of 120 gives 1.
            var num2 = R.height / (TalreLin.Algebra.App.AppStatusManager.CardSize * 2f);
            if (num2 > 1f)
            {
                num2 = 1f;
            }
            // The reference x is the midpoint of the two inline boards' centres and the reference
            // y is inline board 1's centre; both are scaled by the zoom and subtracted from R's
            // centre.
            var num3 = (TalreLin.Algebra.Core.Equations.Board.m_Instance.m_RectInLineBoard1.center.x + TalreLin.Algebra.Core.Equations.Board.m_Instance.m_RectInLineBoard2.center.x) / 2f;
            _Eqt.ComputeEqtPosZoom(new Vector2(num2, num2), new UnityEngine.Vector2(R.center.x - num3 * num2, R.center.y - TalreLin.Algebra.Core.Equations.Board.m_Instance.m_RectInLineBoard1.center.y * num2));
        }

        /// <summary>
        /// Working rectangle for one card during layout: its current rect, its unzoomed size, and
        /// the pressure pushing it from each side during one relaxation pass.
        /// </summary>
        private class MovingRect
        {
            public UnityEngine.Rect rect;
            /// <summary>
            /// Unzoomed card size. Every resize is computed from it, so sizes never drift from
            /// repeated scaling.
            /// </summary>
            public UnityEngine.Vector2 originalSize;
            /// <summary>
            /// Pressure from the left; it pushes toward +x. influenceRight pushes toward -x,
            /// influenceTop toward +y and influenceBottom toward -y, as applied in DoMove.
            /// </summary>
            public float influenceLeft;
            public float influenceRight;
            public float influenceTop;
            public float influenceBottom;
            public TalreLin.Algebra.Core.Equations.Card card;
            public void ResetInfluence()
            {
                this.influenceBottom = (this.influenceTop = (this.influenceLeft = (this.influenceRight = 0f)));
            }
            /// <summary>
            /// Adds pressure only when the rect is past a board side, scaled by 3 and including a
            /// 5-unit margin. Example: board.x 100 and rect.x 90 add 3 * (100 + 5 - 90) = 45 to
            /// influenceLeft.
            /// </summary>
            private void AddBoardInfluenceX(UnityEngine.Rect _Board)
            {
                if (rect.x < _Board.x)
                {
                    influenceLeft += 3f * (_Board.x + 5f - rect.x);
                }
                if (rect.x + rect.width > _Board.x + _Board.width)
                {
                    influenceRight += 3f * (rect.x + rect.width - _Board.x - _Board.width - 5f);
                }
            }
            private void AddBoardInfluenceY(UnityEngine.Rect _Board)
            {
                if (rect.y < _Board.y)
                {
                    influenceTop += 3f * (_Board.y + 5f - rect.y);
                }
                if (rect.y + rect.height > _Board.y + _Board.height)
                {
                    influenceBottom += 3f * (rect.y + rect.height - _Board.y - _Board.height - 5f);
                }
            }
            public void AddBoardInfluence(UnityEngine.Rect _Board)
            {
                AddBoardInfluenceX(_Board);
                AddBoardInfluenceY(_Board);
            }
            /// <summary>
            /// Sets the horizontal overlap with a neighbour, including a 25-unit gap. A neighbour
            /// whose centre is to the right, or tied and later in the list, yields InterRight =
            /// rect.xMax - neighbour.x + 25 when positive; otherwise InterLeft measures from the
            /// neighbour's right edge.
            /// </summary>
            private void AddCardInfluenceX(ref float InterLeft, ref float InterRight, UnityEngine.Rect _Neighbour, bool _IsAfterInList)
            {
                if (rect.x + rect.width / 2f < _Neighbour.x + _Neighbour.width / 2f || rect.x + rect.width / 2f == _Neighbour.x + _Neighbour.width / 2f & _IsAfterInList)
                {
                    var interval = rect.x + rect.width - _Neighbour.x + 25f;
                    if (interval > 0f)
                    {
                        InterRight = interval;
                        return;
                    }
                }
                else
                {
                    var interval = _Neighbour.x + _Neighbour.width + 25f - rect.x;
                    if (interval > 0f)
                    {
                        InterLeft = interval;
                    }
                }
            }
            private void AddCardInfluenceY(ref float InterTop, ref float InterBottom, UnityEngine.Rect _Neighbour, bool _IsAfterInList)
            {
                // On equal vertical centres the test uses the opposite list-order rule to the
                // horizontal one, so a later neighbour counts as lying above and yields InterTop.
                if (rect.y + rect.height / 2f < _Neighbour.y + _Neighbour.height / 2f || rect.y + rect.height / 2f == _Neighbour.y + _Neighbour.height / 2f && !_IsAfterInList)
                {
                    var interval = rect.y + rect.height - _Neighbour.y + 25f;
                    if (interval > 0f)
                    {
                        InterBottom = interval;
                        return;
                    }
                }
                else
                {
                    var interval = _Neighbour.y + _Neighbour.height + 25f - rect.y;
                    if (interval > 0f)
                    {
                        InterTop = interval;
                    }
                }
            }
            /// <summary>
            /// Adds a neighbour's push on each axis, scaled by the overlap fraction on the other
            /// axis, so only rects within 25 units of each other on both axes push each other.
            /// Example: rect 100x100 with InterRight 30 and InterBottom 50 adds 30*0.5 = 15 to
            /// influenceRight and 50*0.3 = 15 to influenceBottom.
            /// </summary>
            public void AddCardInfluence(UnityEngine.Rect _Neighbour, bool _IsAfterInList, UnityEngine.Rect _Board)
            {
                var influenceLeft = 0f;
                var influenceRight = 0f;
                var influenceTop = 0f;
                var influenceBottom = 0f;
                AddCardInfluenceX(ref influenceLeft, ref influenceRight, _Neighbour, _IsAfterInList);
                AddCardInfluenceY(ref influenceTop, ref influenceBottom, _Neighbour, _IsAfterInList);
                var num = (influenceTop + influenceBottom) / rect.height;
                var num2 = (influenceRight + influenceLeft) / rect.width;
                this.influenceRight += influenceRight * num;
                this.influenceLeft += influenceLeft * num;
                this.influenceTop += influenceTop * num2;
                this.influenceBottom += influenceBottom * num2;
            }
            /// <summary>
            /// Moves the rect one unit along each axis only where the net pressure exceeds 1 in
            /// magnitude, then resizes it from its top-left corner. Example: left 45 and right 0
            /// give x + 1.
            /// </summary>
            public void DoMove(UnityEngine.Rect _Board, float _ZoomToGo)
            {
                var num = influenceLeft - influenceRight;
                if (num > 1f)
                {
                    rect.x += 1f;
                }
                else if (num < -1f)
                {
                    rect.x += -1f;
                }
                var num2 = influenceTop - influenceBottom;
                if (num2 > 1f)
                {
                    rect.y += 1f;
                }
                else if (num2 < -1f)
                {
                    rect.y += -1f;
                }
                rect.width = originalSize.x * _ZoomToGo;
                rect.height = originalSize.y * _ZoomToGo;
            }
        }
    }
}
