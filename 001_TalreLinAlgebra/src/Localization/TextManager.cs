/*
 * Holds one key-to-text dictionary per Language, loaded from text resources when the object is
 * built, together with each language's culture name (its extension) and a Latin-script flag. The
 * constructor stores itself in the static Instance, loads each language and then cross-checks the
 * keys. The static lookups GetExtension and GetLanguageFromExtension read Instance, so they need a
 * constructed object. Get looks the key up in the dictionary of the language that AppStatusManager
 * reports and formats it with string.Format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TalreLin.Algebra.App;
using UnityEngine;
namespace TalreLin.Algebra.Localization
{
	public class TextManager
	{
		public enum Language
		{
			English = 0,
			French = 1,
			Norwegian = 2,
			Swedish = 3,
			Spanish = 4,
			Korean = 5,
			Italian = 6,
			Portuguese = 7,
			Danish = 8,
			German = 9,
			Russian = 10,
			ChineseSimplified = 11,
			ChineseTraditional = 12,
			Finnish = 13,
			Dutch = 14,
			Basque = 15,
			Estonian = 16,
			Turkish = 17,
			Czech = 18,
			Lithuanian = 19,
			Hungarian = 20,
			Japanese = 21,
			SerboCroatian = 22,
			Galego = 23,
			Polish = 24,
			Romanian = 25,
			Ukrainian = 26,
            Max = 27
		}
		
		/// <summary>
		/// Holds every value from 0 to Max - 1 in order, so a language's index equals its enum
		/// value.
		/// </summary>
		public readonly static Language[] supportedLanguages = AllLanguages();
		
		private static Language[] AllLanguages()
		{
			Language[] ll  = new Language[((int)Language.Max)];
			for (byte i = 0; i < (byte)Language.Max; i++) {ll[i] = (Language)i;}
			return ll;
		}

        public static int GetSupportedLanguageIndex(Language _Language)
        {
            // Returns -1 only for values outside the array, such as Max.
            int iRes = -1;
            for (int i =0; i < supportedLanguages.Length; i++)
            {
                if (supportedLanguages[i] == _Language)
                {
                    iRes = i;
                    break;
                }
            }

            return iRes;
        }

        readonly private AppStatusManager appStatusManager;
		
		public TextManager( AppStatusManager appStatusManager )
		{
            // Instance is set before loading, and a second construction replaces it.
            Instance = this;
			this.appStatusManager = appStatusManager;
			// Each call adds to three maps, so loading the same language twice throws; the culture
			// name also becomes the extension that GetLanguageFromExtension searches.
			LoadDictionary( Language.English, "en-US");
			LoadDictionary( Language.French, "fr-FR");
			LoadDictionary( Language.Norwegian, "no-NO");
			LoadDictionary( Language.Swedish, "sv-SE");
			LoadDictionary( Language.Spanish, "es-ES");
			LoadDictionary( Language.Korean, "ko-KR", IsLatin:false);
			LoadDictionary( Language.Italian, "it-IT");
			LoadDictionary( Language.Portuguese, "pt-PT");
			LoadDictionary( Language.Danish, "da-DK");
			LoadDictionary( Language.German, "de-DE");
			LoadDictionary( Language.Russian, "ru-RU", false);
			LoadDictionary( Language.ChineseSimplified, "zh-CN", IsLatin:false);
            LoadDictionary(Language.ChineseTraditional, "zh-TW", IsLatin: false);
            LoadDictionary( Language.Finnish, "fi-FI");
			LoadDictionary( Language.Dutch, "nl-NL");
			LoadDictionary( Language.Basque, "eu-ES");
			LoadDictionary( Language.Estonian, "et-EE");
			LoadDictionary( Language.Turkish, "tr-TR", IsLatin:false);
			LoadDictionary( Language.Czech, "cs-CZ", IsLatin:false);
			LoadDictionary( Language.Lithuanian, "lt-LT", IsLatin:false);
			LoadDictionary( Language.Hungarian, "hu-HU");
			LoadDictionary( Language.Japanese, "ja-JP", IsLatin: false);
            LoadDictionary(Language.SerboCroatian, "sr-SP", IsLatin: false);
            LoadDictionary(Language.Galego, "gl-ES");
			LoadDictionary( Language.Romanian, "ro-RO", IsLatin: false);
			LoadDictionary( Language.Polish, "pl-PL", IsLatin: false);
			LoadDictionary( Language.Ukrainian, "uk-UA", IsLatin: false);

            CheckDictionaries();
		}

        private void CheckDictionaries()
        {
            // Each other dictionary is compared both ways with the first one in the map's
            // enumeration, so a key is reported when either side lacks it; two other dictionaries
            // are never compared directly.
            Dictionary<string, string>[] dicos = new List<Dictionary<string, string>>(translationMap.Values).ToArray();
            for (int i = 1; i < dicos.Length; i++)
            {
                CompareDictionaries(dicos[0], dicos[i]);
                CompareDictionaries(dicos[i], dicos[0]);
            }
        }

        private void CompareDictionaries(Dictionary<string, string> dictionary, Dictionary<string, string> dictionary2)
        {
            foreach (string key in dictionary.Keys)
            {
                if (!dictionary2.ContainsKey(key))
                {
                    string dico2Name = "Unknown Dico";
                    if (dictionary2.ContainsKey("LanguageName"))
                    {
                        dico2Name = dictionary2["LanguageName"];

                    }
                    // Reporting happens only when LogTextInconsistencies is on; the dictionaries
                    // are never changed.
                    if(AppStatusManager.LogTextInconsistencies)
                        Debug.LogError("Dictionary " + dico2Name + " missing key " + key);
                }
            }
        }

        private readonly Dictionary<Language,Dictionary<string,string>> translationMap = new Dictionary<Language, Dictionary<string, string>>();
        private readonly Dictionary<Language, string> extensionMap = new Dictionary<Language, string>();
        private readonly Dictionary<Language, bool> isLatinMap = new Dictionary<Language, bool>();

        public Dictionary<string, string> GetDictionary(Language language)
        {
            // Throws KeyNotFoundException for a language that was never loaded, such as Max.
            return translationMap[language];
        }

        public static string GetExtension(Language language)
        {
                    return Instance.extensionMap[language];
      
        }

        public string Get(string _Key, params object[] _Args)
		{
			// The text acts as a string.Format pattern: "Level {0}" with the argument 3 gives
			// "Level 3", so braces in a text must follow the format rules.
			return string.Format( GetParametrisedWord(_Key), _Args );
		}

        private string GetParametrisedWord(string key)
        {
            Dictionary<string, string> dictionary = GetDictionary(appStatusManager.GetCurrentLanguage());
            if (!dictionary.ContainsKey(key))
            {
                Debug.Log("Localization : Key unknown : " + key);
                // A missing key falls back to the key itself, which then also goes through
                // string.Format.
                return key;
            }
            return dictionary[key];
        }
		
		void LoadDictionary(Language _Language, string _extensionName, bool IsLatin = true)
		{
            if (GetSupportedLanguageIndex(_Language) == -1)
            {
                return;
            }
			// The resource path is "Languages/TalreLin_" plus the culture name, for example
			// "Languages/TalreLin_fr-FR".
			translationMap.Add(_Language, Parse("Languages/TalreLin_" + _extensionName));
            extensionMap.Add(_Language, _extensionName);
            isLatinMap.Add(_Language, IsLatin);

        }

        private static Dictionary<string, string> Parse(string resourceName) {
			TextAsset textAsset = (TextAsset)Resources.Load(resourceName);
			if (textAsset == null || textAsset.text == null) {
				Debug.LogError("No text found for resource: " + resourceName);
				// A missing resource yields an empty dictionary, so every lookup in that language
				// falls back to the key.
				return new Dictionary<string, string>();
			}
			return TranslationParser.parse(CleanXlsmFileContent(textAsset.text));
		}


        public static Language GetLanguageFromCultureInfo(CultureInfo culture)
        {
            Language language = GetLanguageFromExtension(culture.Name);
            if (language == Language.Max)
            {
                // Cultures with no exact match that end in "NO", such as "nb-NO", map to
                // Norwegian; any other miss is logged and returns Max.
                if(culture.Name.Substring(culture.Name.Length-2) == "NO")
                {
                    return Language.Norwegian;
                }
                Debug.Log("Unknown Culture : " + culture.Name);
            }
            return language;
        }

        public static Language GetLanguageFromExtension(string _ext)
        {
            // Max is the not-found result; culture names must match exactly.
            Language language = Language.Max;
 
            Dictionary<Language, string>  dico = Instance.extensionMap;
            foreach(Language language2 in dico.Keys)
            {
                if(dico[language2] == _ext)
                {
                    language = language2;
                    break;
                }
            }

            return language;
        }

         static string CleanXlsmFileContent(string _fileContent)
        {
            // When the content begins with a quote, the text between it and the last quote is
            // kept, then doubled quotes are unescaped: the content "a=""x""" becomes a="x".
            if (_fileContent.Length > 0 && _fileContent[0] == '"')
            {
                int i = _fileContent.LastIndexOf('"');
                _fileContent = _fileContent.Substring(1, i-1);
            }
            return _fileContent.Replace("\"\"", "\"");
        }

        public void AddToDictionary(Language language, string _fileName)
        {
            Debug.Log("AddToDictionary _fileName:" + _fileName);
            Dictionary<string, string> translationMap = Parse(_fileName);
            AddToDictionary(language, translationMap);

        }


        /// <summary>
        /// Keys already present keep their text and only new keys are added; a language that was
        /// never loaded throws.
        /// </summary>
        private void AddToDictionary(Language language, Dictionary<string, string> translationMap)
        {
            Debug.Log("AddToDictionary _Dico:" + language.ToString());
            Dictionary<string, string> _Dico = this.translationMap[language];
            foreach (KeyValuePair<string,string> keyVal in translationMap)
            {
                if (_Dico.ContainsKey(keyVal.Key))
                {
                    Debug.Log("Key : (" + keyVal.Key + ") already exist in Language ("+ language.ToString() +") Dictionnary"); 
                    continue;
                }
                _Dico.Add(keyVal.Key, translationMap[keyVal.Key]);
            }
        }


        public bool IsLatinLanguage( Language language)
        {
            // Returns the flag given when the language was loaded, and throws for a language not
            // loaded.
            return isLatinMap[language];
        }

		public static TextManager Instance;
	}
}
