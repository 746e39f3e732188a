/*
 * A single button inside the extras popup. Start sets the title font for the current language,
 * places the button at a viewport anchor of the main camera with a local z of -12, and applies its
 * lock material. Each frame it applies that material again and, while the popup is open, accepts a
 * click only when both the press and the release rays hit its own collider. It then loads m_ScName
 * or opens the practice menu through IntroMenu, and clears the popup's open flag.
 */
using UnityEngine;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Utilities;
using Zenject;

namespace TalreLin.Algebra.Menus.Intro.ExtrasMenu {
	/// <summary>
	/// Manages the buttons inside the extras Popup.
	/// </summary>
	public class BT_PopupExtras : MonoBehaviour {
		/// <summary>
		/// With None, an accepted click only clears the popup's open flag.
		/// </summary>
		public enum PopupAction { LoadScene, ChangeSide, None };
		public PopupAction m_SelectedAction = PopupAction.None;
		public bool m_IsUnlocked = true; // @NOTE LOCKS REPLACED BY TOGGLE BUTTON FOR SUPPORT
		[Inject] private AppStatusManager appStatusManager;
		public Font m_NonLatinFont, m_LatinFont;
		public TextMesh m_Title;

		public Vector3 m_ViewPortAnchor;
		public string m_ScName;
		public GameObject m_Popup;

		private Vector3 m_MouseDown = Vector3.zero;

		void Start() {
			// update text contents for the title
			FontUtility.SetSystemFont(appStatusManager.GetCurrentLanguage(), m_LatinFont, m_NonLatinFont, m_Title);

			// positioning
			Camera cam = GameObject.Find( "Main Camera" ).GetComponent<Camera>();
			// The anchor is in viewport units, where 0 to 1 spans the camera view. The world
			// point's z is then replaced below.
			transform.position = cam.ViewportToWorldPoint( m_ViewPortAnchor );
			Vector3 pos = transform.localPosition;
			pos.z = -12;
			transform.localPosition = pos;

			// Update lock state
			UpdateUnlockState();

		}

		public void UpdateUnlockState() {

			// The flag is forced to true on every call, so the unlocked material is always the one
			// applied.
			m_IsUnlocked = true;
			// updateLock graphicly
			transform.Find( "ExtrasBTRender" ).GetComponent<Renderer>().material = (m_IsUnlocked)? ExtrasPopup.m_MatBtUnlocked : ExtrasPopup.m_MatBtLocked;
		}

		void Update() {

			// update buttons
			UpdateUnlockState();

			UpdateButtonVisibility();
		}

		void OnEnable() {
			// Each time a ChangeSide button is enabled, its title is reset to the localized
			// "Intro.SideB" text.
			if (m_SelectedAction == PopupAction.ChangeSide)
				m_Title.text = TextManager.Instance.Get("Intro.SideB");
		}

		void UpdateButtonVisibility() {

			if( ExtrasPopup.m_IsOpen ) {


				// The press position is kept so that, on release, both the press and the release
				// must land on this button.
				if( Input.GetMouseButtonDown( 0 ) )
					m_MouseDown = Input.mousePosition;

				if( Input.GetMouseButtonUp( 0 ) ) {
					Ray ray_down = Camera.main.ScreenPointToRay( m_MouseDown );
					Ray ray_up = Camera.main.ScreenPointToRay( Input.mousePosition );
					RaycastHit hit;
					// Both rays are cast up to 1000 units against this button's collider only.
					if( GetComponent<Collider>().Raycast( ray_down, out hit, 1000.0F ) ) {
						if( hit.collider == GetComponent<Collider>() ) {

							if( GetComponent<Collider>().Raycast( ray_up, out hit, 1000.0F ) ) {
								if( hit.collider == GetComponent<Collider>() ) {

									if( !m_IsUnlocked )
										return;

									switch( m_SelectedAction ) {
										case PopupAction.LoadScene:
										IntroMenu.instance.LoadScene( m_ScName );
										break;
										case PopupAction.ChangeSide:
										IntroMenu.instance.OnClickLoadPracticeMenu();
										break;
									}

									// Only the shared static flag is cleared. Show is not called
									// here, so the popup's objects and colliders keep their state.
									ExtrasPopup.m_IsOpen = false;

								}
							}

						}
					}
				}

			}

		}

	}

}
