/*
 * Shows a settings button that opens a panel of per-level options in the editor, each option a
 * child button laid out in a single column. The constructor loads textures, registers this button
 * with ButtonManager and sizes the panel from ScPlayEditor2.m_AdaptToScreen. It then calls
 * InitParam, which needs that panel position to place the children. Most toggles invert a flag on
 * LevelController.instance.levelPrototype and copy the result into ScPlayEditor2.m_LvlPtoEdition
 * so both copies agree. While open, UpdateBtParams blocks other input on every update, updates the
 * children and closes the panel on a press outside it; closing unblocks input.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;

public class BtParams : DBButton
{
    /// <summary>
    /// True while the panel is shown; Clicked is the only method that flips it, and Draw and
    /// UpdateBtParams skip the panel and its children while it is false.
    /// </summary>
    public bool m_Open;
    public Texture2D m_PanneauTxt;
    public Vector2 m_PanneauPos;
    public Rect m_PanneauRect;
    Texture2D m_CloseTxt;
    Texture2D m_OpenTxt;
    /// <summary>
    /// Insertion order in InitParam sets each child's row index i, so the first button added gets
    /// the smallest vertical inset.
    /// </summary>
    public List<DBButton> m_LBtParam;
    public BtToggle m_BtShowEqual;
    public BtToggle m_BtGuidance;
    public BtToggle m_BtInline;
    public BtToggle m_BtFxShowChains;
    public BtToggle m_BtFxDrawBox;
    public BtToggle m_BtFxDrawXParticles;
    public BtToggle m_BtFxRadar;
    public BtToggle m_BtCarHole;
    public BtToggle m_BtOneCardInDeck;
    public BtToggle m_BtLeftSideOnly;
    public BtToggle m_BtFxCrack;
    public BtToggle m_BtSoundCrack;
    public BtToggle m_BtDisplayHorizontaly;
    public BtToggle m_BtShowStarYum;
    public BtToggle m_BtShowStarNbCoup;
    BtPresetValue m_BtHistoryMode;
    BtPresetValue m_BtPreferedCardType;

    public BtParams()
    {
        m_BtName = "BtParams";
        // Clicked toggles the panel on a press, and UpdateBtParams runs on each update of this
        // button.
        InputDown += new BtEvent(Clicked);
        BTUpdate += new BtEvent(UpdateBtParams);

        m_CloseTxt = Resources.Load("Images/Editor/btnParametres") as Texture2D;
        m_OpenTxt = Resources.Load("Images/Editor/btnParametresHOVER") as Texture2D;
        // The button starts closed, and m_Size is read from this texture, so it must load before
        // its width and height are used.
        m_Texture = m_CloseTxt;

        m_GreyedTexture = Resources.Load("Images/Editor/btnParametresHOVER") as Texture2D;
        m_Greyed = false;
        m_Size.x = m_Texture.width;
        m_Size.y = m_Texture.height;

        // Example: with a 64x64 texture the inset ends at (128, -64), two widths across and one
        // height down from the 5% anchor.
        m_Position= new Vector2(0.05f, 1f); // NE positif x=>gauche
        m_BtPixelInset= Vector2.zero;// NE positif x=>droite
        m_BtPixelInset.x += m_Texture.width*2;
        m_BtPixelInset.y -= m_Texture.height ;

        ButtonManager.Instance.AddButton(this);

        // Panel height in unscaled pixels, used both for the rect height and to place the panel
        // clear of this button's own height.
        float fOffSetY = 680;
        m_PanneauTxt = Resources.Load("Images/Editor/fondParametres") as Texture2D;
        // Example with a 1920x1080 screen, texture height 64 and scale 1: x = 0.05*1920 + 20 =
        // 116, y = 1080 - (680 + 64) - 10 = 326, and the rect is 243 by 680.
        m_PanneauPos = new Vector2(m_Position.x * Screen.width, m_Position.y * Screen.height - (fOffSetY + m_Texture.height) * ScPlayEditor2.m_AdaptToScreen);
        m_PanneauPos.y -= 10 * ScPlayEditor2.m_AdaptToScreen;
        m_PanneauPos.x += 20 * ScPlayEditor2.m_AdaptToScreen;
        m_PanneauRect = new Rect(m_PanneauPos.x, m_PanneauPos.y, 243 * ScPlayEditor2.m_AdaptToScreen, fOffSetY * ScPlayEditor2.m_AdaptToScreen);

        // Must run after m_PanneauPos is set, because the child layout is derived from it.
        InitParam();
    }
    public void InitParam()
    {
        // A fresh list is made on every call, so calling InitParam again replaces the child
        // buttons rather than adding to them.
        m_LBtParam = new List<DBButton>();


        // Unlike the other toggles, this one reads and flips the static CardLineList.m_ShowEqual
        // and touches neither level copy.
        m_BtShowEqual = new BtToggle("Show =", CardLineList.m_ShowEqual);
        m_BtShowEqual.InputDown += new DBButton.BtEvent(delegate ()
        {
            CardLineList.m_ShowEqual = !CardLineList.m_ShowEqual;
        });
        m_BtShowEqual.setFontSize(2);
        m_LBtParam.Add(m_BtShowEqual);


        // The initial state comes from the editor copy, while the press inverts the prototype's
        // flag and copies it over, so after any press both hold the same value.
        m_BtGuidance = new BtToggle("Guidance", ScPlayEditor2.m_LvlPtoEdition.m_Guidance);
        m_BtGuidance.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_Guidance= !LevelController.instance.levelPrototype.m_Guidance;
            ScPlayEditor2.m_LvlPtoEdition.m_Guidance = LevelController.instance.levelPrototype.m_Guidance;
        });
        m_BtGuidance.setFontSize(2);
        m_LBtParam.Add(m_BtGuidance);

        // Besides the two level copies, the board's m_IsInLine is set from the new prototype value
        // before SetBoardSize rebuilds the board with it, so the prototype must be flipped first.
        m_BtInline = new BtToggle("Inline", ScPlayEditor2.m_LvlPtoEdition.m_FormatInLine);
        m_BtInline.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FormatInLine = !LevelController.instance.levelPrototype.m_FormatInLine;
            LevelController.instance.board.m_IsInLine= LevelController.instance.levelPrototype.m_FormatInLine;
            LevelController.instance.board.SetBoardSize(LevelController.instance.board.m_IsInLine,20);
            ScPlayEditor2.m_LvlPtoEdition.m_FormatInLine = LevelController.instance.levelPrototype.m_FormatInLine;
        });
        m_BtInline.setFontSize(2);
        m_LBtParam.Add(m_BtInline);

        // Same pattern as the other Fx, Sound, CardHole, OneCardInDeck and Star toggles: invert
        // the prototype flag, then mirror it into the editor copy.
        m_BtFxDrawBox = new BtToggle("FxDrawBox", LevelController.instance.levelPrototype.m_FxDrawBox);
        m_BtFxDrawBox.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FxDrawBox = !LevelController.instance.levelPrototype.m_FxDrawBox;
            ScPlayEditor2.m_LvlPtoEdition.m_FxDrawBox = LevelController.instance.levelPrototype.m_FxDrawBox;
        });
        m_BtFxDrawBox.setFontSize(2);
        m_LBtParam.Add(m_BtFxDrawBox);

        m_BtFxDrawXParticles = new BtToggle("FxDrawXParticles", LevelController.instance.levelPrototype.m_FxDrawXParticles);
        m_BtFxDrawXParticles.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FxDrawXParticles = !LevelController.instance.levelPrototype.m_FxDrawXParticles;
            ScPlayEditor2.m_LvlPtoEdition.m_FxDrawXParticles = LevelController.instance.levelPrototype.m_FxDrawXParticles;
        });
        m_BtFxDrawXParticles.setFontSize(2);
        m_LBtParam.Add(m_BtFxDrawXParticles);
        m_BtFxRadar = new BtToggle("FxRadar", LevelController.instance.levelPrototype.m_FxRadar);
        m_BtFxRadar.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FxRadar = !LevelController.instance.levelPrototype.m_FxRadar;
            ScPlayEditor2.m_LvlPtoEdition.m_FxRadar = LevelController.instance.levelPrototype.m_FxRadar;
        });
        m_BtFxRadar.setFontSize(2);
        m_LBtParam.Add(m_BtFxRadar);
        m_BtFxShowChains = new BtToggle("FxShowChains", LevelController.instance.levelPrototype.m_FxShowChains);
        m_BtFxShowChains.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FxShowChains = !LevelController.instance.levelPrototype.m_FxShowChains;
            ScPlayEditor2.m_LvlPtoEdition.m_FxShowChains = LevelController.instance.levelPrototype.m_FxShowChains;
        });
        m_BtFxShowChains.setFontSize(2);
        m_LBtParam.Add(m_BtFxShowChains);
        m_BtFxCrack = new BtToggle("FxCrack", LevelController.instance.levelPrototype.m_FxCrack);
        m_BtFxCrack.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_FxCrack = !LevelController.instance.levelPrototype.m_FxCrack;
            ScPlayEditor2.m_LvlPtoEdition.m_FxCrack = LevelController.instance.levelPrototype.m_FxCrack;
        });
        m_BtFxCrack.setFontSize(2);
        m_LBtParam.Add(m_BtFxCrack);
        m_BtSoundCrack = new BtToggle("SoundCrack", LevelController.instance.levelPrototype.m_SoundCrack);
        m_BtSoundCrack.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_SoundCrack = !LevelController.instance.levelPrototype.m_SoundCrack;
            ScPlayEditor2.m_LvlPtoEdition.m_SoundCrack = LevelController.instance.levelPrototype.m_SoundCrack;
        });
        m_BtSoundCrack.setFontSize(2);
        m_LBtParam.Add(m_BtSoundCrack);


        m_BtCarHole = new BtToggle("CardHole", LevelController.instance.levelPrototype.m_CardHoleMode);
        m_BtCarHole.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_CardHoleMode = !LevelController.instance.levelPrototype.m_CardHoleMode;
            ScPlayEditor2.m_LvlPtoEdition.m_CardHoleMode = LevelController.instance.levelPrototype.m_CardHoleMode;
        });
        m_BtCarHole.setFontSize(2);
        m_LBtParam.Add(m_BtCarHole);
        m_BtOneCardInDeck = new BtToggle("OneCardInDeck", LevelController.instance.levelPrototype.m_OneCardInDeck);
        m_BtOneCardInDeck.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_OneCardInDeck = !LevelController.instance.levelPrototype.m_OneCardInDeck;
            ScPlayEditor2.m_LvlPtoEdition.m_OneCardInDeck = LevelController.instance.levelPrototype.m_OneCardInDeck;
        });
        m_BtOneCardInDeck.setFontSize(2);
        m_LBtParam.Add(m_BtOneCardInDeck);


        // The board's own flag is inverted rather than copied, so it matches the prototype only if
        // the two agreed before the press; Board.Start then rebuilds with the current inline
        // format.
        m_BtLeftSideOnly = new BtToggle("LeftSideOnly", LevelController.instance.levelPrototype.m_DisplayLeftSideOnly);
        m_BtLeftSideOnly.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_DisplayLeftSideOnly = !LevelController.instance.levelPrototype.m_DisplayLeftSideOnly;
            ScPlayEditor2.m_LvlPtoEdition.m_DisplayLeftSideOnly = LevelController.instance.levelPrototype.m_DisplayLeftSideOnly;
            Board.m_Instance.m_DisplayLeftSideOnly = !Board.m_Instance.m_DisplayLeftSideOnly;
            Board.m_Instance.Start(LevelController.instance.levelPrototype.m_FormatInLine);
        });
        m_BtLeftSideOnly.setFontSize(2);
        m_LBtParam.Add(m_BtLeftSideOnly);

        // Same handling as LeftSideOnly, including the separate inversion of the board flag and
        // the board restart.
        m_BtDisplayHorizontaly = new BtToggle("DisplayHorizontaly", LevelController.instance.levelPrototype.m_DisplayHorizontaly);
        m_BtDisplayHorizontaly.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_DisplayHorizontaly = !LevelController.instance.levelPrototype.m_DisplayHorizontaly;
            ScPlayEditor2.m_LvlPtoEdition.m_DisplayHorizontaly = LevelController.instance.levelPrototype.m_DisplayHorizontaly;
            Board.m_Instance.m_DisplayHorizontaly= !Board.m_Instance.m_DisplayHorizontaly;
            Board.m_Instance.Start(LevelController.instance.levelPrototype.m_FormatInLine);
        });
        m_BtDisplayHorizontaly.setFontSize(2);
        m_LBtParam.Add(m_BtDisplayHorizontaly);

        m_BtShowStarYum = new BtToggle("ShowStarYum", LevelController.instance.levelPrototype.m_ShowStarYum);
        m_BtShowStarYum.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_ShowStarYum = !LevelController.instance.levelPrototype.m_ShowStarYum;
            ScPlayEditor2.m_LvlPtoEdition.m_ShowStarYum = LevelController.instance.levelPrototype.m_ShowStarYum;
        });
        m_BtShowStarYum.setFontSize(2);
        m_LBtParam.Add(m_BtShowStarYum);
        m_BtShowStarNbCoup = new BtToggle("ShowStarNbCoup", LevelController.instance.levelPrototype.m_ShowStarNbCoup);
        m_BtShowStarNbCoup.InputDown += new DBButton.BtEvent(delegate ()
        {
            LevelController.instance.levelPrototype.m_ShowStarNbCoup = !LevelController.instance.levelPrototype.m_ShowStarNbCoup;
            ScPlayEditor2.m_LvlPtoEdition.m_ShowStarNbCoup = LevelController.instance.levelPrototype.m_ShowStarNbCoup;
        });
        m_BtShowStarNbCoup.setFontSize(2);
        m_LBtParam.Add(m_BtShowStarNbCoup);

        // One entry per HistoryMode value, in enum order; if the current mode's name is not found,
        // setToValue returns false and the first entry stays selected.
        m_BtHistoryMode = new BtPresetValue("HistoryM");
        // BtPresetValue attached its own Clicked in its constructor, so it runs before this
        // handler and getActualValue already returns the newly selected entry.
        m_BtHistoryMode.InputDown += new DBButton.BtEvent(HistoryModebtClicked);
        foreach (LevelPrototype.HistoryMode h in Enum.GetValues(typeof(LevelPrototype.HistoryMode)) )
        {
            m_BtHistoryMode.AddStrValue(h.ToString());
        }
        m_BtHistoryMode.setToValue(LevelController.instance.levelPrototype.m_HistoryMode.ToString());
        m_BtHistoryMode.setFontSize(1);
        m_LBtParam.Add(m_BtHistoryMode);

        m_BtPreferedCardType = new BtPresetValue("PreferedCardType");
        // Finds the card type whose name equals the selected string and applies it to both level
        // copies through SetPreferedCardType; the selection has already advanced, as with
        // HistoryM.
        m_BtPreferedCardType.InputDown += new DBButton.BtEvent(delegate ()
        {
            foreach (CardPrototype.CardType e_type in Enum.GetValues(typeof(CardPrototype.CardType)))
            {
                if (e_type.ToString() == m_BtPreferedCardType.getActualValue())
                {
                    LevelController.instance.levelPrototype.SetPreferedCardType(e_type);
                    ScPlayEditor2.m_LvlPtoEdition.SetPreferedCardType(e_type);
                }
            }
        });
        // Entries are filled in enum order after the handler is attached; the handler only reads
        // them when pressed.
        foreach (CardPrototype.CardType e_type in Enum.GetValues(typeof(CardPrototype.CardType)))
        {
            m_BtPreferedCardType.AddStrValue(e_type.ToString());
        }
        m_BtPreferedCardType.setToValue(LevelController.instance.levelPrototype.GetPreferedCardType().ToString());
        m_BtPreferedCardType.setFontSize(1);
        m_LBtParam.Add(m_BtPreferedCardType);


        // Each child is anchored at the panel's corner and pushed 30 px in x and 30 + 35*i px in
        // y, unscaled; for the third button (i = 2) the inset is (30, 100).
        int i = 0;
        float offsety = 30;
        float offsetx = 30;
        float SpaceVerti = 35;
        foreach (DBButton bt in m_LBtParam)
        {
            bt.m_Position = Vector2.zero;// NE positif x=>gauche
            // Dividing by the screen size turns the panel's pixel position back into the screen
            // fraction that m_Position holds.
            bt.m_Position.x = m_PanneauPos.x / Screen.width;
            bt.m_Position.y = m_PanneauPos.y / Screen.height;
            bt.m_BtPixelInset = Vector2.zero;// NE positif x=>droite
            bt.m_BtPixelInset.x += offsetx;
            bt.m_BtPixelInset.y += offsety;
            bt.m_BtPixelInset.y += i * SpaceVerti;
            i++;
        }
        // Children start inactive and hidden to match m_Open being false.
        ShowHideParams(false);
    }
   

    /// <summary>
    /// Activation and visibility of every child are always set to the same value.
    /// </summary>
    void ShowHideParams(bool _value)
    {
        for (int i = 0; i < m_LBtParam.Count; i++)
        {
            m_LBtParam[i].m_Activated = _value;
            m_LBtParam[i].m_Visible = _value;
        }
    }
    void Clicked()
    {
        // Closing must release the input block, because UpdateBtParams reapplies ForceBlockInput
        // on every update while open.
        m_Open = !m_Open;
        if (m_Open)
        {
            m_Texture = m_OpenTxt;
        }
        else
        {
            m_Texture = m_CloseTxt;
            TalreLin.Algebra.Core.Actions.ActionMisc.ActionBlockInput.ForceUnblockInput();
        }
        ShowHideParams(m_Open);
    }
    public void UpdateBtParams()
    {
        if (m_Open)
        {
            // The block is reapplied on each update while the panel is open; Clicked releases it
            // on close.
            TalreLin.Algebra.Core.Actions.ActionMisc.ActionBlockInput.ForceBlockInput();
            // Closes only on a press outside both the panel rect and this button's rect; a press
            // on the button is left to InputDown, since handling it here as well would toggle
            // twice and leave the panel open.
            if ( MouseFingerAdv.InputButtonDown() && !MouseFingerAdv.InputButtonDown(m_PanneauRect) && !MouseFingerAdv.InputButtonDown(GetTrueRect()))
            {
                Clicked();
            }
            // Children are updated from here, and only while the panel is open.
            for (int i=0;i<m_LBtParam.Count;i++)
            {
                m_LBtParam[i].Update();
            }
        }
    }
    public override void Draw()
    {
        base.Draw();
        // The panel texture is drawn before the children so they appear over it.
        if (m_Open)
        {
            GUI.DrawTexture(m_PanneauRect, m_PanneauTxt);
            for (int i = 0; i < m_LBtParam.Count; i++)
            {
                m_LBtParam[i].Draw();
            }
        }
    }

    #region delegate functions
    private void HistoryModebtClicked()
    {
        // Compares each enum name with the selected string; with no match, both level copies keep
        // their history mode.
        foreach (LevelPrototype.HistoryMode h in Enum.GetValues(typeof(LevelPrototype.HistoryMode)))
        {
            if (h.ToString()== m_BtHistoryMode.getActualValue())
            {
                LevelController.instance.levelPrototype.m_HistoryMode = h;
                ScPlayEditor2.m_LvlPtoEdition.m_HistoryMode = h;
            }
        }
    }
    #endregion
}
