/*
 * Shows the intro as two avatar speech lines, then leaves for gameplay or for the level menu.
 * Awake fits the Skip button to the screen, creates and starts its own ActionManager, and takes
 * the MthDecorAvatar singleton. Start queues a series made of a 5-second wait and two speech
 * actions. FixedUpdate drives both the action manager and the avatar, and OnGUI draws the avatar
 * and the Skip button until m_HasFinished is set. In this class, only a Skip press leads to
 * LoadFirstLevel. The static m_IsLaunchedFromProfile chooses between starting chapter 0 in
 * MathPlay and returning to the current island's level menu.
 */
using UnityEngine;
using TalreLin.Algebra;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.App;
using Zenject;
using TalreLin.LegacyGUIElements;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GUITexture = TalreLin.LegacyGUIElements.GUITexture;

namespace TalreLin.Algebra.Menus.DB2 {
	//-----------------------------------------------------------------------------------------------
	public class ScIntroDreamMovie : Menu {
		/// <summary>
		/// Because it is static, the value is kept across instances and scene loads. The default of
		/// true sends the player to the first level.
		/// </summary>
		public static bool m_IsLaunchedFromProfile = true;
		[Inject] private ILevelBundleManager levelBundleManager;

		public ActionManager actionManager;
		public GameObject m_ButSkip;

		private bool m_HasFinished = false;
		private MthDecorAvatar m_DecorAvatar;
		private ActionSerie m_ASerie;
	//-----------------------------------------------------------------------------------------------
		public override void Awake() {
			// set up
			m_ButSkip.GetComponent<GUITexture>().pixelInset = GUIUtility.AdaptToScreenRect( m_ButSkip.GetComponent<GUITexture>().pixelInset, false );

			// start up
			actionManager = new ActionManager();
			// The manager has to exist before Start, which adds the speech series to it.
			actionManager.Start();
			m_DecorAvatar = MthDecorAvatar.GetInstance();
		}

		private void Start() {

			m_DecorAvatar.Start();

			// avatar speaks after a short wait
			m_ASerie = new ActionSerie();
			float height = GUIUtility.IpadScreen.y - 100;
			MthDecorAvatar.GetInstance().m_ShowAvatar = false;
			ActionAvatarSpeak act1 = new ActionAvatarSpeak( "Intro.IntroVideo", 3, 0, height, 3, true, 10.0f );
			ActionAvatarSpeak act2 = new ActionAvatarSpeak( "Intro.IntroVideo2", 3, 0, height, 3, true, 10.0f );
			m_ASerie.AddAction( new ActionWait( 5.0f ) );
			m_ASerie.AddAction( act1 );
			m_ASerie.AddAction( act2 );
			// The series is started first and then handed to actionManager, which advances it from
			// FixedUpdate.
			m_ASerie.StartAction();
			actionManager.Add( m_ASerie );
		}

		public void FixedUpdate() {
			actionManager.FixedUpdate();
			m_DecorAvatar.FixedUpdate();
		}

		public void Update() {
			if( m_ButSkip != null && MouseFinger.TestButtonDown( m_ButSkip.GetComponent<GUITexture>() ) ) {
				MthDecorAvatar.GetInstance().HideText();
				// The series is removed before leaving, so the queued speech stops being advanced
				// while the scene changes.
				actionManager.Remove( m_ASerie );
				LoadFirstLevel();
			}
		}

		protected override void OnGUI() {
			base.OnGUI();
			// Once LoadFirstLevel has set m_HasFinished, the avatar and the Skip button are no
			// longer drawn, but base.OnGUI still runs.
			if( m_HasFinished )
				return;
			m_DecorAvatar.OnGUI();

			ActionFirstPage.DrawButtonText( m_ButSkip, "Skip", ActionFirstPage.TextAlignment.Centered );
		}

		private void LoadFirstLevel() {
			m_HasFinished = true;
			// The other branch builds the menu scene name from the island index plus one. For
			// example, island 0 gives "ScMenuLevel1" followed by the game suffix.
			if (m_IsLaunchedFromProfile) {
				// The level count is computed before the chapter is started and the level chosen.
				ScMenuLevel.ComputeMaxNbLevels(levelBundleManager);
				ScMenuChap_DB2.StartChapter_LL(0, levelBundleManager.GetCurrentLevelBundleKey());
				profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(0, 0);
				LoadScene("MathPlay");
			} else
				LoadScene("ScMenuLevel" + (ScMenuChapBase.GetCurrentIsland(levelBundleManager.GetCurrentLevelBundleKey()) + 1).ToString() + PrefMgr.m_Game_Suffix);
		}
	}
}
