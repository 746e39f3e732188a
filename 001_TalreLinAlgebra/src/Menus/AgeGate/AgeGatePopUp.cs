/*
 * Age gate that runs a stored action only after its collider is pressed and held for more than
 * three seconds. Open stores the action and marks the gate open. Each Update shows or hides the
 * collider and all renderers to match IsOpened, then fires the action once the hold time has
 * passed. Releasing, dragging off, or calling Reset closes the gate and drops the action.
 */
using Zenject;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.App;
using UnityEngine;

namespace TalreLin.Algebra.Menus.AgeGate
{
	public class AgeGatePopUp : MonoBehaviour
	{
		[Inject]
		private TextManager textManager;

		[Inject]
		private AppStatusManager appStatusManager;

		public Font m_NonLatinFont;
		public Font m_LatinFont;

		public TextMesh m_Title;
		public TextMesh m_Content;

		private const float m_InputDuration = 3f;
		public delegate void PassThroughAction();
		private event PassThroughAction m_Action;
		private float m_StartInputTime;

		public bool IsOpened { get; private set; }

		private void Awake()
		{
			// Chooses the Latin or non-Latin font by the current language, and sets each text's
			// renderer material to match that font.
			bool isLatin = textManager.IsLatinLanguage(appStatusManager.GetCurrentLanguage());

			m_Title.font = isLatin ? m_LatinFont : m_NonLatinFont;
			m_Title.GetComponent<Renderer>().material = isLatin ? m_LatinFont.material : m_NonLatinFont.material;

			m_Content.font = isLatin ? m_LatinFont : m_NonLatinFont;
			m_Content.GetComponent<Renderer>().material = isLatin ? m_LatinFont.material : m_NonLatinFont.material;
		}

		public void Open(PassThroughAction _Action)
		{
			m_Action = _Action;
			IsOpened = true;
		}

		public void Update() {
			GetComponent<Collider>().enabled = IsOpened;
			GetComponent<Renderer>().enabled = IsOpened;
			Renderer[] renderers = GetComponentsInChildren<Renderer>();
			foreach ( Renderer r in renderers ) {
				r.enabled = IsOpened;
			}

			// A start time of 0 means no press is in progress. For a press at 10.0 s, the action
			// fires on the first frame after 13.0 s. Reset then clears the state, so the action
			// runs once.
			if (m_StartInputTime != 0f && m_StartInputTime + 3f < Time.time)
			{
				m_Action();
				Reset();
			}
		}

		public void Reset()
		{
			IsOpened = false;
			m_StartInputTime = 0f;
			m_Action = null;
		}

		/// <summary>
		/// Releasing before the hold completes cancels and closes the gate.
		/// </summary>
		private void OnMouseUp()
		{
			Reset();
		}

		private void OnMouseExit()
		{
			if (m_StartInputTime != 0f)
			{
				Reset();
			}
		}

		private void OnMouseDown()
		{
			// Only the first press records a time, so repeated down events don't restart the hold.
			if (m_StartInputTime == 0f)
			{
				m_StartInputTime = Time.time;
			}
		}

	}
}
