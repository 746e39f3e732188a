/*
 * Keeps a scrollable, pull-down history of equation lines, drawn as EquationTile rows, and manages
 * its handle, validation and finish buttons. The constructor registers the buttons and resets the
 * static state, which stays alive between instances. Each frame the owner calls Update, which
 * waits one second before adding the first real tile, then runs control, button and action
 * updates. OnGUI draws the tiles and only afterwards removes tiles that EquationTile's redo button
 * queued through ApplyUndo. The history state, tile lists and encircle action are static, so
 * EquationTile reads and writes them directly.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
namespace TalreLin.Algebra.Core.Equations.History
{

    public class CardLineHistory
    {
        /// <summary>
        /// CLOSE is the docked resting state and the only one that scrolls; PUSHING follows the
        /// pointer during a drag; OPENING animates back to the docked height; OPEN keeps the
        /// dragged position.
        /// </summary>
        public enum State
        {
            OPEN,
            OPENING,
            CLOSE,
            PUSHING
        }

        //Technique
        public static State m_HistState = State.CLOSE;
        /// <summary>
        /// Chosen per level; it decides which buttons are active and how validation is judged in
        /// Update and UpdateBtValidation.
        /// </summary>
        public static LevelPrototype.HistoryMode m_HistMode = LevelPrototype.HistoryMode.No;

        public ScPlayBase m_MyScene;
        public CardLineList m_EqtList;
        /// <summary>
        /// Static so EquationTile and the static rect helpers can reach the tiles without an
        /// instance.
        /// </summary>
        public static List<EquationTile> m_LEqtTile;
        /// <summary>
        /// Tiles queued by ApplyUndo; they are removed only in OnGUI after the draw loop, so the
        /// list is never changed while it is being enumerated.
        /// </summary>
        public static List<EquationTile> m_LTileToRemove;
        public float m_ZoomTimerBtValidation = 0;

        //GUI
        public Rect m_ScratshArea;
        public Texture2D m_TxtTiretteDown = Resources.Load("Images/Fx/btnVolet") as Texture2D;
        public Texture2D m_TxtTiretteUp = Resources.Load("Images/Fx/btnVolet2") as Texture2D;
        public Texture2D m_TxtScratsh = Resources.Load("Images/CartesT/N_Bg") as Texture2D;
        public static Texture2D m_TxtEncircleEqt = null;
        public static DBButton m_BtTirette;

        public DBButton m_BtValidation;
        public Texture2D m_TxtBtValidation = Resources.Load("Images/Fx/histoInterface/valider") as Texture2D;
        public Texture2D m_TxtBtValidationGrey = Resources.Load("Images/Fx/histoInterface/validerOff") as Texture2D;

        public DBButton m_BtFinish;
        public Texture2D m_TxtBtFinish = Resources.Load("Images/Fx/histoInterface/finishOn") as Texture2D;
        public Texture2D m_TxtBtFinishGrey = Resources.Load("Images/Fx/histoInterface/finishOff") as Texture2D;
        public bool m_LevelEnded = false;


        //Hist Scroll
        public static Vector2 m_ScrollHist = Vector2.zero;
        /// <summary>
        /// Receives the scroll position returned by GUI.BeginScrollView, so it holds the position
        /// the GUI last reported.
        /// </summary>
        public static Vector2 m_ScrollMax = Vector2.zero;

        /// <summary>
        /// Vertical gap between the pointer and the handle when a drag starts, so the history keeps
        /// the grab point under the pointer.
        /// </summary>
        public float HistYDecal = 0;

        //Technique
        public static int m_IndexToCheck = 11;
        /// <summary>
        /// Number of empty placeholder tiles added ahead of the real history.
        /// </summary>
        public static int m_NbrEqtTileVide = 10;
        public static int m_ActualCount = 0;
        public static bool m_CheckLine = true;
        public static bool m_UserControl = true;
        public static ActionEncircleEq m_ActEncircle = null;
        public ActionEndLvlNoHelp m_ActEndNoHelp;

        public static bool m_ActuEqList = false;
        public float m_Timer = 0;
        public bool m_Init = false;

        public static bool m_Activated = true;

        //C'est pour bloquer les boutons quand l'action encircle ou une autre tourne
        public ActionBlockInput m_ActBlkInput = null;

        /// <summary>
        /// Resets the static fields here because they keep their values from any earlier history
        /// instance.
        /// </summary>
        public CardLineHistory(ScPlayBase _Scene)
        {
            m_TxtEncircleEqt = null;
            m_MyScene = _Scene;
            m_EqtList = _Scene.levelController.m_EqtLineList;
            m_LEqtTile = new List<EquationTile>();
            m_LTileToRemove = new List<EquationTile>();
            // Docked offset; ControlUpdate eases back to this y of 50 when the history closes.
            EquationTile.m_HistDecalage = new Vector2(550, 50);


            m_BtTirette = new DBButton("BTTirette", new Vector2(EquationTile.m_HistDecalage.x, EquationTile.m_HistDecalage.y),
                                         new Vector2(m_TxtTiretteUp.width * 2, m_TxtTiretteUp.height), m_TxtTiretteDown, null, null);
            m_ScratshArea = new Rect(Screen.width / 2f, Screen.height, 100, 50);
            m_BtTirette.m_ReleaseTime = 0.1f;
            // A press on a closed history starts a drag; a press in any other state starts
            // closing.
            m_BtTirette.InputDown += () =>
            {
                if (m_HistState == State.CLOSE)
                {
                    // Puts the scroll position at the full content height before the drag begins.
                    m_ScrollHist = new Vector2(1000, GetFullRect().height);
                    m_HistState = State.PUSHING;
                }
                else
                {
                    m_HistState = State.OPENING;
                }
                Vector2 pos = MouseFingerAdv.InputPos();
                // Flips the y axis so the pointer and the button position are measured from the
                // same edge.
                pos.y = Screen.height - MouseFingerAdv.InputPos().y;
                HistYDecal = pos.y - m_BtTirette.m_Position.y * Screen.height;
            };

            m_BtValidation = new DBButton("BtValidationEqt",
                                           new Vector2(EquationTile.m_HistDecalage.x + 250, EquationTile.m_HistDecalage.y),
                                           new Vector2(m_TxtBtValidation.width, m_TxtBtValidation.height),
                                           m_TxtBtValidation, m_TxtBtValidationGrey, null);
            // Queues the line for the history; in the two guided modes it also releases the input
            // block taken in UpdateBtValidation and hands control back to the level.
            m_BtValidation.InputDown += () =>
            {
                m_MyScene.actionManager.Add(new ActionAddEqtToHist(this));
                if (m_HistMode == LevelPrototype.HistoryMode.NextLineHighlighted ||
                    m_HistMode == LevelPrototype.HistoryMode.NextLineCorrection)
                {
                    if (m_ActBlkInput != null)
                    {
                        m_ActBlkInput.DoAction();
                        m_ActBlkInput = null;
                    }
                    LevelController.instance.m_State = LevelController.State.Waiting;
                }

            };
            m_BtValidation.BTUpdate += UpdateBtValidation;


            m_BtFinish = new DBButton("BtFinishLvl",
                                           new Vector2(EquationTile.m_HistDecalage.x + 250, Screen.height - 100),
                                           new Vector2(m_TxtBtFinish.width, m_TxtBtFinish.height),
                                           m_TxtBtFinish, m_TxtBtFinishGrey, null);
            // Saves the current line as a tile, then starts the encircle animation; ActionUpdate
            // runs the end-of-level check once it finishes.
            m_BtFinish.InputDown += () =>
            {
                AddTile();
                m_ActEncircle = new ActionEncircleEq(m_EqtList.GetEqtLine());
            };

            ButtonManager.Instance.AddButton(m_BtTirette);
            ButtonManager.Instance.AddButton(m_BtValidation);
            ButtonManager.Instance.AddButton(m_BtFinish);

            //Add Vide Eqt 
            for (int i = 0; i < m_NbrEqtTileVide; i++)
            {
                m_LEqtTile.Add(new EquationTile(null));
            }

            m_Timer = 0;
            m_Init = false;
            m_IndexToCheck = 11;
            m_LevelEnded = false;
        }

        /// <summary>
        /// Stores a clone, so later edits to the working line do not change the history entry.
        /// </summary>
        public void AddTile()
        {
            EquationTile tempTile = new EquationTile(m_EqtList.GetEqtLine().Clone() as CardLine);
            m_LEqtTile.Add(tempTile);
        }

        /// <summary>
        /// Needs at least one tile; it also steps the shared index counter back so the next tile
        /// reuses this index.
        /// </summary>
        public void RemoveTile()
        {
            m_LEqtTile.Remove(m_LEqtTile[m_LEqtTile.Count - 1]);
            EquationTile.m_EqtIndex--;
        }

        public void Update()
        {
            // Once initialized, this branch returns early, so the button activation code below
            // runs only on frames before initialization, including the frame that completes it.
            if (m_Init == true)
            {
                ModeUpdate();
                ControlUpdate();
                ButtonUpdate();
                ActionUpdate();
                return;
            }
            else
            {
                m_Timer += Time.deltaTime;
                // After one second the current line becomes the first real history entry and is
                // marked checked.
                if (m_Timer > 1.0f)
                {
                    AddTile();
                    m_LEqtTile[m_LEqtTile.Count - 1].m_Checked = true;
                    m_Init = true;
                }
            }
            // Game levels disable the finish button, but NoHelp turns it back on, and the mode
            // switch after that has the final say.
            if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Game)
                m_BtFinish.m_Activated = false;

            if (m_HistMode == LevelPrototype.HistoryMode.NoHelp)
                m_BtFinish.m_Activated = true;

            switch (m_HistMode)
            {
                case LevelPrototype.HistoryMode.NextLineAutomatic:
                    m_BtValidation.m_Activated = false;
                    m_BtFinish.m_Activated = false;
                    break;
                case LevelPrototype.HistoryMode.NextLineHighlighted:
                    m_BtFinish.m_Activated = false;
                    break;
                case LevelPrototype.HistoryMode.NextLineCorrection:
                    m_BtFinish.m_Activated = false;
                    break;
                case LevelPrototype.HistoryMode.NextLineNoCorrection:
                    m_BtFinish.m_Activated = true;
                    break;
                case LevelPrototype.HistoryMode.NoHelp:
                    m_BtFinish.m_Activated = true;
                    break;
            }
        }

        /// <summary>
        /// Registered as the validation button's per-frame callback; it does nothing until the
        /// first real tile exists.
        /// </summary>
        void UpdateBtValidation()
        {
            if (m_Init == true)
            {
                VerificationManager verifM = new VerificationManager();
                bool isOk = false;
                switch (m_HistMode)
                {
                    case LevelPrototype.HistoryMode.NextLineAutomatic:
                        break;
                    case LevelPrototype.HistoryMode.NextLineHighlighted:
                        LevelController.instance.ActivateDplMgr(false);
                        // Judged only when the line is still and has no empty card slot; otherwise
                        // the greyed state from the last check stays.
                        if (!m_EqtList.GetEqtLine().IsMoving() && !FuncVerification.IsAnyHoleCArd(m_EqtList.GetEqtLine()))
                        {
                            // Compares the line before the current one with the current line; a
                            // verification result of 0 counts as a valid step.
                            CardLine line1 = m_EqtList.m_LEqtLine[m_EqtList.m_LEqtLine.Count - 2].Clone() as CardLine;
                            CardLine line2 = m_EqtList.GetEqtLine().Clone() as CardLine;
                            int retVerif = (int)verifM.ProcessVerif(line1, line2);
                            if (retVerif == 0)
                            {
                                isOk = true;
                            }
                            // A line identical to the newest history tile is rejected, so the same
                            // step cannot be saved twice.
                            if (m_LEqtTile[m_LEqtTile.Count - 1].m_Eqt.IsIdentic(m_EqtList.GetEqtLine()))
                            {
                                isOk = false;
                            }
                            m_BtValidation.m_Greyed = (m_HistState != State.CLOSE || m_LevelEnded || !isOk);
                            // Enabling the button blocks other input and marks the level as
                            // running an action, so the player must validate; greying it undoes
                            // both.
                            if (!m_BtValidation.m_Greyed && m_ActBlkInput == null)
                            {
                                m_ActBlkInput = new ActionBlockInput("BtValidation");
                                LevelController.instance.m_State = LevelController.State.ActionRunning;
                            }
                            if (m_BtValidation.m_Greyed && m_ActBlkInput != null)
                            {
                                m_ActBlkInput.DoAction();
                                m_ActBlkInput = null;
                                LevelController.instance.m_State = LevelController.State.Waiting;
                            }
                        }

                        if (m_BtValidation.m_Greyed == false)
                        {
                            // Pulses the button while it can be pressed: sin(timer*10)*0.05 is
                            // added to the x scale each frame and y copies x.
                            m_ZoomTimerBtValidation += Time.deltaTime;
                            m_BtValidation.m_Scale.x += Mathf.Sin(m_ZoomTimerBtValidation * 10.0f) * 0.05f;
                            m_BtValidation.m_Scale.y = m_BtValidation.m_Scale.x;
                        }
                        else
                        {
                            m_BtValidation.m_Scale.x = m_BtValidation.m_Scale.y = 1.0f;
                            m_ZoomTimerBtValidation = 0.0f;
                        }
                        break;
                    case LevelPrototype.HistoryMode.NextLineCorrection:
                        m_CheckLine = true;
                        break;
                    case LevelPrototype.HistoryMode.NextLineNoCorrection:
                        // In these modes validation only needs every card slot filled.
                        m_BtValidation.m_Greyed = FuncVerification.IsAnyHoleCArd(m_EqtList.GetEqtLine());
                        break;
                    case LevelPrototype.HistoryMode.NoHelp:
                        m_BtValidation.m_Greyed = FuncVerification.IsAnyHoleCArd(m_EqtList.GetEqtLine());
                        break;
                }
            }
        }


        void ModeUpdate()
        {
            switch (m_HistMode)
            {
                case LevelPrototype.HistoryMode.NextLineAutomatic:

                    break;
                case LevelPrototype.HistoryMode.NextLineHighlighted:
                    break;
                case LevelPrototype.HistoryMode.NextLineCorrection:
                    break;
                case LevelPrototype.HistoryMode.NextLineNoCorrection:
                    break;
                case LevelPrototype.HistoryMode.NoHelp:
                    break;

            }
        }

        void ControlUpdate()
        {
            if (m_UserControl)
            {
                if (m_HistState == State.OPENING && !m_BtTirette.m_HasBeenClicked)
                {
                    if (EquationTile.m_HistDecalage.y > 50)
                    {
                        // Eases the offset down by three times its value per second; at y 400 and
                        // a 0.02 s frame it becomes 376, until it reaches 50 and docks.
                        EquationTile.m_HistDecalage.y -= 3 * EquationTile.m_HistDecalage.y * Time.deltaTime;
                    }
                    else
                    {
                        EquationTile.m_HistDecalage.y = 50;
                        m_HistState = State.CLOSE;
                        m_BtTirette.m_Texture = m_TxtTiretteDown;
                    }
                }
                else if (m_HistState == State.CLOSE)
                {
                    if (MouseFinger.m_IsMultiTouch)
                    {
                        float sliderValue = MouseFingerAdv.getSlideValue();
                        if (sliderValue != 0)
                        {
                            // The scroll is first set to the position the GUI last reported, then
                            // moved by the gesture; with 120 reported and a wheel value of 0.1 the
                            // result is 120 - 10 = 110.
                            if (m_ScrollHist.y < 0)
                                m_ScrollHist.y = 0;
                            if (m_ScrollHist.y != m_ScrollMax.y)
                                m_ScrollHist.y = m_ScrollMax.y;
                            m_ScrollHist.y -= sliderValue;
                        }
                    }
                    else
                    {
                        if (Input.GetAxis("Mouse ScrollWheel") != 0)
                        {
                            if (m_ScrollHist.y < 0)
                                m_ScrollHist.y = 0;
                            if (m_ScrollHist.y != m_ScrollMax.y)
                                m_ScrollHist.y = m_ScrollMax.y;
                            m_ScrollHist.y -= Input.GetAxis("Mouse ScrollWheel") * 100;

                        }

                    }

                }
                else if (m_HistState == State.PUSHING)
                {
                    Vector2 pos = MouseFingerAdv.InputPos();
                    pos.y = Screen.height - MouseFingerAdv.InputPos().y;
                    // The history follows the pointer, kept at the grab offset and capped 300
                    // units above the reference screen height.
                    EquationTile.m_HistDecalage.y = pos.y + HistYDecal;

                    if (EquationTile.m_HistDecalage.y > (GUIUtility.IpadScreen.y - 300))
                    {
                        EquationTile.m_HistDecalage.y = GUIUtility.IpadScreen.y - 300;
                    }
                    if (MouseFingerAdv.InputButtonUp())
                    {
                        // Releasing above the threshold line, which ButtonUpdate places at the
                        // screen height minus the current offset, closes the history; releasing
                        // elsewhere leaves it open.
                        if (pos.y < m_ScratshArea.y)
                        {
                            m_HistState = State.OPENING;
                            m_BtTirette.m_Texture = m_TxtTiretteUp;
                        }
                        else
                        {
                            m_HistState = State.OPEN;
                            m_BtTirette.m_Texture = m_TxtTiretteUp;
                        }
                    }
                }
            }
        }

        void ButtonUpdate()
        {
            // Finish is usable only when the level is won, the history is docked and the level has
            // not ended.
            m_BtFinish.m_Greyed = (!LevelFunc.IsWon() || m_HistState != State.CLOSE || m_LevelEnded);

            // In the automatic mode the validation button stays as Update disabled it; otherwise
            // it shows only while docked.
            if (m_HistMode != LevelPrototype.HistoryMode.NextLineAutomatic)
            {
                m_BtValidation.m_Activated = m_HistState == State.CLOSE;
                m_BtValidation.m_Visible = m_HistState == State.CLOSE;
            }

            //Placement
            m_ScratshArea.y = Screen.height - EquationTile.m_HistDecalage.y;
            // The handle sits half a texture height above the history edge when it shows the up
            // texture and half a height below with the down texture.
            if (m_BtTirette.m_Texture == m_TxtTiretteUp)
                m_BtTirette.m_Position = GUIUtility.AdaptToScreen(new Vector2(EquationTile.m_HistDecalage.x / Screen.width, (EquationTile.m_HistDecalage.y + 50 - m_TxtTiretteDown.height / 2f) / Screen.height), false);
            else
                m_BtTirette.m_Position = GUIUtility.AdaptToScreen(new Vector2(EquationTile.m_HistDecalage.x / Screen.width, (EquationTile.m_HistDecalage.y + 50 + m_TxtTiretteDown.height / 2f) / Screen.height), false);
            m_BtValidation.m_Position.x = 0.85f;
            m_BtValidation.m_Position.y = 0.17f;
            m_BtFinish.m_Position.x = 0.85f;
            m_BtFinish.m_Position.y = 0.8f;
            // Pushes the finish button down by how far the offset goes past 150.
            if (EquationTile.m_HistDecalage.y > 150)
            {
                m_BtFinish.m_BtPixelInset.y = EquationTile.m_HistDecalage.y - 150;
            }
            else
            {
                m_BtFinish.m_BtPixelInset.y = 0;
            }
        }

        /// <summary>
        /// Runs the encircle animation, then the end-of-level check; a false result drops the
        /// encircle so the player can try again, a true result ends the level.
        /// </summary>
        void ActionUpdate()
        {
            if (m_ActEncircle != null)
            {
                m_ActEncircle.DoAction();


                if (m_ActEncircle.m_DoAction == false && m_ActEndNoHelp == null && m_LevelEnded == false)
                {
                    m_ActEndNoHelp = new ActionEndLvlNoHelp();
                }
            }
            if (m_ActEndNoHelp != null)
            {
                m_ActEndNoHelp.DoAction();
                if (m_ActEndNoHelp.m_Ended == true)
                {
                    if (m_ActEndNoHelp.m_EqtFinalResult == false)
                    {
                        m_ActEncircle = null;
                    }
                    else
                    {
                        m_LevelEnded = true;
                    }

                    m_ActEndNoHelp = null;
                }
            }
        }

        /// <summary>
        /// Viewport for the scroll view: the newest tile's rect stretched upward by the current
        /// offset and wider than the screen.
        /// </summary>
        public static Rect GetVisibleRect()
        {
            Rect lDim = m_LEqtTile[m_LEqtTile.Count - 1].GetVisibleRect();
            lDim.height += EquationTile.m_HistDecalage.y;
            lDim.width = Screen.width + 200;
            lDim.y -= EquationTile.m_HistDecalage.y;
            lDim.x = 0;
            return lDim;
        }

        /// <summary>
        /// Content rect from the first tile to the newest: its height is the distance between their
        /// corners plus one tile height.
        /// </summary>
        public static Rect GetFullRect()
        {
            Rect FirstDim = m_LEqtTile[0].GetVisibleRect();
            Rect LastDim = m_LEqtTile[m_LEqtTile.Count - 1].GetVisibleRect();
            Rect FullDim = new Rect(0, 0, 0, 0);
            FullDim.x = 0;
            FullDim.y = FirstDim.y;
            FullDim.width = Screen.width + 150;
            FullDim.height = Vector2.Distance(new Vector2(LastDim.x, LastDim.y), new Vector2(FirstDim.x, FirstDim.y)) + FirstDim.height;
            return FullDim;
        }


        public void OnGUI()
        {
            if (m_HistState == State.CLOSE)
            {
                // Tiles are drawn inside a scroll view only when docked; in the other states they
                // are drawn at their raw positions as the history is dragged.
                m_ScrollMax = GUI.BeginScrollView(GUIUtility.AdaptToScreenRect(GetVisibleRect(), false), m_ScrollHist, GUIUtility.AdaptToScreenRect(GetFullRect(), false), false, true);
            }
            foreach (EquationTile eqttile in m_LEqtTile)
            {
                eqttile.Draw();
            }
            if (m_HistState == State.CLOSE)
            {
                GUI.EndScrollView();
            }
            // Removal happens after drawing, so tiles queued by a redo press during Draw are not
            // removed while the list is being enumerated.
            foreach (EquationTile eqttile in m_LTileToRemove)
            {
                eqttile.Kill();
                m_LEqtTile.Remove(eqttile);
            }
            m_LTileToRemove.Clear();
            if (m_ActEncircle != null)
            {
                m_ActEncircle.OnGUI();
            }
        }

        /// <summary>
        /// Queues every tile whose index is at or above the counter that a redo just set, that is
        /// every tile newer than the chosen one.
        /// </summary>
        public static void ApplyUndo()
        {
            for (int i = 0; i < m_LEqtTile.Count; i++)
            {
                if (m_LEqtTile[i].m_MyIndex > EquationTile.m_EqtIndex - 1)
                {
                    m_LTileToRemove.Add(m_LEqtTile[i]);
                }
            }
        }
        /// <summary>
        /// Restores the statics and removes the buttons so a new history starts clean, and stops
        /// any running actions.
        /// </summary>
        public void Kill()
        {
            EquationTile.m_HistDecalage = new Vector2(550, 50);
            m_HistState = State.CLOSE;
            m_TxtEncircleEqt = null;
            m_UserControl = true;
            m_IndexToCheck = 11;
            ButtonManager.Instance.RemoveButton(m_BtFinish);
            ButtonManager.Instance.RemoveButton(m_BtTirette);
            ButtonManager.Instance.RemoveButton(m_BtValidation);

            if (m_ActEndNoHelp != null)
                m_ActEndNoHelp.m_DoAction = false;

            if (m_ActEncircle != null)
                m_ActEncircle.m_DoAction = false;

            m_ActEndNoHelp = null;
            m_ActEncircle = null;
        }
    }
}
