/*
 * When the component starts, it passes the injected AppStatusManager's current language, both
 * serialized fonts and the single serialized Text to FontUtility.SetSystemFont.
 */
using TalreLin.Algebra.App;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace TalreLin.Algebra.Utilities
{
	
	public class NonLatinFontTextUpdater : MonoBehaviour
	{
		[Inject]
	    private AppStatusManager appStatusManager;
		
		[SerializeField]
		private Font    nonLatinFont        = default( Font );

		[SerializeField]
		private Font    latinFont           = default( Font );

		[SerializeField]
		private Text    text                = default( Text );
		
		private void Start()
		{
			FontUtility.SetSystemFont( appStatusManager.GetCurrentLanguage(),
                                    latinFont,
                                    nonLatinFont,
                                    new Text[] { text } );
		}
	}
}
