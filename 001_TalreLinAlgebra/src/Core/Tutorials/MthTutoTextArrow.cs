/*
 * Base for tutorials that overlay texts, arrows, textures and a sound on the game. Subclasses
 * queue descriptions with AddText, AddArrow, AddTexture and AddGauffre before StartAction.
 * PrepareAction then turns each description into an ActionSerie (an optional wait followed by a
 * display action) inside one ActionParallel. StartAction starts that ActionParallel and OnGUI
 * forwards drawing to it. Clear empties the descriptions and swaps in an empty ActionParallel,
 * which is how subclasses hide everything once the player has done the expected step. EndAction
 * clears too, so only items added again before the next StartAction reappear.
 */
using System.Collections.Generic;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;
using TalreLin.Algebra.App;

namespace TalreLin.Algebra.Core.Tutorials
{
  public class MthTutoTextArrow : MthTutoBase
  {

    internal class Text
    {
      public string m_Texte;
      public Vector2 m_TextePos = new Vector2(600, 200);
      public float m_TexteAlpha = -3;						// Gris

      public FontManager.Type m_SkinType = FontManager.Type.Tuto;
      public int m_SkinSize = 3;

      public Color m_TextColor;
      public float m_Delay;

      /// <summary>
      /// Defaults to true here, but both AddText overloads pass false unless told otherwise.
      /// </summary>
      public bool m_LetterByLetter = true;
    }
    internal List<Text> m_LText = new List<Text>(); //Tableau des textes

    internal class Arrow
    {
      public Texture2D m_ArrowTex; // Texture de la fleche lorsqu'elle est affich√©e =>  tuto	
      public Vector2 m_ArrowPos = new Vector2(600, 200);
      /// <summary>
      /// Resources path loaded into m_ArrowTex on the first PrepareActionArrow; a path that fails
      /// to load leaves the arrow out without any message.
      /// </summary>
      public string m_ArrowName = "";
      public Color m_TextColor;
      public float m_Delay;
    }

    internal List<Arrow> m_LArrow = new List<Arrow>(); //Tableau des fleches

    /// <summary>
    /// Describes one image; PrepareActionTexture picks static, moving or fading display by
    /// comparing start and end positions and alphas.
    /// </summary>
    internal class ShowTexture
    {
      internal readonly Rect m_Where;
      internal Texture2D m_Tex;
      internal float m_DelayBeforeAction;
      internal readonly float m_Phase1IdleDuration;
      internal readonly float m_Phase3IdleDuration;
      internal readonly bool m_IsPingPong;
      internal Vector2 m_Zoom = Vector2.one;


      // Pour Mvt
      internal Vector2 m_StartPos = Vector2.zero;
      internal Vector2 m_EndPos = Vector2.zero;

      // Pour Ghost
      internal float m_StartAlpha = 1f;
      internal float m_EndAlpha = 1f;

      /// <summary>
      /// Static images keep this FOREVER default as their display duration.
      /// </summary>
      internal float m_Phase2MvtDuration = FOREVER;

      /// <summary>
      /// Static image: positions and alphas stay equal, so it is shown at _Where without animation.
      /// </summary>
      internal ShowTexture(Rect _Where, Texture2D _Tex, float _Delay)
      {
        m_Where = _Where;
        m_Tex = _Tex;
        m_DelayBeforeAction = _Delay;
      }

      internal ShowTexture(Vector2 _StartPos, Vector2 _EndPos, float _Phase2MvtDuration, Texture2D _Tex, float _DelayBeforeAction, float _Phase1IdleDuration = 0f, float _Phase3IdleDuration = 0f, bool _IsPingPong = false)
      {
        // The rect starts at _StartPos with the texture's own size.
        m_Where = new Rect(_StartPos.x, _StartPos.y, _Tex.width, _Tex.height);
        m_Tex = _Tex;
        m_DelayBeforeAction = _DelayBeforeAction;
        m_StartPos = _StartPos;
        m_EndPos = _EndPos;
        m_Phase1IdleDuration = _Phase1IdleDuration;
        m_Phase2MvtDuration = _Phase2MvtDuration;
        m_Phase3IdleDuration = _Phase3IdleDuration;
        m_IsPingPong = _IsPingPong;
      }

      internal ShowTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _Phase2MvtDuration, Texture2D _Tex, float _DelayBeforeAction, float _Phase1IdleDuration = 0f, float _Phase3IdleDuration = 0f, bool _IsPingPong = false)
      {
        m_Where = _Where;
        m_Tex = _Tex;
        m_DelayBeforeAction = _DelayBeforeAction;
        m_StartAlpha = _StartAlpha;
        m_EndAlpha = _EndAlpha;
        m_Phase2MvtDuration = _Phase2MvtDuration;
        // Start and end positions are both the rect's corner, so only the alpha changes during the
        // fade.
        m_StartPos = new Vector2(_Where.x, _Where.y);
        m_EndPos = new Vector2(_Where.x, _Where.y);
        m_Phase1IdleDuration = _Phase1IdleDuration;
        m_Phase3IdleDuration = _Phase3IdleDuration;
        m_IsPingPong = _IsPingPong;
      }

      internal Vector2 GetPosition()
      {
        // Shifts the corner so the texture is centered on m_Where: a rect 100 wide at x 50 with a
        // 140-wide texture gives x 30.
        return new Vector2(m_Where.x - (m_Tex.width - m_Where.width) / 2.0f, m_Where.y - (m_Tex.height - m_Where.height) / 2.0f);
      }
    }

    internal List<ShowTexture> m_LTexture = new List<ShowTexture>(); //Tableau des images

    internal string m_SoundName = "";

    protected Vector2 m_TutoHandOffset = new Vector2(10, 30);

    /// <summary>
    /// Extra wait added to every positive delay: a delay of 1.5 becomes a 2.2 wait, while a delay
    /// of 0 adds no wait at all.
    /// </summary>
    internal float m_WaitBeforeText = 0.7f;

    /// <summary>
    /// Display duration for texts and arrows, and the default phase-2 duration of images.
    /// </summary>
    protected static readonly float FOREVER = 3000.0f;

    /// <summary>
    /// Loaded once by the first AddGauffre and shared by all later ones.
    /// </summary>
    Texture2D m_GauffreTex;
    /// <summary>
    /// Ends up holding the action built for the last image in m_LTexture; with no images it keeps
    /// its previous value.
    /// </summary>
    public ActionShowTexture m_CurrentActionShowTexture;

    public MthTutoTextArrow()
    {
      m_Type = Type.InGameInfo;
    }

    public override void StartAction()
    {
      // The base class runs first, then the actions are rebuilt from the current lists, so items
      // must be added before this call.
      base.StartAction();

      PrepareAction();
      m_ActionParallel.StartAction();



    }

    public void StartAction(ActionBase _Action)
    {
      // Runs the action on the level's shared action manager instead of this tutorial's
      // ActionParallel, so Clear does not remove it.
      LevelController.instance.root.actionManager.Add(_Action);
    }


    internal void AddText(string _Texte, Vector2 _TextePos, float _TexteAlpha, FontManager.Type _SkinType, int _SkinSize = 3, float _Delay = 0f, bool _LetterByLetter = false)
    {
      // Color.clear is passed as the color for callers that give none.
      AddText(_Texte, _TextePos, _TexteAlpha, _SkinType, _SkinSize, Color.clear, _Delay, _LetterByLetter);
    }

    internal void AddText(string _Texte, Vector2 _TextePos, float _TexteAlpha, FontManager.Type _SkinType, int _SkinSize, Color _TextColor, float _Delay = 0f, bool _LetterByLetter = false)
    {
      Text AText = new Text();
      AText.m_Texte = _Texte;
      AText.m_TextePos = _TextePos;
      AText.m_TexteAlpha = _TexteAlpha;
      AText.m_SkinType = _SkinType;
      AText.m_SkinSize = _SkinSize;
      AText.m_Delay = _Delay;
      AText.m_TextColor = _TextColor;
      AText.m_LetterByLetter = _LetterByLetter;
      m_LText.Add(AText);
    }

    internal void AddArrow(Vector2 _Where, string _TexName, float _Delay = 0f)
    {
      AddArrow(_Where, _TexName, Color.clear, _Delay);
    }

    internal void AddArrow(Vector2 _Where, string _TexName, Color _TextColor, float _Delay = 0f)
    {
      Arrow AArrow = new Arrow();
      AArrow.m_ArrowPos = _Where;
      AArrow.m_ArrowName = _TexName;
      AArrow.m_Delay = _Delay;
      AArrow.m_TextColor = _TextColor;
      m_LArrow.Add(AArrow);
    }

    internal void AddGauffre(Rect _Where)
    {
      if (m_GauffreTex == null)
      {
        m_GauffreTex = (Texture2D)Resources.Load("Images/Fx/gauffre");
      }

      ShowTexture AST = new ShowTexture(_Where, m_GauffreTex, 0.0f);
      m_LTexture.Add(AST);
    }

    internal void AddTexture(Rect _Where, Texture2D _Tex, float Delay)
    {
      ShowTexture AST = new ShowTexture(_Where, _Tex, Delay);
      m_LTexture.Add(AST);
    }

    internal void AddTexture(Vector2 _StartPos, Vector2 _EndPos, float _MvtDuration, Texture2D _Tex, float _Delay, bool _IsPingPong = false)
    {
      ShowTexture AST = new ShowTexture(_StartPos, _EndPos, _MvtDuration, _Tex, _Delay, 0, 0, _IsPingPong);
      m_LTexture.Add(AST);
    }

    internal void AddTexture(Vector2 _StartPos, Vector2 _EndPos, float _Phase2MvtDuration, Texture2D _Tex, float _Delay, float _Phase2IdleDuration, float _Phase3IdleDuration)
    {
      // The value named _Phase2IdleDuration is stored as the phase-1 idle time, before the
      // movement.
      ShowTexture AST = new ShowTexture(_StartPos, _EndPos, _Phase2MvtDuration, _Tex, _Delay, _Phase2IdleDuration, _Phase3IdleDuration);
      m_LTexture.Add(AST);
    }

    internal void AddTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _MvtDuration, Texture2D _Tex, float _Delay, bool _IsPingPong = false)
    {
      ShowTexture AST = new ShowTexture(_Where, _StartAlpha, _EndAlpha, _MvtDuration, _Tex, _Delay, 0, 0, _IsPingPong);
      m_LTexture.Add(AST);
    }

    internal void AddTexture(Rect _Where, float _StartAlpha, float _EndAlpha, float _Phase2MvtDuration, Texture2D _Tex, float _Delay, float _Phase1IdleDuration, float _Phase3IdleDuration)
    {
      ShowTexture AST = new ShowTexture(_Where, _StartAlpha, _EndAlpha, _Phase2MvtDuration, _Tex, _Delay, _Phase1IdleDuration, _Phase3IdleDuration);
      m_LTexture.Add(AST);
    }


    public void Clear()
    {
      m_LText.Clear();
      m_LArrow.Clear();
      foreach (var AST in m_LTexture)
      {
        AST.m_Tex = null;
      }
      m_LTexture.Clear();

      // An empty ActionParallel replaces the running one, so OnGUI draws nothing from here on
      // until PrepareAction runs again.
      m_ActionParallel = new ActionParallel();
    }

    /// <summary>
    /// Builds keyframes with cumulative times and skips phases of zero length: idle 1, movement 2
    /// and final idle 0.5 give targets at 0 and 1 on the start position, then 3 and 3.5 on the end
    /// position, with m_TotalDuration 3.5.
    /// </summary>
    void CreateMovementPosTargets(ref ActionShowTexture _AShowTexture, ShowTexture _ST)
    {
      _AShowTexture.m_LPosTarget = new List<PosTarget>();
      _AShowTexture.m_TotalDuration = 0;

      PosTarget PTStart = new PosTarget(_ST.m_StartPos, _AShowTexture.m_Zoom, 0f, 1f);
      _AShowTexture.m_LPosTarget.Add(PTStart);

      if (_ST.m_Phase1IdleDuration > 0)
      {
        _AShowTexture.m_TotalDuration += _ST.m_Phase1IdleDuration;
        PosTarget PTphase1 = new PosTarget(_ST.m_StartPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f);
        _AShowTexture.m_LPosTarget.Add(PTphase1);
      }

      if (_ST.m_Phase2MvtDuration > 0)
      {
        _AShowTexture.m_TotalDuration += _ST.m_Phase2MvtDuration;
        PosTarget PTphase2 = new PosTarget(_ST.m_EndPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f);
        _AShowTexture.m_LPosTarget.Add(PTphase2);
      }

      if (_ST.m_Phase3IdleDuration > 0)
      {
        _AShowTexture.m_TotalDuration += _ST.m_Phase3IdleDuration;
        PosTarget PTphase3 = new PosTarget(_ST.m_EndPos, _AShowTexture.m_Zoom, _AShowTexture.m_TotalDuration, 1f);
        _AShowTexture.m_LPosTarget.Add(PTphase3);
      }
    }

    public void PrepareActionTexture()
    {
      foreach (var Ast in m_LTexture)
      {

        // Each image gets its own series so its wait delays only itself, while the parallel runs
        // all series together.
        ActionSerie AST = new ActionSerie();
        if (Ast.m_DelayBeforeAction > 0)
        {
          AST.AddAction(new ActionWait(m_WaitBeforeText + Ast.m_DelayBeforeAction));
        }


        ActionShowTexture AAST = null;
        // A position change takes precedence over an alpha change; the fade constructor sets equal
        // positions, so fades fall to the next branch.
        if (Ast.m_StartPos != Ast.m_EndPos)
        {
          AAST = new ActionShowTexture(Ast.m_StartPos, Ast.m_EndPos, Vector2.one, Ast.m_Tex, Ast.m_Phase2MvtDuration, Ast.m_IsPingPong);
          CreateMovementPosTargets(ref AAST, Ast);
          AAST.SetAlphaValues(Ast.m_StartAlpha, Ast.m_EndAlpha);
        }
        else if (Ast.m_StartAlpha != Ast.m_EndAlpha)
        {
          AAST = new ActionShowTexture(Ast.m_StartPos, Vector2.one, Ast.m_StartAlpha, Ast.m_EndAlpha, Ast.m_Tex, Ast.m_Phase2MvtDuration, Ast.m_IsPingPong);
          CreateMovementPosTargets(ref AAST, Ast);
          AAST.SetAlphaValues(Ast.m_StartAlpha, Ast.m_EndAlpha);
        }
        else
        {
          // Neither moves nor fades: shown at m_Where for m_Phase2MvtDuration, which is FOREVER
          // unless a constructor set it.
          AAST = new ActionShowTexture(Ast.m_Where, Ast.m_Tex, Ast.m_Phase2MvtDuration, Color.white);
        }

        AST.AddAction(AAST);
        m_ActionParallel.AddAction(AST);
        m_CurrentActionShowTexture = AAST;


      }
    }

    public void PrepareActionText()
    {
      foreach (var Ast in m_LText)
      {
        ActionSerie AST = new ActionSerie();
        if (Ast.m_Delay > 0)
        {
          AST.AddAction(new ActionWait(m_WaitBeforeText + Ast.m_Delay));
        }
        // Every text lasts FOREVER; its alpha is set on the action after construction.
        ActionShowText AAST = new ActionShowText(Ast.m_TextePos, Ast.m_SkinType, Ast.m_SkinSize, Ast.m_Texte, FOREVER, Ast.m_TextColor, Ast.m_LetterByLetter);
        AAST.m_TexteAlpha = Ast.m_TexteAlpha;
        AST.AddAction(AAST);
        m_ActionParallel.AddAction(AST);
      }
    }

    public void PrepareActionArrow()
    {
      foreach (var Aa in m_LArrow)
      {
        if (Aa.m_ArrowTex == null)
        {
          Aa.m_ArrowTex = (Texture2D)Resources.Load(Aa.m_ArrowName);
        }

        if (Aa.m_ArrowTex != null)
        {
          ActionSerie AST = new ActionSerie();
          if (Aa.m_Delay > 0)
          {
            AST.AddAction(new ActionWait(m_WaitBeforeText + Aa.m_Delay));
          }
          ActionShowTexture AAST = new ActionShowTexture(Aa.m_ArrowPos, Vector2.one, Aa.m_ArrowTex, FOREVER, Aa.m_TextColor);
          AST.AddAction(AAST);
          m_ActionParallel.AddAction(AST);
        }
      }
    }

    public void PrepareActionSound()
    {
      // The sound is added without a wait, so it starts together with the ActionParallel.
      if (m_SoundName != "")
      {
        ActionPlaySound APS = ActionPlaySound.CreatePlaySoundDefault(m_SoundName);
        m_ActionParallel.AddAction(APS);
      }
    }


    public virtual void PrepareAction()
    {
      // A fresh ActionParallel on every call, so a restart does not keep actions from the previous
      // run.
      m_ActionParallel = new ActionParallel();

      PrepareActionTexture();
      PrepareActionText();
      PrepareActionArrow();
      PrepareActionSound();
    }

    public override bool OnGUI()
    {

      // Nothing to draw until PrepareAction or Clear has created the ActionParallel.
      if (m_ActionParallel == null)
      {
        return false;
      }

      return m_ActionParallel.OnGUI();
    }

    public override void EndAction()
    {
      base.EndAction();
      Clear();
    }
  }
}
