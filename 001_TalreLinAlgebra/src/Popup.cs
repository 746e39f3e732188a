/*
 * Shows a localized message in front of the main camera and blocks mouse input while it is up. It
 * destroys itself once m_Timer seconds have passed since Start, or when clicked.
 */
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Utilities;
using UnityEngine;
public class Popup : MonoBehaviour
{
	public string m_MyMessage;

	private float m_TimeStamp;

	public float m_Timer = 1f;

	public TextMesh m_Message;

	public GameObject m_Render;

	public TextMeshLocalizer m_AutoTrad;

	private void Start()
	{
		m_TimeStamp = Time.time;
		SetMessage(m_MyMessage, _useTextMgr: true);
		if (Camera.main != null)
		{
			// Puts the popup 2 units along world z from the camera and scales it to the
			// orthographic size, so a size of 5 gives a scale of 5 by 4.
			base.transform.position = ((Component)Camera.main).transform.position + new Vector3(0f, 0f, 2f);
			float orthographicSize = Camera.main.orthographicSize;
			base.transform.localScale = new Vector3(orthographicSize, orthographicSize * 0.8f, 1f);
		}
		// Kill is the only method here that clears this flag.
		MouseController.m_InputBlocked = true;
	}

	public void SetMessage(string _message, bool _useTextMgr = false)
	{
		m_MyMessage = _message;
		m_AutoTrad.Key = _message;
		m_AutoTrad.m_UseTextMgr = _useTextMgr;
		m_AutoTrad.SetText(_message);
	}

	private void Kill()
	{
		Object.Destroy(base.gameObject);
		MouseController.m_InputBlocked = false;
	}

	private void Update()
	{
		// With m_Timer at 1, the popup is killed on the first frame after more than one second has
		// passed.
		if (Time.time - m_TimeStamp > m_Timer)
		{
			Kill();
		}
	}

	private void OnMouseUpAsButton()
	{
		Kill();
	}
}
