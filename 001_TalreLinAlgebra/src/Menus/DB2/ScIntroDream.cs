/*
 * Plays a seven-frame storyboard intro, then hands off to the first level. Start finds the objects
 * named "storyboard0" to "storyboard6", sizes each to the full screen width with a height scaled
 * from the standard screen, and hides all but the first. Update moves on one frame every three
 * seconds, and after the last frame it calls LoadFirstLevel once, guarded by isFinished. A press
 * on the Skip button calls LoadFirstLevel directly. LoadFirstLevel starts chapter 0 of the current
 * level bundle, sets sub-level 0,0 as the level to load and opens the MathPlay scene.
 */
using UnityEngine;
using TalreLin.Algebra;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.App;
using Zenject;
using TalreLin.LegacyGUIElements;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace TalreLin.Algebra.Menus.DB2 {
	//-----------------------------------------------------------------------------------------------
	public class ScIntroDream : Menu {
		private readonly GameObject[] m_AStoryBoard = new GameObject[7];
		private float timeStart;
		private int currentIndex;
		[Inject] private ILevelBundleManager levelBundleManager;
		private bool isFinished = false;

		public GameObject m_ButSkip;
	//-----------------------------------------------------------------------------------------------
		void Start() {
			for( int i = 0; i < m_AStoryBoard.Length; i++ ) {
				m_AStoryBoard[i] = (GameObject)GameObject.Find( "storyboard" + i );
				// If the screen is twice the standard width, scale is 2, so the image height
				// becomes standard height × 0.753 × 2 and the aspect ratio is kept.
				float scale = Screen.width / ScreenManager.ScreenStandard.width;
				float height = ScreenManager.ScreenStandard.height * 0.753f * scale;
				// The inset starts at minus half the width and minus half the height, so each
				// image is centred on its GUITexture's position.
				m_AStoryBoard[i].GetComponent<GUITexture>().pixelInset = new Rect( -Screen.width / 2, -height / 2f, Screen.width, height );
				if( i > 0 )
					m_AStoryBoard[i].SetActive( false );

				timeStart = Time.time;
				currentIndex = 0;
			}

			m_ButSkip.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect( m_ButSkip.GetComponent<GUITexture>().pixelInset, false );
		}
 
		public void Update() {
			if(  Time.time > timeStart + 3 ) {
				currentIndex++;
				// Once the index passes the last frame, the last image stays shown. timeStart is
				// no longer reset, so this branch is reached on every later frame, which is why
				// isFinished is needed.
				if( currentIndex < m_AStoryBoard.Length ) {
					m_AStoryBoard[currentIndex-1].SetActive( false );
					m_AStoryBoard[currentIndex].SetActive( true );
					timeStart = Time.time;
				}
				else if (!isFinished) {
					LoadFirstLevel();
					isFinished = true;
				}
			}

			if( m_ButSkip != null && MouseFinger.TestButtonDown( m_ButSkip.GetComponent<GUITexture>() ) ) {
				LoadFirstLevel();
			}
		}

		protected override void OnGUI() {
			base.OnGUI();
			ActionFirstPage.DrawButtonText( m_ButSkip, "Skip", ActionFirstPage.TextAlignment.Centered );
		}

		private void LoadFirstLevel() {
			ScMenuChap_DB2.StartChapter_LL(0, levelBundleManager.GetCurrentLevelBundleKey());
			profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(0,0);
			LoadScene("MathPlay");
		}
	}
}
