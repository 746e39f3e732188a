/*
 * Draws the chapter map: five island images on a water background, a lock icon over each locked
 * island, and a bobbing marker over the current island. Awake builds the islands for chapters 1 to
 * 5 at fixed positions, gives each one the progression manager, reads its lock state, and then
 * places the marker on the stored current island. A first tap on an opened island moves the marker
 * there and stores that island as current. A second tap on the same island starts the chapter
 * through StartChapter_LL and loads its level menu scene. StartChapter_LL is static, so the intro
 * scenes also use it to begin chapter 0.
 */
using System;
using UnityEngine;
using TalreLin.Algebra;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.App;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.DB2 {

	//-----------------------------------------------------------------------------------------------
	public class ScMenuChap_DB2 : ScMenuChapBase {

		/// <summary>
		/// One island on the map. Its rects are kept in design coordinates, and AdaptToScreenRect
		/// maps them to the screen each time the island is drawn or hit-tested.
		/// </summary>
		public class Island {
			/// <summary>
			/// This texture is shared by every island and is loaded once, when the Island type is
			/// first used.
			/// </summary>
			static public Texture2D m_txtCadenas = Resources.Load("Images/Fx/Cadenas") as Texture2D;
			public ProgressionManager progressionManager;
			public Texture2D m_IslandTxt;
			/// <summary>
			/// The index is 1-based because islands are built with i+1. Code that needs the 0-based
			/// chapter subtracts 1.
			/// </summary>
			public int m_ChapterIndex = 0;
			public Rect m_IslandRect;
			public Rect m_CadenasRect;
			public LockState m_State = LockState.Locked;

			public Island(int index) {
				m_ChapterIndex = index;
				m_IslandTxt = Resources.Load("Images/MenuChapter/ile" + m_ChapterIndex) as Texture2D;
				m_IslandRect = new Rect(0,0,m_IslandTxt.width,m_IslandTxt.height);
				// The lock is centred on the island. For example, a 200×100 island at 0,0 with a
				// 40×40 lock puts the lock at 80,30.
				m_CadenasRect = new Rect( m_IslandRect.center.x - m_txtCadenas.width/2f,
										  m_IslandRect.center.y - m_txtCadenas.height/2f,
										  m_txtCadenas.width,
										  m_txtCadenas.height);
			}

			public void SetPos( Vector2 _pos ) {
				m_IslandRect.x = _pos.x;
				m_IslandRect.y = _pos.y;

				// The lock rect is re-centred, because moving the island rect changes its centre.
				m_CadenasRect.x = m_IslandRect.center.x - m_txtCadenas.width/2f;
				m_CadenasRect.y = m_IslandRect.center.y - m_txtCadenas.height/2f;
			}

			public void InitWithPlayerPref() {
				// The island with chapter index n is open when chapter n-1 is unlocked.
				// progressionManager must be assigned before this call.
				m_State = (ChapterIsOpen( m_ChapterIndex - 1 ) ? LockState.Opened : LockState.Locked);
			}

			public bool Clicked() {
                if( MouseFingerAdv.InputButtonDown( GUIUtility.AdaptToScreenRect( m_IslandRect, false ) ) ) {
                    MouseFingerAdv.m_MasterFinger = -1;
                    return true;
				}
				return false;
			}

			public void Update() {
				
			}

			public void Draw() {
                GUI.DrawTexture( GUIUtility.AdaptToScreenRect( m_IslandRect, false ), m_IslandTxt );
				if( m_State == LockState.Locked ) {
					GUI.DrawTexture( GUIUtility.AdaptToScreenRect( m_CadenasRect, false ), m_txtCadenas );
				}
			}

			
			private bool ChapterIsOpen( int _which ) {// returns false if locked.
				Progression progression = progressionManager.Progression;
				// VerifyChapterUnlock runs before lockState is read, so the check sees its result.
				progression.GetOrCreateBundle().VerifyChapterUnlock( _which, false );
			    if( progression.GetOrCreateBundle().GetOrCreateChapter( _which ).lockState == LockState.Locked )
					return false;
				return true;
			}
		}
		public Island[] m_LIsland; // 5 islands of the game
		public Vector2[] m_IslandsPos;
		public Texture2D m_Fond;
		public Texture2D m_AvatarRepereTxt;
		public Rect m_AvatarRepereRect;
		public int m_ActualIslandIndex=0;

		public override void Awake() {
			// These are design-space positions, matched to islands by array index.
			m_IslandsPos = new Vector2[5] { new Vector2(42,30), new Vector2(457,12), new Vector2(45,316), new Vector2(285, 589), new Vector2(640, 430) };
			if( m_Fond == null )
				m_Fond = Resources.Load( "Images/fond/water" ) as Texture2D;


			m_LIsland = new Island[5];
			for( int i=0;i<5;i++) {
				m_LIsland[i] = new Island(i+1);
				m_LIsland[i].SetPos(m_IslandsPos[i]);
				// This has to be assigned before InitWithPlayerPref, which reads the progression
				// through it.
				m_LIsland[i].progressionManager = progressionManager;
				m_LIsland[i].InitWithPlayerPref();
			}

			
			CreateBackButton( "Intro" );

			m_AvatarRepereTxt = Resources.Load( "Images/fx/AvatarRepere" ) as Texture2D;
			m_AvatarRepereRect = new Rect( 0, 0, m_AvatarRepereTxt.width, m_AvatarRepereTxt.height );

			// SetAvatarOnIsland also writes the index back through SetCurrentIsland, so the stored
			// value and the marker stay in step.
			SetAvatarOnIsland( GetCurrentIsland(levelBundleManager.GetCurrentLevelBundleKey()) );

		}

		public void SetAvatarOnIsland( int _IslandIndex ) {
			// The marker is centred horizontally, and its bottom edge sits at the island's centre.
			m_AvatarRepereRect.x = m_LIsland[ _IslandIndex ].m_IslandRect.center.x - m_AvatarRepereTxt.width / 2f;
			m_AvatarRepereRect.y = m_LIsland[ _IslandIndex ].m_IslandRect.center.y - m_AvatarRepereTxt.height;
			m_ActualIslandIndex = _IslandIndex;
			SetCurrentIsland( _IslandIndex, levelBundleManager.GetCurrentLevelBundleKey());
		}

		void Start() {

		}

		public void Update() {
			InternalUpdate();

			// avatar repere moves up na down
			m_AvatarRepereRect.y += Mathf.Sin( Time.time * 10 );

			// wait for button click
			for( int i=0;i<5;i++) {
				// The loop stops at the first island hit, even a locked one, so a press acts on at
				// most one island.
				if( m_LIsland[i].Clicked() ) {
					if( m_LIsland[i].m_State == LockState.Opened ) {

					if( m_ActualIslandIndex != i ) {
							// m_ChapterIndex - 1 equals i here, so the marker moves to the island
							// that was tapped.
							SetAvatarOnIsland( m_LIsland[i].m_ChapterIndex - 1 );
						} else {
							StartChapter_LL( m_LIsland[i].m_ChapterIndex - 1, levelBundleManager.GetCurrentLevelBundleKey());
							LoadScene("ScMenuLevel" + (ScMenuChapBase.GetCurrentIsland(levelBundleManager.GetCurrentLevelBundleKey()) + 1).ToString() + PrefMgr.m_Game_Suffix);
						}

					}
					break;
				}
			}

		}

		protected override void OnGUI() {
			base.OnGUI();
            // Nothing of the map is drawn while the scene is being left.
            if( isLeavingScene )
                return;
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height), m_Fond );

			// draw islands
			for(int i=0;i<5;i++)
				m_LIsland[i].Draw();

			// repere
			GUI.DrawTexture( GUIUtility.AdaptToScreenRect( m_AvatarRepereRect, false ), m_AvatarRepereTxt );
		}

		/// <summary>
		/// The order matters. The island and level 0 are stored first, then ChapterManager starts
		/// the chapter, and LevelBank loads the prototype of the currentChapter that the previous
		/// call set.
		/// </summary>
		public static void StartChapter_LL( int which, String levelBundle ) {
			SetCurrentIsland( which, levelBundle );
			ScMenuLevel.SetCurrentLevelToCurrentLevelBundle( 0, levelBundle );
			ChapterManager.instance.StartChapter( which );
			LevelBank.Instance.LoadChapter( ChapterManager.instance.currentChapter.prototype );
		}
	}
}
