/*
 * Pressing L cycles to the next language, but only while this component is enabled, and Awake
 * disables it.
 */
using UnityEngine;
using Zenject;
using TalreLin.Algebra.App;
namespace TalreLin.Algebra.Localization
{
	public class EditorLanguageSwitcher : MonoBehaviour {
		[Inject]
		private AppStatusManager appStatusManager;

		void Awake() {
			enabled = false;
		}

		void OnGUI() {
			if (Input.GetKeyDown(KeyCode.L)) {
				appStatusManager.NextLanguage();
			}
		}
	}
}
