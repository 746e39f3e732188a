/*
 * Closes the extras popup when a left click starts and ends on this object's collider. Clicks
 * count only while the popup is open and the intro menu GUI is not disabled. Start pins the button
 * to a viewport point once.
 */
using UnityEngine;

namespace TalreLin.Algebra.Menus.Intro.ExtrasMenu
{
	public class BT_ClosePopupExtras : MonoBehaviour
	{
		public GameObject m_Popup;

		public Vector3 m_ViewPortAnchor;

		private ExtrasPopup m_ExtrasPopUp;

		private Vector3 m_MouseDown = Vector3.zero;

		private void Start()
		{
			Camera camera = GameObject.Find("Main Camera").GetComponent<Camera>();
			base.transform.position = camera.ViewportToWorldPoint(m_ViewPortAnchor);
			Vector3 localPosition = base.transform.localPosition;
			localPosition.z = -12f;
			base.transform.localPosition = localPosition;
			m_ExtrasPopUp = m_Popup.GetComponent<ExtrasPopup>();
		}

		private void Update()
		{
			if (ExtrasPopup.m_IsOpen && !IntroMenu.DisableGUI)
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
					// The press and the release must both hit this collider, so dragging off the
					// button before releasing does not close the popup.
					if (GetComponent<Collider>().Raycast(ray, out hitInfo, 1000f) && hitInfo.collider == GetComponent<Collider>() && GetComponent<Collider>().Raycast(ray2, out hitInfo, 1000f) && hitInfo.collider == GetComponent<Collider>())
					{
						m_ExtrasPopUp.Show(_Show: false);
					}
				}
			}
		}
	}
}
