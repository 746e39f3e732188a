/*
 * Loads stored app settings once when Zenject initializes it, applies them to audio, language and
 * card-size state, and writes them back on Save. Initialize reads an AppStatus record from the
 * injected storage under StorageKey, or starts from a fresh one, then copies its tutorial flag and
 * language into fields and passes its volumes to AudioManager. Between those calls the live values
 * sit in fields and AudioManager, not in appStatus; Save gathers them into the record before
 * storing it, so Save needs Initialize to have run first, as appStatus is null until Load.
 */
using System;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Localization;
using UnityEngine;
using Zenject;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.App
{
	public class AppStatusManager : IInitializable, ITickable
	{
		public const string StorageKey = "AppStatus";


		public enum EditorMode
		{
			Normal,
			Debug
		}

		public static bool LogTextInconsistencies = true;
		public static EditorMode editorMode = EditorMode.Normal;

		public static bool UseDoubleClickControl = false;

		// Use trash killer that is placed in the upper corner
		public static bool UseKillBubbleCorner = true;

		public const bool isProdVersion = true;

		public const bool ShowVersion = false;

		public const bool canLoadFromExternDataFolder = true;

		private const bool localGameTrackingEnabled = false;

		public const bool ConserveGUIRatio = false;

		public const bool ShowRadarWhenWrong = false;

		private readonly IFullDataStorage storage;

		private AppStatus appStatus;

		/// <summary>
		/// Guards Initialize against running twice. If Load throws, the state stays Loading, so
		/// later Initialize calls return early rather than retry.
		/// </summary>
		private LoadingState loadingState = LoadingState.Unloaded;

		private TextManager.Language currentLanguage;

		public enum Screen
		{
			Large,
			Small,
			Max
		};

		public Screen screen = Screen.Small;
		static public DateTime StopDate
		{
			get;
		} = new DateTime (3000, 1, 1);
		public static readonly int m_PrefsVersion = 1; // Increase when prefsformat changes
		public static readonly bool m_ShowRadarWhenWrong = false;

		/// <summary>
		/// Working copy of the tutorial flag; appStatus.showTutorials only takes it on Save.
		/// </summary>
		private bool showTutorials = true;

		private AppStatusManager(IFullDataStorage storage)
		{
			this.storage = storage;
		}

		public void Initialize()
		{
			if (loadingState != LoadingState.Unloaded)
				return;
			else
				loadingState = LoadingState.Loading;
			Debug.Log("Starting: " + GetFullDisplayVersionNumber());
			try
			{
				Load();
			}
			catch (Exception e)
			{
				Debug.LogError("Failed loading prefs");
				Debug.LogException(e);
				throw (e);
			}

			loadingState = LoadingState.Loaded;
		}

		public string GetFullDisplayVersionNumber()
		{
			return BuildEnv.instance.GetFullVersionNumber () ?? "";
		}

		public static float CardZoomFactor { get; private set; }
		public static float CardFingerDistanceY { get; private set; }
		public static float CardSize { get; private set; }

		public void NextLanguage()
		{
			int count = TextManager.supportedLanguages.Length;
			// Example: with 5 supported languages and the current one at index 4, (4 + 1) % 5 = 0
			// wraps to the first; a current language not in the list gives -1, and (-1 + 1) % 5
			// also lands on index 0.
			int idx = (TextManager.GetSupportedLanguageIndex(currentLanguage) + 1) % count;
			currentLanguage = TextManager.supportedLanguages[idx];
		}

		public void SetCurrentLanguage(TextManager.Language language)
		{
			// -1 means the language is missing from supportedLanguages, and the first entry
			// becomes the fallback, so that array must hold at least one language.
			if (TextManager.GetSupportedLanguageIndex (language) == -1) {
				TextManager.Language fallbackLanguage = TextManager.supportedLanguages [0];
				Debug.Log ("Language " + language.ToString () + " not supported in this build, falling back to " + fallbackLanguage.ToString ());
				language = fallbackLanguage;
			}
			currentLanguage = language;
		}

		public TextManager.Language GetCurrentLanguage()
		{
			return currentLanguage;
		}

		public bool GetShowTutorial()
		{
			return showTutorials;
		}

		public void ToggleShowTutorial()
		{
			// This flips only the in-memory flag; Save copies it into appStatus.
			showTutorials = !showTutorials;
		}

		private void Load()
		{
			// With no stored key, a fresh AppStatus supplies the defaults; its language is then
			// null, which StringToLanguage turns into the system default.
			appStatus = storage.HasKey(StorageKey) ? storage.Get<AppStatus>(StorageKey) : new AppStatus();
			showTutorials = appStatus.showTutorials;
			// DetectDeviceScreen returns Large, so Load applies card size 72 and zoom 1.
			SetScreen(DetectDeviceScreen());

			AudioManager.AddMusicVol(appStatus.musicVol);
			AudioManager.AddSoundEffectVol(appStatus.soundEffectVol);

			// When the options menu can't be shown, the stored language is ignored and the system
			// language is used instead.
			if (ProfileContext.AppContextService.CanShowOptionsMenu())
			{
				SetCurrentLanguage(StringToLanguage(appStatus.language, DefaultSystemLanguage()));
			}
			else
			{
				SetCurrentLanguage(DefaultSystemLanguage());
			}
		}

		/// <summary>
		/// Moves an integer Language entry in PlayerPrefs to a LanguageName entry holding the enum
		/// name, then deletes the old key; on Android, four languages are first replaced by the
		/// system default.
		/// </summary>
		private static void UpgradePrefsFormat()
		{
			if (PlayerPrefs.HasKey("Language"))
			{
				var oldLang = (TextManager.Language)PlayerPrefs.GetInt("Language");
				if (Application.platform == RuntimePlatform.Android)
				{
					switch (oldLang)
					{
						case TextManager.Language.Norwegian:
						case TextManager.Language.Korean:
						case TextManager.Language.Spanish:
						case TextManager.Language.Swedish:
							oldLang = DefaultSystemLanguage();
							break;
					}
				}
				PlayerPrefs.SetString("LanguageName", oldLang.ToString());
				PlayerPrefs.DeleteKey("Language");
			}
		}

		public static TextManager.Language StringToLanguage(string languageVal, TextManager.Language defaultLanguage)
		{
			TextManager.Language newLang = defaultLanguage;
			if (languageVal != null)
			{
				try
				{
					// IsDefined with a string matches enum names exactly, case included, so
					// "German" parses while "german" or "3" keeps the default.
					if (Enum.IsDefined(typeof(TextManager.Language), languageVal))
					{
						newLang = (TextManager.Language)Enum.Parse(typeof(TextManager.Language), languageVal, true);
					}
				}
				catch (Exception e)
				{
					Debug.LogError("Couldn't convert language '" + languageVal + " to Language enum: " + e.Message);
				}
			}
			return newLang;
		}

		/// <summary>
		/// Chinese maps to ChineseSimplified and every unlisted language falls through to English;
		/// the result may still be unsupported in the build, which SetCurrentLanguage handles by
		/// falling back.
		/// </summary>
		public static TextManager.Language DefaultSystemLanguage()
		{
			switch (Application.systemLanguage)
			{
				case SystemLanguage.Italian:
					return TextManager.Language.Italian;
				case SystemLanguage.Spanish:
					return TextManager.Language.Spanish;
				case SystemLanguage.Swedish:
					return TextManager.Language.Swedish;
				case SystemLanguage.French:
					return TextManager.Language.French;
				case SystemLanguage.Norwegian:
					return TextManager.Language.Norwegian;
				case SystemLanguage.Portuguese:
					return TextManager.Language.Portuguese;
				case SystemLanguage.Danish:
					return TextManager.Language.Danish;
				case SystemLanguage.German:
					return TextManager.Language.German;
				case SystemLanguage.Russian:
					return TextManager.Language.Russian;
				case SystemLanguage.Korean:
					return TextManager.Language.Korean;
				case SystemLanguage.Chinese:
					return TextManager.Language.ChineseSimplified;
				case SystemLanguage.Finnish:
					return TextManager.Language.Finnish;
				case SystemLanguage.Dutch:
					return TextManager.Language.Dutch;
				case SystemLanguage.Basque:
					return TextManager.Language.Basque;
				case SystemLanguage.Estonian:
					return TextManager.Language.Estonian;
				case SystemLanguage.Turkish:
					return TextManager.Language.Turkish;
				case SystemLanguage.Czech:
					return TextManager.Language.Czech;
				case SystemLanguage.Lithuanian:
					return TextManager.Language.Lithuanian;
				case SystemLanguage.Hungarian:
					return TextManager.Language.Hungarian;
				case SystemLanguage.Japanese:
					return TextManager.Language.Japanese;
				case SystemLanguage.SerboCroatian:
					return TextManager.Language.SerboCroatian;
				case SystemLanguage.Polish:
					return TextManager.Language.Polish;
				case SystemLanguage.Ukrainian:
					return TextManager.Language.Ukrainian;
			}
			return TextManager.Language.English;
		}

		public void Save()
		{
			// Stored as the enum name, the form StringToLanguage reads back in Load.
			appStatus.language = currentLanguage.ToString();
			appStatus.showTutorials = showTutorials;
			// Volumes come from AudioManager's values, so volume changes made there are saved
			// without passing through this class.
			appStatus.musicVol = AudioManager.m_MusicVol;
			appStatus.soundEffectVol = AudioManager.m_SoundEffectVol;
			storage.Set(StorageKey, appStatus);
		}

		public static bool CanLoadFromExternDataFolder()
		{
			return false;
		}

		private void SetScreen(Screen screen)
		{
			this.screen = screen;

			// Screen.Max has no case, so the card statics would keep their earlier values, which
			// start at 0.
			switch (screen)
			{
				case Screen.Large:
					{
						CardSize = 72;
						CardZoomFactor = 1;
						CardFingerDistanceY = 0;
					}
					break;
				case Screen.Small:
					{
						CardSize = 72;
						CardZoomFactor = CardSize/72;
						CardFingerDistanceY = 0;
					}
					break;
			}
		}

		private static Screen DetectDeviceScreen()
		{
			return Screen.Large;
		}

		public static Vector2 GetCardZoomVector()
		{
			return new Vector2(CardZoomFactor, CardZoomFactor);
		}

		public void Tick()
		{
			// Zenject calls Tick each frame through ITickable; pressing L moves to the next
			// language but does not save it.
			if (Input.GetKeyDown(KeyCode.L))
			{
				NextLanguage();
			}
		}

		public static bool IsPracticeAvailable()
		{
			return true;
		}

		private enum LoadingState
		{
			Unloaded,
			Loading,
			Loaded
		}
	}
}
