/*
 * Shows one chapter's level map. The map's node graph is read from the current bundle's chapter
 * text, and each level gets an icon whose look follows its lock and won state in the progression
 * data. Trails are drawn along splines between levels, and an avatar pawn walks along those
 * splines to a tapped level before that level is loaded. Awake prepares the back button, the pawn
 * texture and the trail prototype; Start then fills m_DLevelDisplay first, because the point
 * chains, splines, per-edge segments and pawn placement all read it. Update handles taps,
 * FixedUpdate moves the pawn and scrolls the foreground, and OnGUI draws everything. The pawn's
 * level for each bundle is kept in a static dictionary, so it is still there when the scene is
 * loaded again.
 */
using TalreLin.Algebra.Core;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Player;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Fx;
using TalreLin.LegacyGUIElements;

using System.Collections.Generic;
using Zenject;
using UnityEngine;

using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace TalreLin.Algebra.Menus.DB2 
{
    /// <summary>
    /// One instance drives one map scene. m_NumChapter picks the chapter used for progression
    /// lookups, while the map layout is read for the island of the current level bundle.
    /// </summary>
    public class ScMenuLevel : Menu
    {
//*************************************************
//*** STATIC ***
//*************************************************

        private static int m_MaxNbLevels = 1;

        [Inject] private AppStatusManager appStatusManager = null;

        [Inject] private ILevelBundleManager levelBundleManager = null;



//*************************************************
//*** PUBLIC ***
//*************************************************
        public string m_BgStr = "";

        public string m_FgStr = "";

        /// <summary>
        /// Maps each level bundle key to the level id under the pawn. It is static, so it outlives
        /// this component, and a key that is missing reads as 0.
        /// </summary>
        private static readonly Dictionary<string, int> m_CurrentLevelPerLevelDesign = new Dictionary<string, int>();
        
        /// <summary>
        /// Zero-based chapter number, used as given for progression lookups.
        /// </summary>
        public int m_NumChapter = 0;
        private void Start()
        {
            int chapterId = m_NumChapter+1;

            m_TexBtMovie = Resources.Load("Images/MenuLevel/boat") as Texture2D;
            m_TxtBtHelp = Resources.Load("Images/Fx/HelpBt") as Texture2D;
            m_TxtBtNoHelp = Resources.Load("Images/Fx/NoHelpBt") as Texture2D;
            // Only Game and GameNoHelp are switched by BtHelpClicked, so an unset type is given
            // one of them first.
            if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.None)
            {
                LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
            }

            // The -24 inset is half of the 48-pixel size, which centres the image on its anchor.
            m_BtMovie = new DBButton("BtMovie", new Vector2(0.19f, 0.4f), new Vector2(48, 48), m_TexBtMovie, null, null);
            m_BtMovie.m_BtPixelInset = new Vector2(-24f, -24f);
            m_BtMovie.InputDown += BtPlayMovieClicked;
            ButtonManager.Instance.AddButton(m_BtMovie);
            // OnGUI draws this button itself, after the level icons and the pawn.
            m_BtMovie.m_SelfDraw = false;
            m_BtMovie.BTUpdate += delegate()
            {
                // The sine term is added to the current inset and not to a fixed base, so the
                // offset is a running sum of samples of at most 0.25 pixel each.
                m_BtMovie.m_BtPixelInset.y = m_BtMovie.m_BtPixelInset.y + Mathf.Sin(Time.time * 10) * 0.25f;
            };

            DragonTextureUtility.SetChapter(m_NumChapter);

            for (int i = 0; i < 4; i++)
            {
                m_ATexEtoile[i] = (Texture2D)Resources.Load("Images/Fx/Etoiles/" + i + "Etoiles");
            }

            // Level id where the pawn stood last time for this bundle, or 0 if none was stored.
            m_CurrentLevelIndex = GetCurrentLevelFromCurrentLevelDesign(levelBundleManager.GetCurrentLevelBundleKey());
            m_NbSubLevel = 0;
            for (int i = 0; i < LevelBank.GetNbLevel(); i++)
            {
                m_NbSubLevel += LevelBank.GetNbSubLevel(i);
            }

            // Must run before everything below: it fills m_DLevelDisplay and the icon rectangles
            // whose centres become path points.
            InitAllLevelIcons();
            SetAndCenterBackground(chapterId);
            InitPlayerDisplay();

            int idLvl1 = 0;
            // Splits the graph into chains of icon centres, starting from level id 0, so a map
            // without id 0 throws on the lookup.
            CreateNewPointsSegment(idLvl1, -1);

            foreach (List<Vector2> pointsSeg in m_LLevelPointsSeg)
            {
                // Each chain of centres is turned into a spline point list, with 30 passed to
                // CreateSpline.
                m_LSplinePointsSeg.Add(GeometryUtility.CreateSpline(pointsSeg, 30));
            }
            
            // For each graph edge, cuts from the splines the run of points between the two level
            // centres. The run is stored only under the forward "fromToto" key, and the first run
            // found for a key is kept.
            foreach (KeyValuePair<int,LevelDisplay> pair in m_DLevelDisplay)
            {
                LevelDisplay lDisplay = pair.Value;
                if (lDisplay.GetLNodesNext().Count == 0)
                {
                    continue;
                }

                int idFrom = lDisplay.GetLevelId();
                foreach (ScCreateLvl.LvlNode nodeTo in lDisplay.GetLNodesNext())
                {
                    int idTo = nodeTo.m_LvlID;
                    string strSegment = GetSplineSegmentStrId(idFrom, idTo);
                    // Throws if a next-node id has no display entry.
                    LevelDisplay to = m_DLevelDisplay[idTo];

                    List<Vector2> lPointSeg = new List<Vector2>();
                    GetSegPointList(ref lPointSeg, lDisplay.GetCenterPos(), to.GetCenterPos());

                    if (!m_DSplSegmentPoints.ContainsKey(strSegment))
                    {
                        m_DSplSegmentPoints.Add(strSegment, lPointSeg);
                    }
                }
            }

            foreach (List<Vector2> pointsSeg in m_LSplinePointsSeg)
            {
                // One trail per spline, cloned from the FxTrail found in Awake and given that
                // spline's points.
                FxTrail trail = Instantiate(m_trail.gameObject).GetComponent<FxTrail>();
                trail.SetLPnt(pointsSeg);
                trail.CreateRibbonMesh();
            }

            // Places the pawn and stores its level again through the clamped setter.
            SetAvatarOnLevel(m_CurrentLevelIndex);
        }

//*************************************************
//*** Méthodes PUBLIC ***
//*************************************************

	public override void Awake()
	{
        // The static flag is still false when this scene is opened first, so the chapter menu
        // setup for m_NumChapter runs here.
        if (!IntroMenu.m_WasAwaken)
        {
            IntroMenu.m_WasAwaken = true;
            ScMenuChap.Awake_LL();
            ScMenuChap.StartChapter_LL(m_NumChapter);
        }
        
        CreateBackButton(PrefMgr.m_Game_MenuChapitre);

		m_AvatarPawnTex = Resources.Load ("Images/fx/AvatarRepere") as Texture2D;
		// Size comes from the texture; SetAvatarOnLevel sets the position later.
		m_AvatarPawnRect = new Rect (0, 0, m_AvatarPawnTex.width, m_AvatarPawnTex.height);

        // Scene trail used only as a template for the clones made in Start.
        m_trail = FindObjectOfType(typeof(FxTrail))as FxTrail;
    }
        
    private static int GetCurrentLevelFromCurrentLevelDesign(string levelBundle) 
    {
        int crtLvl = 0;
        if (ScMenuLevel.m_CurrentLevelPerLevelDesign.ContainsKey(levelBundle)) {
            crtLvl = ScMenuLevel.m_CurrentLevelPerLevelDesign[levelBundle];
        }
        return crtLvl;
    }

    public static void SetCurrentLevelToCurrentLevelBundle(int _NewCurrentLevel, string levelBundle) 
    {
        // Stores the value after MathUtility.Within with bounds 0 and m_MaxNbLevels - 1, for
        // example 0 and 4 for a five-level map.
        m_CurrentLevelPerLevelDesign[levelBundle] = MathUtility.Within(_NewCurrentLevel, 0, m_MaxNbLevels - 1);
    }

    public static void IncrCurrentLevelFromCurrentLevelBundle(string levelBundle)
    {
        // Reads the stored level (0 if absent), adds one and stores it through the same bounded
        // setter.
        SetCurrentLevelToCurrentLevelBundle(GetCurrentLevelFromCurrentLevelDesign(levelBundle) + 1, levelBundle);
    }

    private string GetSplineSegmentStrId(int id1, int id2)
    {
        // For example, ids 3 and 5 give "3To5".
        return string.Format("{0}To{1}", id1, id2);
    }

    /// <summary>
    /// Tries the forward key first, then the reverse key. A reverse hit returns a reversed copy, so
    /// the stored list keeps its order. With no hit it returns an empty list, which makes the pawn
    /// skip that movement step.
    /// </summary>
    private List<Vector2> GetSplineSegment (int id1, int id2)
    {
        string strSegment = GetSplineSegmentStrId(id1, id2);

        if (m_DSplSegmentPoints.ContainsKey(strSegment))
        {
            return m_DSplSegmentPoints[strSegment];
        }

        strSegment = GetSplineSegmentStrId(id2, id1);

        if (m_DSplSegmentPoints.ContainsKey(strSegment))
        {
            List<Vector2> lPoints = new List<Vector2>(m_DSplSegmentPoints[strSegment]);
            lPoints.Reverse();
            return lPoints;
        }
        return new List<Vector2>();
	}

//*************************************************
//*** Méthodes PRIVATE ***
//*************************************************

    public static void ComputeMaxNbLevels(ILevelBundleManager levelBundle)
    {
        List<ScCreateLvl.LvlNode> lNodes = new List<ScCreateLvl.LvlNode>();
        int chapterId = ScMenuChapBase.GetCurrentIsland(levelBundle.GetCurrentLevelBundleKey()) + 1;
        ScCreateLvl.DecodeNodesFromJSON(levelBundle.ReadChapterText("MenuLevel0" + chapterId), out lNodes);
        m_MaxNbLevels = lNodes.Count;
    }
    
    /// <summary>
    /// Reads the same chapter text, with background and foreground resource paths. It adds one
    /// LevelDisplay per node, keyed by level id, so a duplicate id throws on Add. If decoding fails
    /// the dictionary stays as it was and its count, 0 when nothing was added, becomes the bound.
    /// </summary>
    private void LoadChapterData()
    {
        List<ScCreateLvl.LvlNode> lNodes = new List<ScCreateLvl.LvlNode>();
        int chapterId = ScMenuChapBase.GetCurrentIsland(levelBundleManager.GetCurrentLevelBundleKey()) + 1;

        if (ScCreateLvl.DecodeChapterInfoFromJSON(levelBundleManager.ReadChapterText("MenuLevel0"+chapterId), out m_BgStr, out m_FgStr, out lNodes))
        {
            m_ForegroundTex = Resources.Load(m_FgStr) as Texture2D;
            m_BackgroundTex = Resources.Load(m_BgStr) as Texture2D;

            foreach (ScCreateLvl.LvlNode lNode in lNodes)
            {
                LevelDisplay display = new LevelDisplay();
                display.SetNode(lNode);
                m_DLevelDisplay.Add(lNode.m_LvlID, display);
            }
        }
        m_MaxNbLevels = m_DLevelDisplay.Count;
    }
#region DISPLAY

    private int m_NbSubLevel;

    /// <summary>
    /// Holds a level id, not a position in a list, because it is used as a key into
    /// m_DLevelDisplay.
    /// </summary>
    private int m_CurrentLevelIndex;
    /// <summary>
    /// Final level of the walk in progress; tapping it while the pawn moves loads it at once.
    /// </summary>
    private int m_TargetLevelIndex;
    private readonly Texture2D[] m_TexDragon = new Texture2D[10];

    private readonly Texture2D[] m_ATexEtoile = new Texture2D[4];

    private Texture2D m_LevelOpenTex;
    private Texture2D m_LevelLockedTex;
    private readonly Texture2D[] m_LevelFinishedTex = new Texture2D[3];
    public GUISkin m_GUISkin;

    private Texture2D m_ForegroundTex;
    private Texture2D m_BackgroundTex;

    public float m_FgScrollSpeed = 0.001f;    // vitesse de défilement du premier plan
    /// <summary>
    /// Only x changes: FixedUpdate advances it and wraps it back below 1.
    /// </summary>
    private Rect m_FgUVRect = new Rect(0, 0, 1, 1);  // rectangle correspondant aux coordonnées UV pour l'affichage continu du premier plan
    public float m_DragonAnimRot = 1;   // rotation, en degrés, appliquée au dragon une fois par tour d'horloge
    public float m_DragonAnimDuration = .2f; // durée, en secondes entre chaque animation de rotation du dragon

    public int m_ForceDragonLevel = -1;  // niveau du dragon , valeur prioritaire sur le niveau du joueur

    public Vector2 m_AvatarDisplayOffsetPos = Vector2.zero;
    public Vector2 m_DragonDisplayOffsetPos = Vector2.zero;
    public PlayerDisplay m_PlayerDisplay = new PlayerDisplay();

    private DBButton m_BtMovie;
    public Texture2D m_TexBtMovie;
    public Texture2D m_TxtBtHelp, m_TxtBtNoHelp;
    public Texture2D m_TxtBtHelp2, m_TxtBtNoHelp2;
    public bool m_SelectionModeOpen = false;

    /// <summary>
    /// Time of the last flip of the walking rotation, compared with m_DragonAnimDuration.
    /// </summary>
    private float m_LastDragonMoveDate;
    private float m_CrtDragonRot;
#endregion

#region AVATAR MAP
    public Texture2D m_AvatarPawnTex;
    public Rect m_AvatarPawnRect;

    /// <summary>
    /// Rectangles are in reference coordinates and go through AdaptToScreenRect when drawn.
    /// </summary>
    public class PlayerDisplay
    {
        public Texture2D m_AvatarTex;
        public Texture2D m_DragonTex;
        public Rect m_RAvatar = new Rect(0, 0, 80, 80);
        public Rect m_RDragon = new Rect(0, 0, 80, 80);
        public Color m_Color = Color.white;
    }

    /// <summary>
    /// m_RButtonIcon is in reference coordinates for drawing and paths, while m_RButtonScrCol is
    /// already in screen coordinates for tap tests.
    /// </summary>
    public class LevelDisplay
    {
        public Rect m_RButtonIcon = new Rect(0, 0, 80, 80);
        public Rect m_RButtonScrCol;
        public Color m_Color = Color.white;
        
        public ScCreateLvl.LvlNode m_LvlNode;
        
        public bool m_IsOpen;
        public int m_Level;
        public int m_SubLevel;
        public Progression.Level m_Status;
        public Texture2D IconTex;
        public Texture2D StarTex;

        public LevelDisplay()
        {
            m_LvlNode = new ScCreateLvl.LvlNode();
        }

        public void SetNode(ScCreateLvl.LvlNode node)
        {
            m_LvlNode = node;
        }

        public int GetLevelId()
        {
            return m_LvlNode.m_LvlID;
        }

        public Vector2 GetPos()
        {
            return m_LvlNode.m_IcoPosition;
        }

        /// <summary>
        /// The icon is drawn shifted up by half its height, so this centre is the bottom middle of
        /// the drawn icon. For a rect with y 100 and height 80, the drawing spans 60 to 140 and the
        /// centre y is 140.
        /// </summary>
        public Vector2 GetCenterPos()
        {
            return m_RButtonIcon.center;
        }

        public List<ScCreateLvl.LvlNode> GetLNodesNext()
        {
            return m_LvlNode.m_LNodesNext;
        }

        public List<ScCreateLvl.LvlNode> GetLNodesPrev()
        {
            return m_LvlNode.m_LNodesPrec;
        }
    }
    private readonly Dictionary<int, LevelDisplay> m_DLevelDisplay = new Dictionary<int, LevelDisplay>();

    bool m_IsAvatarMoving = false;
	public float m_AvatarPawnMvtSpeed = 1;

	int m_AvatarNextLevelIndex;
	int m_AvatarPrevLevelIndex;
	/// <summary>
	/// Level ids still to walk to, taken from the shortest path found.
	/// </summary>
	SimpleQueue m_QLvlIdPath = new SimpleQueue();
	/// <summary>
	/// Set once a two-id path, a direct neighbour, is found; it stops every pending branch of the
	/// search.
	/// </summary>
	bool m_BestPathFound = false;
    /// <summary>
    /// Every complete path the search found, one queue per path, from start id to destination.
    /// </summary>
    readonly List<SimpleQueue> m_LPathFound = new List<SimpleQueue>();

    /// <summary>
    /// Chains of icon centres built by CreateNewPointsSegment, before smoothing.
    /// </summary>
    readonly List<List<Vector2>> m_LLevelPointsSeg = new List<List<Vector2>>();
    readonly List<List<Vector2>> m_LSplinePointsSeg = new List<List<Vector2>>();
    /// <summary>
    /// Spline point runs per edge, keyed only in the forward direction.
    /// </summary>
    readonly Dictionary<string, List<Vector2>> m_DSplSegmentPoints = new Dictionary<string, List<Vector2>>();

    FxTrail m_trail;
    /// <summary>
    /// Index of the spline point the pawn is heading to within the current edge; it is reset to 0
    /// on each arrival.
    /// </summary>
    int m_CrtSplSegmentId = 0;

#endregion
    
	void InitAllLevelIcons()
	{
		// Loads the map data; the rest of this method works on the displays it creates.
		LoadChapterData ();

		m_LevelOpenTex = Resources.Load("Images/MenuLevel/btnLevelOpen", typeof(Texture2D)) as Texture2D; ;

		m_LevelLockedTex = Resources.Load("Images/MenuLevel/btnLevelLocked", typeof(Texture2D)) as Texture2D; ;

		// Loading finished stars textures
		for(int i = 0; i < 3; i++)
		{
            m_LevelFinishedTex[i] = Resources.Load(string.Format("Images/MenuLevel/btnLevelFinish{0}",(i+1)) , typeof(Texture2D)) as Texture2D; ;
		}

		foreach(LevelDisplay display in m_DLevelDisplay.Values)
		{
            display.IconTex = m_LevelOpenTex;

			// Fits the texture into an 80 by 80 box while keeping its aspect ratio.
			Rect imageRect = RelativeTexturePosition(display.IconTex, 80, 80);
            Vector2 pos = display.GetPos ();

			// The tap area is the middle half of the icon width, starting half a height higher.
			// For pos (200,300) and image (0,0,80,80) it is (220,260,40,80) before screen
			// conversion.
			display.m_RButtonScrCol = GUIUtility.AdaptToScreenRect(new Rect(pos.x + imageRect.x + imageRect.width/4,
				pos.y + imageRect.y - imageRect.height / 2,
				imageRect.width / 2,
				imageRect.height));
			display.m_RButtonIcon = new Rect(pos.x + imageRect.x,
				pos.y + imageRect.y,
				imageRect.width,
				imageRect.height);

			string levelID = display.GetLevelId().ToString();

            // Gets the level's record by chapter and id string, creating it if missing.
            display.m_Status = progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(m_NumChapter).GetOrCreateLevel(levelID);

			if(display.m_Status.lockState == LockState.Locked)
			{
				display.m_IsOpen = false;
				display.IconTex = m_LevelLockedTex; 	//locked mais déverouillable
			}
			else
			{
				display.m_IsOpen = true;

				if(display.m_Status.lockState == LockState.Won)
				{
					// Expects stars between 1 and 3, picking one of the three finished textures. A
					// state that is neither Locked nor Won keeps the open texture.
					display.IconTex = m_LevelFinishedTex[(display.m_Status.stars)-1];
					
				}
			}
        }
	}

	void InitPlayerDisplay()
	{
        m_PlayerDisplay.m_AvatarTex = Resources.Load("Images/AvatarDream/avatar_Idle1") as Texture2D;
		UpdateAvatarDisplayTex();
	}

	void SetAndCenterBackground(int _ChapitreId)
	{
		// Needs a scene object named "Fond" with a GUITexture.
		GameObject fond = GameObject.Find ("Fond");
		fond.GetComponent<GUITexture>().texture = m_BackgroundTex;
		Center (fond);
    }

	void Center(GameObject _GO)
	{
		// Anchors the object in the middle and converts its pixel inset to the current screen.
		_GO.transform.position = new Vector3 (0.5f, 0.5f, 0);
		_GO.transform.localScale = new Vector3 (0, 0, 0);
		_GO.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect(_GO.GetComponent<GUITexture>().pixelInset);
	}

	/// <summary>
	/// Integer maths; a 200x100 texture in an 80x80 box gives height 80*100/200=40 and
	/// y=(80-40)/2=20, so the result is (0,20,80,40). A square texture takes the else branch and
	/// fills the box.
	/// </summary>
	Rect RelativeTexturePosition(Texture2D _Texture, int _Width, int _Height)
	{
		int width = _Width;
		int height = _Height;
		int x = 0;
		int y = 0;

		if(_Texture.width > _Texture.height)
		{
			height = (_Height * _Texture.height) / _Texture.width;
			y = (_Height - height)/2;
		}
		else
		{
			width = (_Width * _Texture.width) / _Texture.height;
			x = (_Width - width)/2;
		}
		return new Rect(x, y, width, height);
	}

    protected override void OnGUI () 
	{
		// Runs the base GUI first; its drawing sits beneath everything drawn here.
		base.OnGUI ();

		if (isLeavingScene)
		{
			return;
		}

		GUISkin currentSkin = GUI.skin;

		if (m_DLevelDisplay.Count == 0)
		{
			return;
		}

		foreach(KeyValuePair<int, LevelDisplay> pair in m_DLevelDisplay)
		{
			LevelDisplay display = pair.Value;
			int levelId = display.GetLevelId ();

			Color tempColor = GUI.color;
			GUI.color = display.m_Color;

			if (display.IconTex != null)
			{
				Rect pos = new Rect(display.m_RButtonIcon);
				pos.y -= pos.height/2; 
				GUI.DrawTexture(GUIUtility.AdaptToScreenRect(pos), display.IconTex);
			}

			GUI.skin.font = m_GUISkin.font;
			GUI.color = Color.black;
			Rect levelLabelRect = new Rect(display.m_RButtonIcon);
			levelLabelRect.x += levelLabelRect.width*.45f;
			levelLabelRect.y -= levelLabelRect.height*.3f;
			// Labels show id + 1, so level id 0 reads as "1".
			GUI.Label(GUIUtility.AdaptToScreenRect(levelLabelRect),
				(levelId+1).ToString());

			GUI.color = tempColor;
		}
		// Drawing order decides layering: icons, pawn, movie button, scrolling foreground, then
		// the avatar on top.
		DrawMapPlayerDisplay ();
		if (m_BtMovie!=null)
		{
			m_BtMovie.Draw();
		}

        if (m_ForegroundTex != null) {
			Rect rect = new Rect(0, 0, Screen.width, Screen.height);
			// OnGUI runs for several event types; Graphics.DrawTexture is used only while
			// repainting.
			if (Event.current.type.Equals(EventType.Repaint))
			{
				// The source rectangle's x offset, moved in FixedUpdate, shifts which part of the
				// texture is shown.
				Graphics.DrawTexture(rect, m_ForegroundTex, m_FgUVRect, 0, 0, 0, 0);
			}
		}
		DrawForeGroundPlayerDisplay ();

		GUI.skin = currentSkin;
	}

	void DrawMapPlayerDisplay()
	{
		GUI.DrawTexture (GUIUtility.AdaptToScreenRect(m_AvatarPawnRect), m_AvatarPawnTex);
	}

	void SetAvatarOnLevel(int _LevelIndex)
	{
        // Stores the level through the bounded setter, but the placement below uses the argument.
        // The pawn's bottom middle lands on the level centre: centre (300,200) with a 32x48
        // texture gives x 284 and y 152.
        SetCurrentLevelToCurrentLevelBundle(_LevelIndex, levelBundleManager.GetCurrentLevelBundleKey());
        m_AvatarPawnRect.x = m_DLevelDisplay[_LevelIndex].GetCenterPos ().x - m_AvatarPawnTex.width / 2f;
		m_AvatarPawnRect.y = m_DLevelDisplay[_LevelIndex].GetCenterPos ().y - m_AvatarPawnTex.height;
	}

	void DrawForeGroundPlayerDisplay()
	{
		Matrix4x4 savedMatrix = GUI.matrix;

		// While walking, the tilt flips between +m_DragonAnimRot and -m_DragonAnimRot every
		// m_DragonAnimDuration seconds. With the defaults, that is 1 degree every 0.2 s. When idle
		// the tilt is 0.
		if (m_IsAvatarMoving)
		{
			if (Time.time - m_LastDragonMoveDate > m_DragonAnimDuration)
			{
				// From 0 the first flip gives +m_DragonAnimRot, since 0 does not equal it.
				m_CrtDragonRot = m_CrtDragonRot == m_DragonAnimRot ? -m_DragonAnimRot : m_DragonAnimRot;
				m_LastDragonMoveDate = Time.time;
			}
		}
		else
		{
			m_CrtDragonRot = 0;
        }

		UnityEngine.GUIUtility.RotateAroundPivot (m_CrtDragonRot, GUIUtility.AdaptToScreen(new Vector2(m_PlayerDisplay.m_RDragon.center.x, m_PlayerDisplay.m_RDragon.yMax)));

		Color tempColor = GUI.color;
		GUI.color = m_PlayerDisplay.m_Color;

		GUI.matrix = savedMatrix;

		// Tilts the avatar around its bottom middle, so it rocks on its feet.
		UnityEngine.GUIUtility.RotateAroundPivot (m_CrtDragonRot, GUIUtility.AdaptToScreen(new Vector2(m_PlayerDisplay.m_RAvatar.center.x, m_PlayerDisplay.m_RAvatar.yMax)));

		if(m_PlayerDisplay.m_AvatarTex != null)
		{
			GUI.DrawTexture(GUIUtility.AdaptToScreenRect(m_PlayerDisplay.m_RAvatar), m_PlayerDisplay.m_AvatarTex);
        }

		// Restores the matrix so later GUI drawing is not rotated.
		GUI.matrix = savedMatrix;

		GUI.color = tempColor;
    }

	void UpdateAvatarDisplayTex()
	{
		int textWidth = m_PlayerDisplay.m_AvatarTex.width;
		int textHeight = m_PlayerDisplay.m_AvatarTex.height;
		// Puts the avatar's bottom edge at IpadScreen.y plus the offset.
		m_PlayerDisplay.m_RAvatar = new Rect(m_AvatarDisplayOffsetPos.x, m_AvatarDisplayOffsetPos.y + GUIUtility.IpadScreen.y - textHeight, textWidth, textHeight);
    }

	void UpdateDragonDisplayTex()
	{
		m_PlayerDisplay.m_DragonTex = null;
		int textWidth = m_PlayerDisplay.m_DragonTex.width;
		int textHeight = m_PlayerDisplay.m_DragonTex.height;
		m_PlayerDisplay.m_RDragon = new Rect(m_DragonDisplayOffsetPos.x, m_DragonDisplayOffsetPos.y + GUIUtility.IpadScreen.y - textHeight, textWidth, textHeight);
	}

    void UpdateDragonDisplay()
    {
        // If the dragon's level is forced, we load the appropriate texture
        if (m_ForceDragonLevel >= 0 && m_ForceDragonLevel < m_TexDragon.Length)
        {
            UpdateDragonDisplayTex();
        }
    }

	void UpdateAvatarPawnDisplay()
	{
        if (!m_IsAvatarMoving)
        {
            return;
        }

        Vector2 lDestPos = m_DLevelDisplay[m_AvatarNextLevelIndex].GetCenterPos();
        // Uses the pawn's foot, bottom middle, because level centres are the anchors the pawn
        // stands on.
        Vector2 lAvatarPos = new Vector2(m_AvatarPawnRect.center.x, m_AvatarPawnRect.y + m_AvatarPawnRect.height); // update le pied de l'avatar pour matcher avec les anchors des niveaux

		// Distance per physics step: with speed 1 and a fixed step of 0.02 s, the pawn moves 0.02
		// units.
		float speed = m_AvatarPawnMvtSpeed * Time.fixedDeltaTime;

		// Arrival is declared when the level is within one step, without snapping the rectangle
		// onto it.
		if ((lDestPos - lAvatarPos).magnitude <= speed)
		{
			AvatarHasArrivedOnDestLevel ();
			return;
		}

        List<Vector2> lSp = GetSplineSegment(m_AvatarPrevLevelIndex, m_AvatarNextLevelIndex);
        if (lSp.Count == 0)
        {
            return;
        }

        // Aims at the current spline point. Once within a step it moves to the next one, but it
        // stays on the last point, so the pawn then heads toward the level centre.
        Vector2 crtDest = lSp[m_CrtSplSegmentId];

        if ((crtDest - lAvatarPos).magnitude <= speed && (m_CrtSplSegmentId + 1) < lSp.Count)
        {
            crtDest = lSp[++m_CrtSplSegmentId];
        }

        // Moves at most one step length toward the target.
        Vector2 mvtVector = (crtDest - lAvatarPos).normalized * speed;

        m_AvatarPawnRect.x += mvtVector.x;
        m_AvatarPawnRect.y += mvtVector.y;
    }

	void StartAvatarMoveToLevel(int _WantedLevelIndex)
	{
		// The shortest path found starts with the current id, so the first two dequeued ids are
		// the edge being walked.
		m_QLvlIdPath.Clear ();
		ComputePathToNode(m_CurrentLevelIndex,_WantedLevelIndex);
		if (m_QLvlIdPath.Count > 0)
		{
			m_AvatarPrevLevelIndex = (int)m_QLvlIdPath.Dequeue();
			m_AvatarNextLevelIndex = (int)m_QLvlIdPath.Dequeue();
			m_IsAvatarMoving = true;
			m_TargetLevelIndex = _WantedLevelIndex;
		}
	}

	void AvatarHasArrivedOnDestLevel()
	{
        m_CrtSplSegmentId = 0;
		// The level just reached becomes current; the walk continues while ids remain in the
		// queue.
		m_CurrentLevelIndex = m_AvatarNextLevelIndex;
		if (m_QLvlIdPath.Count > 0)
		{
            m_AvatarPrevLevelIndex = m_AvatarNextLevelIndex;
            m_AvatarNextLevelIndex = (int)m_QLvlIdPath.Dequeue();
		}
		else
		{
			m_IsAvatarMoving = false;
		}
	}

	void ComputePathToNode(int _StartId, int _DestId)
	{
		// Collects every path found by the recursive search, then keeps the one with the fewest
		// ids.
		m_LPathFound.Clear ();
		SimpleQueue crtPath = new SimpleQueue();
		m_BestPathFound = false;
		ComputePathToNodeRec (_StartId, -1, _StartId, _DestId, ref crtPath);
		ComputeSmallestPath ();
    }
        

    private void GetSegPointList(ref List<Vector2> _LSegPoints, Vector2 _From, Vector2 _To)
    {
        // For each spline, collects points from an exact match of _From up to an exact match of
        // _To, both included, and keeps the shortest such run. A spline where _To comes before
        // _From, or where either is missing, gives nothing. With no match the caller's list is
        // left as it was.
        int smallestCount = int.MaxValue;
        List<Vector2> lCrtPoints = new List<Vector2>();
        bool fromFound = false;
        bool toFound = false;

        // keep the shortest run of spline points going from _From to _To
        foreach (List<Vector2> lVect in m_LSplinePointsSeg)
        {
            lCrtPoints.Clear();
            foreach (Vector2 point in lVect)
            {
                if (point == _From)
                {
                    fromFound = true;
                }
                if (fromFound)
                {
                    lCrtPoints.Add(point);
                }
                if (point == _To)
                {
                    toFound = true;
                    break;
                }
            }

            if (fromFound && toFound && lCrtPoints.Count > 0 && lCrtPoints.Count < smallestCount)
            {
                _LSegPoints = new List<Vector2>(lCrtPoints);
                smallestCount = lCrtPoints.Count;
            }
            fromFound = false;
            toFound = false;
        }
    }

    void BtHelpClicked()
    {
        // Expects a registered button named "BtHelp"; it swaps Game and GameNoHelp and shows the
        // matching texture.
        DBButton button = ButtonManager.Instance.GetButton("BtHelp");
        if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Game)
        {
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.GameNoHelp;
        }
        else if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.GameNoHelp)
        {
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
        }
		if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.Game)
        {
            button.m_Texture = m_TxtBtHelp;
        }
		else if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.GameNoHelp)
        {
            button.m_Texture = m_TxtBtNoHelp;
        }
    }

	private void BtPlayMovieClicked()
	{
		ScIntroDreamMovie.m_IsLaunchedFromProfile = false;
        // Clearing the buttons after the scene request stops this menu's buttons from reacting
        // further.
        LoadScene("IntroDreamMovie", true, false, null);
        ButtonManager.Instance.ClearAllButtons();
	}

    /// <summary>
    /// Searches from the current id along edges in both directions. When the search arrived from a
    /// predecessor (or is at the start), it continues on the first successor. When it arrived from
    /// a successor (or is at the start), it continues on the first predecessor. Every further
    /// successor and predecessor gets its own copy of the path. A path is recorded on reaching the
    /// destination.
    /// </summary>
    void ComputePathToNodeRec(int _StartId, int _PrevId, int _CrtId, int _DestId, ref SimpleQueue _CrtPath)
    {
        // Nous sommes sur la meilleure voie donc on arrête
        if (m_BestPathFound)
        {
            return;
        }

        // Only the first call passes -1 as the previous id.
        bool prevIdIsBaseId = _PrevId == -1; // si on a -1 alors on est dans le premier appel
        
        // Condition d'arrêt: on est de retour avec l'id de base
        if (_StartId == _CrtId && !prevIdIsBaseId)
        {
            return;
        }
        
        // Condition d'arrêt: on passe deux fois par le même id
        if (_CrtPath.Contains(_CrtId))
        {
            return;
        }

        // On ajoute l'id dans le path courant
        _CrtPath.Enqueue(_CrtId);

        //Condition d'arrêt: on a atteint la destination, on ajoute le path à la liste et on arrête si c'est le plus petit
        if (_CrtId == _DestId)
        {

            // Stores the queue itself, so this path ends here.
            m_LPathFound.Add(_CrtPath);

            // Two ids is the shortest possible path: start and a direct neighbour.
            if (_CrtPath.Count == 2) // path minimal donc on stop
            {
                m_BestPathFound = true;
            }
            return;
        }

        List<ScCreateLvl.LvlNode> lIdOuts = m_DLevelDisplay[_CrtId].GetLNodesNext();
        List<ScCreateLvl.LvlNode> lIdIns = m_DLevelDisplay[_CrtId].GetLNodesPrev();

        // These say whether the search came here from a predecessor or from a successor.
        bool isPrevInInList = lIdIns.Find(o => o.m_LvlID == _PrevId) != null;
        bool isPrevOutInList = lIdOuts.Find(o => o.m_LvlID == _PrevId) != null;
        
        // Condition d'arrêt: plus rien à parcourir dans le sens d'où l'on vient
        if (!prevIdIsBaseId && ((isPrevInInList && lIdOuts.Count == 0) || (isPrevOutInList && lIdIns.Count == 0)))
        {
            return;
        }

        //on crée autant de branches que l'on peut faire en partant de cet id
        if (lIdOuts.Count > 1)
        {
            for (int i = 1; i < lIdOuts.Count; i++)
            {
                ScCreateLvl.LvlNode crtId = lIdOuts[i];
                SimpleQueue copyCrtpath = new SimpleQueue(_CrtPath);
                ComputePathToNodeRec(_StartId, _CrtId, crtId.m_LvlID, _DestId, ref copyCrtpath);
            }
        }
        if (lIdIns.Count > 1)
        {
            for (int i = 1; i < lIdIns.Count; i++)
            {
                ScCreateLvl.LvlNode crtId = lIdIns[i];
                SimpleQueue copyCrtpath = new SimpleQueue(_CrtPath);
                ComputePathToNodeRec(_StartId, _CrtId, crtId.m_LvlID, _DestId, ref copyCrtpath);
            }
        }

        bool hasCreatedNewPathLayer = false;
        if ((prevIdIsBaseId || isPrevInInList) && lIdOuts.Count > 0)
        {
            hasCreatedNewPathLayer = true;
            ComputePathToNodeRec(_StartId, _CrtId, lIdOuts[0].m_LvlID, _DestId, ref _CrtPath);
        }

        if ((prevIdIsBaseId || isPrevOutInList) && lIdIns.Count > 0)
        {
            // If the first successor already used the shared path, the first predecessor starts a
            // new path holding only the current id.
            if (hasCreatedNewPathLayer)
            {
                _CrtPath = new SimpleQueue();
                _CrtPath.Enqueue(_CrtId);
            }
            ComputePathToNodeRec(_StartId, _CrtId, lIdIns[0].m_LvlID, _DestId, ref _CrtPath);
        }
    }

    void ComputeSmallestPath()
    {
        // Ties keep the first path found. With none found, the queue emptied in
        // StartAvatarMoveToLevel stays in place.
        int smallestPathCount = int.MaxValue;
        
        foreach (SimpleQueue path in m_LPathFound)
        {
            if (path.Count < smallestPathCount)
            {
                smallestPathCount = path.Count;
                m_QLvlIdPath = path;
            }
        }
    }

    /// <summary>
    /// Follows single-successor chains, adding centres to one list. At a node with several
    /// successors or several predecessors it starts a new list for each successor, each beginning
    /// at that node's centre. For 0→1→2 with 2→3 and 2→4, this gives [c0,c1,c2], [c2,c3] and
    /// [c2,c4]. A merge node reached from two chains is walked once for each chain.
    /// </summary>
    void CreateNewPointsSegment(int levelId, int fromLevelId = -1)
    {
        List<Vector2> lCrtPointsSeg = new List<Vector2>();
        m_LLevelPointsSeg.Add(lCrtPointsSeg);

        if (fromLevelId != -1)
        {
            lCrtPointsSeg.Add(m_DLevelDisplay[fromLevelId].GetCenterPos());
        }

        LevelDisplay curLevel = m_DLevelDisplay[levelId];
        lCrtPointsSeg.Add(curLevel.GetCenterPos());

        while (curLevel.GetLNodesNext().Count != 0)
        {
            if (curLevel.GetLNodesNext().Count > 1 || curLevel.GetLNodesPrev().Count > 1)
            {
                foreach (ScCreateLvl.LvlNode nextNodeLevel in curLevel.GetLNodesNext())
                {
                    CreateNewPointsSegment(nextNodeLevel.m_LvlID, curLevel.GetLevelId());
                }
                return;
            }
            int nextNodeLevelId = curLevel.GetLNodesNext()[0].m_LvlID;
            curLevel = m_DLevelDisplay[nextNodeLevelId];
            lCrtPointsSeg.Add(curLevel.GetCenterPos());
        }
    }
#region INPUT

	void StartLoadLevel(LevelDisplay _LevelDisplay)
	{
        // Stores the pawn's level so the map reopens with the pawn there.
        SetAvatarOnLevel(m_CurrentLevelIndex); // pour sauvegarder la position de l'avatar

		_LevelDisplay.m_Color = Color.red;
        // The level to play is passed as its id string, then the play scene is loaded.
        profileContext.LevelToLoad = _LevelDisplay.GetLevelId().ToString() ;
        LoadScene("MathPlay", true, false, null);
        ButtonManager.Instance.ClearAllButtons();
    }

    public void Update()
	{
		InternalUpdate ();

		foreach (LevelDisplay display in m_DLevelDisplay.Values)
		{
			// Tap rules: on an open level, an idle pawn standing on it, or a walk whose target it
			// is, loads it; an idle pawn elsewhere starts walking. A tap on another level during a
			// walk only plays the click. A locked level plays the locked sound.
			if(MouseFinger.TestButtonUp(display.m_RButtonScrCol))
			{
				string fileName;
				if(display.m_IsOpen)
				{
					fileName = "Sons/SndEff_click_sound";
					
					int wantedCurrentLevel = display.GetLevelId ();
					if (( !m_IsAvatarMoving && wantedCurrentLevel == m_CurrentLevelIndex ) || (m_IsAvatarMoving && wantedCurrentLevel == m_TargetLevelIndex))
					{
						m_CurrentLevelIndex = wantedCurrentLevel;
						StartLoadLevel(display);
					}
					else if(!m_IsAvatarMoving)
					{
						StartAvatarMoveToLevel(wantedCurrentLevel);
					}
				}
				else
				{
					fileName = "Sons/locked_chapter_or_level/locked_chapter3";
				}
				AudioManager.PlayClip2D((AudioClip)Resources.Load(fileName), 1f);
			}
		}
	}

	void FixedUpdate()
	{
		if (isLeavingScene)
		{
			return;
		}

		// While the back button is being handled, the pawn and the foreground stay still.
		if (HandleOnScBackButton())
		{
			return;
		}

        UpdateAvatarPawnDisplay ();

		// Scroll per physics step: 0.001 * 0.02 gives 0.00002 of the texture width. The value
		// wraps once it passes 1.
		float offset = Time.fixedDeltaTime * m_FgScrollSpeed;
        m_FgUVRect.x += offset;
        if (m_FgUVRect.x > 1.0f)
        {

            m_FgUVRect.x -= 1.0f;
        }
    }
#endregion

    void OnDestroy () 
	{
		// Clears the shared button registry, because ButtonManager.Instance persists beyond this
		// scene.
		ButtonManager.Instance.ClearAllButtons ();
		ButtonManager.Instance.ClearCache ();
		foreach(KeyValuePair<int, LevelDisplay> pair in m_DLevelDisplay)
		{
			LevelDisplay display = pair.Value;
			display.IconTex = null;
		}
	}
}
}
