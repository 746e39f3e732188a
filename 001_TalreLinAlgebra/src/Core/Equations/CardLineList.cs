/*
 * Keeps the stack of equation lines shown on screen. The last entry of m_LEqtLine is the working
 * line being edited, and the entries before it are frozen snapshots. m_LPosCurrent, m_LPosGoal and
 * m_LNbMove hold each line's screen position, target position and move count, indexed like the
 * lines. Start seeds an original and a working copy, and PutEqtLineInMemory and AddNewLine insert
 * a snapshot just before the working line. UndoEqtLine resets or drops entries, and FixedUpdate
 * slides each position toward its goal.
 */
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions;

namespace TalreLin.Algebra.Core.Equations
{
    public class CardLineList
    {
        public SpriteFont m_Font;

        public static bool m_ShowEqual = true;

        /// <summary>
        /// Shared scale that sets both the starting position and every goal position.
        /// </summary>
        public static float m_Zoom = 0.6f;

        public Color m_Color = Color.black;

        public float m_Depth = 0.1f;


        public bool m_IsInLine = true;

        static public Vector2 m_DecalDrawEq = Vector2.zero;

        public Vector2 m_EqualPos;

        public List<CardLine> m_LEqtLine = new List<CardLine>();
        public float m_MoveLength = 1.0f;
        public float m_MoveSpeed = 3.0f;
        public List<Vector2> m_LPosCurrent = new List<Vector2>();
        public List<Vector2> m_LPosGoal = new List<Vector2>();
        public Vector2 m_StartingPos = Vector2.zero;

        public bool m_CurrentHasChanged;

        public bool m_UndoActive;

        public List<int> m_LNbMove = new List<int>();

        public CardLineList(Vector2 Pos)
        {
            // x centers the zoomed width: a width of 1280 at zoom 0.6 gives 1280 / 2 * 0.4 = 256;
            // y uses 58.5% of the height, scaled the same way.
            this.m_StartingPos = new Vector2(ScreenManager.ScreenStandardCached.width / 2.0f * (1.0f - CardLineList.m_Zoom), ScreenManager.ScreenStandardCached.height * 0.585f * (1.0f - CardLineList.m_Zoom));
            this.m_Font = new SpriteFont();
            this.m_EqualPos = Pos;
        }

        public void ComputeLGoal()
        {
            this.m_LPosGoal.Clear();
            for (int i = 0, j; i < this.m_LEqtLine.Count; i++)
            {
                // The working line (i = Count - 1) gets j = -1 and sits at the starting y, and
                // each older line sits 100 higher: with three lines the offsets are -200, -100 and
                // 0.
                j = this.m_LEqtLine.Count - 2 - i;
                this.m_LPosGoal.Add(new Vector2(ScreenManager.ScreenStandardCached.width / 2.0f * (1.0f - CardLineList.m_Zoom),
                                                    -100 * (j + 1) + ScreenManager.ScreenStandardCached.height * 0.585f * (1.0f - CardLineList.m_Zoom)));
            }

        }

        public void Start(CardLine mel)
        {
            this.m_LEqtLine.Clear();
            this.m_LEqtLine.Add(mel);
            // The original is kept as the first snapshot and a clone becomes the working line;
            // both start at the starting position with zero moves.
            this.m_LEqtLine.Add((CardLine)mel.Clone());
            this.ComputeLGoal();
            this.m_LPosCurrent.Clear();
            this.m_LPosCurrent.Add(this.m_StartingPos);
            this.m_LPosCurrent.Add(this.m_StartingPos);

            this.m_LNbMove.Clear();
            this.m_LNbMove.Add(0);
            this.m_LNbMove.Add(0);
        }


        public bool PutEqtLineInMemory()
        {
            if (CardLineHistory.m_ActuEqList)
            {
                List<CardLine> l = new List<CardLine>();
                // History-driven path: every line whose index is above this value is removed from
                // the end; with 6 lines and index 3, the lines at indexes 5 and 4 go, leaving 4.
                float index = EquationTile.m_EqtIndex - (CardLineHistory.m_NbrEqtTileVide + 1);

                for (int i = this.m_LEqtLine.Count - 1; i > index; i--)
                {
                    l.Add(this.m_LEqtLine[i]);
                }

                for (int i = 0; i < l.Count; i++)
                {
                    this.m_LEqtLine.Remove(l[i]);
                }

                l.Clear();
                // Both parallel lists are cut to the new line count so they stay aligned before
                // the new entries are added.
                this.m_LPosCurrent.RemoveRange(this.m_LEqtLine.Count, this.m_LPosCurrent.Count - this.m_LEqtLine.Count);
                this.m_LNbMove.RemoveRange(this.m_LEqtLine.Count, this.m_LNbMove.Count - this.m_LEqtLine.Count);

                CardLineHistory.m_ActuEqList = false;
                this.m_CurrentHasChanged = false;
                CardLine newLine = (CardLine)this.GetEqtLine().Clone();
                // Position and move-count lists are trimmed above and extended here, as in
                // AddNewLine.
                this.m_LEqtLine.Insert(this.m_LEqtLine.Count - 1, newLine);
                this.ComputeLGoal();
                this.m_LPosCurrent.Add(this.m_StartingPos);
                // The new snapshot inherits the current move count.
                this.m_LNbMove.Add(this.m_LNbMove[this.m_LNbMove.Count - 1]);
            }
            else
            {
                if (this.m_LEqtLine.Count >= 2)
                {
                    // Nothing is stored when the working line still matches the latest snapshot,
                    // and false tells the caller that no line was added.
                    bool mb_CurrentIsEqual = this.m_LEqtLine[this.m_LEqtLine.Count - 1].IsIdentic_Undo(this.m_LEqtLine[this.m_LEqtLine.Count - 2]);
                    if (mb_CurrentIsEqual == true)
                    {
                        return false;
                    }
                }
                this.AddNewLine();
            }
            return true;
        }

        public void AddNewLine()
        {
            // A history entry is queued only in automatic next-line mode and not right after an
            // undo; the undo flag is cleared here in either case.
            if (CardLineHistory.m_Activated && CardLineHistory.m_HistMode == LevelPrototype.HistoryMode.NextLineAutomatic && !this.m_UndoActive)
            {
                ScPlayBase.m_CurrentScene.actionManager.Add(new ActionAddEqtToHist(ScPlayBase.m_CurrentScene.historyManager));
            }

            this.m_UndoActive = false;
            CardLine newLine = (CardLine)this.GetEqtLine().Clone();
            newLine.m_LeftSide.ShowCard(true);
            newLine.m_RightSide.ShowCard(true);
            // Inserting before the last entry keeps the working line at the end, with the visible
            // snapshot just above it.
            this.m_LEqtLine.Insert(this.m_LEqtLine.Count - 1, newLine);

            ComputeLGoal();

            this.m_LPosCurrent.Add(this.m_StartingPos);

            this.m_CurrentHasChanged = false;
            this.m_LNbMove.Add(this.m_LNbMove[this.m_LNbMove.Count - 1]);
        }


        public void CurrentHasChanged()
        {
            this.m_CurrentHasChanged = true;
        }


        public CardLine GetEqtLine()
        {
            if (this.m_LEqtLine.Count == 0)
            {
                return null;
            }
            return this.m_LEqtLine[this.m_LEqtLine.Count - 1];
        }

        //---------------------------------
        public bool CanUndo()
        {
            // Undo is possible when there is a snapshot besides the original or when the working
            // line has unsaved changes.
            return this.m_LEqtLine.Count > 2 || this.m_CurrentHasChanged;
        }

        //---------------------------------
        public void UndoEqtLine()
        {
            if (this.m_CurrentHasChanged)
            {
                // Unsaved changes are undone by replacing the working line with a clone of the
                // latest snapshot and restoring its move count; the list lengths stay the same.
                this.m_LEqtLine[this.m_LEqtLine.Count - 1] = (CardLine)this.m_LEqtLine[this.m_LEqtLine.Count - 2].Clone();
		  		this.m_LNbMove[this.m_LNbMove.Count - 1] = this.m_LNbMove[this.m_LNbMove.Count - 2];

            }
            else if (this.m_LEqtLine.Count > 2)
            {
                // Otherwise the working line and the newest snapshot are dropped together with
                // their positions, goals and move counts.
                this.m_LEqtLine.RemoveAt(this.m_LEqtLine.Count - 1);
                this.m_LEqtLine.RemoveAt(this.m_LEqtLine.Count - 1);
				
                this.m_LPosCurrent.RemoveAt( this.m_LPosCurrent.Count - 1);
                this.m_LPosCurrent.RemoveAt( this.m_LPosCurrent.Count - 1);
                
                this.m_LPosGoal.RemoveAt( this.m_LPosGoal.Count - 1);
                this.m_LPosGoal.RemoveAt( this.m_LPosGoal.Count - 1);
				
                this.m_LNbMove.RemoveAt(this.m_LNbMove.Count - 1);
                this.m_LNbMove.RemoveAt(this.m_LNbMove.Count - 1);
				
                this.m_UndoActive = true;
                // With m_ActuEqList false, [orig, S1, S2, work] becomes [orig, S1] and then [orig,
                // copy of S1, S1], so S1 is the working line again, unless orig and S1 match.
                this.PutEqtLineInMemory();

                if (CardLineHistory.m_Activated && CardLineHistory.m_HistMode == LevelPrototype.HistoryMode.NextLineAutomatic)
                {
                    // In automatic mode the dropped snapshot's history tile is also removed.
                    ScPlayBase.m_CurrentScene.historyManager.RemoveTile();
                }
            }

            this.m_CurrentHasChanged = false;
        }

        public void RedoEqtLine()
        {
        }


        public void CopyLastModificationsToDoubledLine()
        {
        }

        //======================================================
        public void FixedUpdate()
        {
            // Indexes both position lists by goal index, so m_LPosCurrent must hold at least as
            // many entries as m_LPosGoal.
            for (int i = 0; i < this.m_LPosGoal.Count; i++)
            {
                Vector2 dist = this.m_LPosGoal[i] - this.m_LPosCurrent[i];
                // Each position moves at most m_MoveSpeed per call in a straight line and snaps
                // once closer than that: from (0, 0) toward (0, -100) at speed 3 it moves to (0,
                // -3).
                if (dist.magnitude < this.m_MoveSpeed)
                {
                    this.m_LPosCurrent[i] = this.m_LPosGoal[i];
                }
                else
                {
                    Vector2 dist2;
                    dist2.x = this.m_LPosCurrent[i].x + (this.m_LPosGoal[i].x - this.m_LPosCurrent[i].x) * (this.m_MoveSpeed / dist.magnitude);
                    dist2.y = this.m_LPosCurrent[i].y + (this.m_LPosGoal[i].y - this.m_LPosCurrent[i].y) * (this.m_MoveSpeed / dist.magnitude);

                    this.m_LPosCurrent[i] = dist2;
                }

            }
        }

        //=======================================================
        public void DrawMainEqt(Board _Board)
        {
            CardLine mel = this.GetEqtLine();
            // Only the working line is drawn here, after taking the board's in-line flag.
            mel.m_IsInLine = _Board.m_IsInLine;
            mel.DrawLine();
        }

        public int GetNbMove()
        {
            // With no move counts yet, GetNbMove reports 0 and AddOneMove does nothing.
            if (this.m_LNbMove.Count < 1)
            {
                return 0;
            }
            return this.m_LNbMove[this.m_LNbMove.Count - 1];
        }

        public void AddOneMove()
        {
            if (this.m_LNbMove.Count < 1)
            {
                return;
            }
            this.m_LNbMove[this.m_LNbMove.Count - 1]++;
        }



    }//end CardLineList
}
