/*
 * Places a button at a viewport anchor every frame. While the extras popup is closed and the
 * m_ActOpenable check allows it, a press and release over its collider raises m_OpenPopupClicked.
 * The subscriber decides whether to call ShowExtrasPopup, which activates the popup, opens it and
 * hides the notification renderer. Start picks the title font from the current language.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;
using System;
using UnityEngine;
using Zenject;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

namespace TalreLin.Algebra.Menus.Intro.ExtrasMenu
{
	public class BT_OpenPopupExtras : MonoBehaviour
	{
		public delegate bool BoolAction();

		[Inject] private AppStatusManager appStatusManager;

		public Font m_NonLatinFont;

		public Font m_LatinFont;

		public TextMesh m_Title;

		public Vector3 m_ViewPortAnchor;

		public GameObject m_Popup;

		public Renderer m_NotifRenderer;

		private Vector3 m_MouseDown = Vector3.zero;

		/// <summary>
		/// When no handler is attached the button counts as openable; with several handlers, only
		/// the last handler's return value is used.
		/// </summary>
		public event BoolAction m_ActOpenable;

		public event Action m_OpenPopupClicked;

		private void Start()
		{
			FontUtility.SetSystemFont(appStatusManager.GetCurrentLanguage(), m_LatinFont, m_NonLatinFont, m_Title);
			// Moves the anchor by one thirtieth of the gap between the screen aspect and the
			// reference aspect. If the screen aspect is 0.3 wider than the reference, x grows by
			// 0.01; a narrower screen moves the button left.
			m_ViewPortAnchor.x += ((float)Screen.width / (float)Screen.height - GUIUtility.RefScreen.x / GUIUtility.RefScreen.y) / 30f;
		}

		private void Update()
		{
			UpdateButtonPosition();
			UpdateButtonVisibility();
		}

		private void UpdateButtonPosition()
		{
			Camera main = Camera.main;
			// Repositioning runs every frame, so the button follows camera or resolution changes.
			base.transform.position = main.ViewportToWorldPoint(m_ViewPortAnchor);
			Vector3 localPosition = base.transform.localPosition;
			localPosition.z = -10f;
			base.transform.localPosition = localPosition;
		}

		private void UpdateButtonVisibility()
		{
			if (!ExtrasPopup.m_IsOpen && (this.m_ActOpenable == null || this.m_ActOpenable()))
			{
				if (Input.GetMouseButtonDown(0))
				{
					m_MouseDown = Input.mousePosition;
				}
				if (Input.GetMouseButtonUp(0))
				{
					Ray ray = Camera.main.ScreenPointToRay(m_MouseDown);
					Ray ray2 = Camera.main.ScreenPointToRay(Input.mousePosition);
					RaycastHit hitInfo;
					// Both the press and release positions must hit this collider, and the event
					// fires only if a handler is attached.
					if (GetComponent<Collider>().Raycast(ray, out hitInfo, 1000f) && hitInfo.collider == GetComponent<Collider>() && GetComponent<Collider>().Raycast(ray2, out hitInfo, 1000f) && hitInfo.collider == GetComponent<Collider>() && this.m_OpenPopupClicked != null)
					{
						this.m_OpenPopupClicked();
					}
				}
			}
		}

		public void ShowExtrasPopup()
		{
			m_Popup.SetActive(value: true);
			m_Popup.GetComponent<ExtrasPopup>().Show(_Show: true);
			if (!(m_NotifRenderer == null))
			{
				m_NotifRenderer.enabled = false;
			}
		}
	}
}
