/*
 * Runs one tutorial at a time inside a play scene. StartTuto looks the tutorial up by name in the
 * MthTutoBk, opens the display and starts the tutorial. FixedUpdate then calls the tutorial's
 * DoAction each step. OnGUI draws the optional full-screen background, the tutorial's own GUI and,
 * for movement tutorials, OK/Skip/Replay labels on the scene's button textures. The constructor
 * finds the ButOK and ButReplay objects, hides their GUITexture components and caches their screen
 * rects for immediate-mode drawing.
 */
using System;
using TalreLin.Algebra.Core.Equations;
using UnityEngine;
using TalreLin.Algebra.Utilities.Log;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Localization;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Core.Tutorials
{

  public class MthTutoMgr
  {
    protected Logger m_Logger = LogManager.getLogger(typeof(MthTutoMgr), Level.Error);

    public MthTutoBase m_CurrentTuto; // Current Played Tutorial

    private MthTutoBk m_TutoBk = new MthTutoBk();

    //GUI			

    GameObject m_ButtonOK;
    GameObject m_ButtonReplay;
    Texture2D m_TexButton;
    Rect m_RectButtonOK;
    Rect m_RectButtonReplay;

    /// <summary>
    /// Set by OpenTutoChoice and cleared only by CloseTutoChoice; OnGUI draws nothing while it is
    /// false, and IsRunning reports it.
    /// </summary>
    bool m_TutoIsOpened = false;

    Texture2D m_TexFond;
    Rect m_RFond;

    public ScPlayBase m_ScRoot;

    public MthTutoMgr(ScPlayBase _Root)
    {
      m_ScRoot = _Root;

      m_ButtonOK = GameObject.Find("ButOK");
      m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
      m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);
      m_RectButtonOK = m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().GetScreenRect();
      // GetScreenRect gives y from the bottom of the screen while GUI.DrawTexture measures from
      // the top, so the rect is flipped: with Screen.height 768, y 100 and height 50, the GUI y
      // becomes 618.
      m_RectButtonOK.y = Screen.height - m_RectButtonOK.y - m_RectButtonOK.height;

      m_ButtonReplay = GameObject.Find("ButReplay");
      m_ButtonReplay.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
      m_ButtonReplay.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(m_ButtonReplay.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().pixelInset, false);
      m_RectButtonReplay = m_ButtonReplay.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().GetScreenRect();
      m_RectButtonReplay.y = Screen.height - m_RectButtonReplay.y - m_RectButtonReplay.height;

      m_TexButton = (Texture2D)m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().texture;

    }

    public void OpenTutoChoice()
    {
      // The background loads only while m_TexFond is null, so it comes from the first opened
      // tutorial with a non-empty name and is kept until kill.
      if (m_TexFond == null)	// Une seule fois
      {
        // Requires m_CurrentTuto to be set, as StartTuto does before calling this.
        if (m_CurrentTuto.m_FondName != "")
        {
          m_TexFond = (Texture2D)Resources.Load(m_CurrentTuto.m_FondName);
          if (m_TexFond == null)
          {
            Debug.Log("TexFond inconnue (" + m_CurrentTuto.m_FondName + ") dans Tuto : " + m_CurrentTuto.GetType());
          }
          m_RFond = new Rect(0, 0, Screen.width, Screen.height);
        }

      }

      m_TutoIsOpened = true;

    }

    public void CloseTutoChoice()
    {
      m_TutoIsOpened = false;

      m_ButtonReplay.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;
      m_ButtonOK.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().enabled = false;


    }

    public void StartTuto(string _TutoName)
    {
      // on cherche le tutoriel brut
      m_CurrentTuto = m_TutoBk.GetTuto(_TutoName);

      // On an unknown name m_CurrentTuto is now null, so stepping and tutorial drawing stop.
      if (m_CurrentTuto == null)
      {
        m_Logger.Debug("Tuto inconnu {0}",_TutoName);
        return;
      }
      if (!m_TutoIsOpened)
      {
        OpenTutoChoice();
      }

      RestartTuto();
    }

    public void RestartTuto()
    {
      if (m_CurrentTuto != null)
      {
        m_CurrentTuto.StartAction();
      }
    }

    /// <summary>
    /// Ends the tutorial but leaves m_TutoIsOpened set, so OnGUI keeps running and finds no
    /// tutorial to draw.
    /// </summary>
    public void EndTuto()
    {
      if (m_CurrentTuto != null)
      {
        m_CurrentTuto.EndAction();
      }

      m_CurrentTuto = null;
    }

    public void DoUndoTuto()
    {
      if (m_CurrentTuto != null)
      {
        m_CurrentTuto.DoUndo();
      }
    }

    public bool HasHintTuto()
    {
      if (m_CurrentTuto != null)
      {
        return (m_CurrentTuto.HasHint());
      }

      return false;
    }

    public void DoHintTuto()
    {
      if (m_CurrentTuto != null)
      {
        m_CurrentTuto.DoHint();
      }
    }

    public void Update()
    {
    }

    public void FixedUpdate()
    {
      if (m_CurrentTuto != null)
      {
        m_CurrentTuto.DoAction();
      }
    }

    public bool IsRunning()
    {
      return m_TutoIsOpened;
    }

    public bool IsBlocking()
    {
      return false;
    }

    public void OnGUITutoMovement()
    {

      // Called only from GUICurrentTuto after its null check; a finished tutorial gets OK and
      // Replay, an unfinished one only Skip in the OK slot.
      GUISkin previousGUISkin = GUI.skin;
      GUI.skin.font = FontManager.GetFontTitle(3).font;

      // Bouton OK
      if (m_CurrentTuto.IsFinished())
      {
        GUI.DrawTexture(m_RectButtonOK, m_TexButton);
        DrawButtonText(m_ButtonOK, "OK");

        GUI.DrawTexture(m_RectButtonReplay, m_TexButton);
        DrawButtonText(m_ButtonReplay, "Replay");
      }
      else
      {
        GUI.DrawTexture(m_RectButtonOK, m_TexButton);
        DrawButtonText(m_ButtonOK, "Skip");
      }

      GUI.skin = previousGUISkin;
    }

    void OnGUICurrentTuto()
    {
      try
      {
        GUICurrentTuto();
      }
      catch (Exception e)
      {
                // Rethrows with the original exception text and the current tutorial appended, so
                // a GUI failure names the tutorial involved.
                throw new Exception("Error Can not execute GUICurrentTuto() : -> " + e + " m_CurrentTuto=" + m_CurrentTuto);
      }
    }

    void GUICurrentTuto()
    {
      MthTutoBase CurrentTuto = m_CurrentTuto;
      if (CurrentTuto == null)
      {
        return;
      }
      m_CurrentTuto.OnGUI();

      if (m_CurrentTuto.m_Type == MthTutoBase.Type.Movement)
      {
        OnGUITutoMovement();
      }
    }

    public void DrawButtonText(GameObject _Button, string _txt)
    {
      Rect RButt = _Button.GetComponent<TalreLin.LegacyGUIElements.GUITexture>().GetScreenRect();
      string str = TextManager.Instance.Get(_txt);
      Vector2 txtDim = GUI.skin.label.CalcSize(new GUIContent(str));

      // Centers the localized text in the button: with Screen.height 768, a button at y 100 with
      // height 60 and text 20 high, the label top is 768 - (100 + 30 + 10) = 628.
      GUI.Label(new Rect(RButt.x + RButt.width / 2 - txtDim.x / 2, Screen.height - (RButt.y + RButt.height * 1 / 2 + txtDim.y / 2), txtDim.x, txtDim.y), str);
    }

    public void OnGUIChoiceTuto()
    {
      MthTutoBase Tuto = m_CurrentTuto;
      if (Tuto != null)
      {
        if (Tuto.DrawBackground())
        {
          if (m_TexFond != null)
          {
            GUI.DrawTexture(m_RFond, m_TexFond);
          }
        }

      }
    }

    public void OnGUI()
    {
      if (!m_TutoIsOpened)
      {
        return;
      }
      // Background first, so the tutorial's own GUI drawn after it appears on top.
      OnGUIChoiceTuto();

      if (m_CurrentTuto != null)
      {
        OnGUICurrentTuto();
      }
    }

    /// <summary>
    /// Drops references only; the button objects stay, and a later OpenTutoChoice would reload the
    /// background because m_TexFond is null again.
    /// </summary>
    public  void kill()
    {
      this.m_CurrentTuto = null;
      this.m_ScRoot = null;
      this.m_TexButton = null;
      this.m_TexFond = null;
    }
  }
}
