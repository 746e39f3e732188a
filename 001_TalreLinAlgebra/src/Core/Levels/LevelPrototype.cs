/*
 * Loads, stores and saves the setup of one puzzle level: the two sides of an equation, the deck,
 * the rules, a timer and many display and effect switches. SetDataFromJson takes a parsed JSON
 * dictionary, reads each setting through the nested JsonLevelData helper, then builds the playable
 * CardLine from the decoded strings and checks the result with EnsureValid. DataToJson goes the
 * other way and writes a "levelId" plus a "config" object with the same keys. CopyTo joins the
 * two: it serializes, parses back and decodes into a new instance. Decoding also writes to static
 * card banks, so it has effects beyond the level object.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Levels
{
	/// <summary>
	/// Holds one level's settings, both as raw decoded strings (the StringPos lists) and as built
	/// card groups (m_EqtLine, m_BestSolution).
	/// </summary>
	public class LevelPrototype
	{
		public string m_FullName;
		/// <summary>
		/// Kept private so that every change goes through SetPreferedCardType, which also rebuilds
		/// the card bank for that type.
		/// </summary>
		private CardPrototype.CardType m_PreferedCardType;
		public string m_IntroTuto;
		/// <summary>
		/// Set on every decode: a level without a "timer" object gets a TimerData that is not in
		/// use.
		/// </summary>
		public TimerData m_Timer;
		public bool m_DisplayRemainingMoves;
		public bool m_FormatInLine;
		public bool m_FxShowChains;
		public bool m_FxDrawXParticles;
		public bool m_FxDrawBox;
		public bool m_FxRadar;
		public bool m_Guidance;
		public bool m_CardHoleMode;
		public bool m_OneCardInDeck;
		public bool m_DisplayLeftSideOnly;
		public bool m_DisplayHorizontaly;
		public bool m_FxCrack;
		public bool m_SoundCrack;
		public HistoryMode m_HistoryMode;
		public int m_BestCountPossible;
		/// <summary>
		/// Built from m_LBestSolution by CreateBestSolution; stays null when that list is empty or
		/// equations are not created.
		/// </summary>
		public CardGroupAdd m_BestSolution;
		public string m_LevelId;
		public int m_NbrStarsRequired;
		/// <summary>
		/// Held in seconds but stored in JSON as whole milliseconds.
		/// </summary>
		public float m_DelayBeforeCardApparition;
		/// <summary>
		/// Raw text lines, set only by ReadJsonText and drawn by OnGUISeeText.
		/// </summary>
		private string[] m_TheLines;
		/// <summary>
		/// Each entry is added to the static EquationCardBank.complexCards list at the start of
		/// every SetDataFromJson call.
		/// </summary>
		public List<ComplexCardPrototype> m_LCardCpx = new List<ComplexCardPrototype> ();
		public List<StringPos> m_LLeftEqt = new List<StringPos> ();
		public List<StringPos> m_LRightEqt = new List<StringPos> ();
		public List<string> m_LDeckCardStr = new List<string> ();
		public List<RlRuleMgr.RuleInfo> m_LRule = new List<RlRuleMgr.RuleInfo> ();
		public CardLine m_EqtLine = new CardLine ();
		public string m_BackgroundImage = "";
		public bool m_ShowStarYum = true;
		public bool m_ShowStarNbCoup = true;
		public string m_NewPowerKey = "";
		/// <summary>
		/// Decoding falls back to Selected when "deckMode" is missing, while CreateEmptyLvlPto sets
		/// Board.
		/// </summary>
		public DeckMode m_DeckMode = DeckMode.Selected;
		public List<StringPos> m_LBestSolution = new List<StringPos> ();

		private static TalreLin.Algebra.Utilities.Log.Logger m_Logger = TalreLin.Algebra.Utilities.Log.LogManager.getLogger (typeof (LevelPrototype), TalreLin.Algebra.Utilities.Log.Level.Error);
		private static string m_DefaultPath = "./Target/";

		internal LevelPrototype ()
		{
		}

		/// <summary>
		/// Builds a blank level whose two sides and best solution each hold a single zero card,
		/// with no deck, no rules and no timer, without going through JSON or EnsureValid.
		/// </summary>
		public static LevelPrototype CreateEmptyLvlPto ()
		{
			LevelPrototype level = new LevelPrototype () {
				m_BackgroundImage = "",
				m_BestCountPossible = 0,
				m_DisplayRemainingMoves = true,
				m_FormatInLine = false,
				m_FullName = "",
				m_FxDrawBox = true,
				m_FxDrawXParticles = true,
				m_FxRadar = true,
				m_FxShowChains = false,
				m_Guidance = true,
				m_HistoryMode = HistoryMode.No,
				m_IntroTuto = "",
				m_LBestSolution = new List<StringPos> (),
				m_CardHoleMode = false,
				m_DeckMode = DeckMode.Board,
				m_NbrStarsRequired = 0
			};
			// The same zero card is also added directly to both CardGroupAdd sides below, so the
			// string lists and the built line agree.
			level.m_LBestSolution.Add (CardPrototypeBank.m_CardZero.ToStrPos ());
			level.m_LDeckCardStr = new List<string> ();
			level.m_LevelId = "";
			level.m_LLeftEqt = new List<StringPos> ();
			level.m_LLeftEqt.Add (CardPrototypeBank.m_CardZero.ToStrPos ());
			level.m_LRightEqt = new List<StringPos> ();
			level.m_LRightEqt.Add (CardPrototypeBank.m_CardZero.ToStrPos ());
			level.m_LRule = new List<RlRuleMgr.RuleInfo> ();
			level.m_PreferedCardType = CardPrototype.CardType.Pokemon;
			// Not in use with a zero duration, so no timer is saved and the gauge depends only on
			// m_DisplayRemainingMoves.
			level.m_Timer = new TimerData (false, 0, false);

			CardLine line = new CardLine ();
			CardGroupAdd leftSide = new CardGroupAdd ();
			line.m_LeftSide = leftSide;
			leftSide.Add (CardPrototypeBank.m_CardZero);
			CardGroupAdd rightSide = new CardGroupAdd ();
			line.m_RightSide = rightSide;
			rightSide.Add (CardPrototypeBank.m_CardZero);
			level.m_EqtLine = line;
			return level;
		}

		/// <summary>
		/// Names the level "file/id", for example "world1" and "L3" give "world1/L3", then decodes
		/// the data, which throws if a required field is missing or EnsureValid fails.
		/// </summary>
		public static LevelPrototype BuildFromJson (IDictionary<string, object> _LevelData, string _FileName, string _LevelId, bool _DoCreateEquation)
		{
			string fullName = _FileName + "/" + _LevelId;
			LevelPrototype level = new LevelPrototype ();
			level.m_LevelId = _LevelId;
			level.m_FullName = fullName;
			level.SetDataFromJson (_LevelData, _DoCreateEquation);
			m_Logger.Debug ("Instantiated Level: {0}, {1}", new object[] { level.m_FullName, level.ToPrettyJson () });
			return level;
		}

		/// <summary>
		/// Only used for debug logging; it serializes the whole level with indentation.
		/// </summary>
		private string ToPrettyJson ()
		{
			IDictionary<string, object> data = DataToJson ();
			m_Logger.Debug ("MyJson: Count {0}", new object[] { data.Count });
			return Json.Serialize (data, true);
		}

		public string FullLevelName ()
		{
			return m_FullName;
		}

		/// <summary>
		/// Keeps the split lines for OnGUISeeText, then parses the same text and decodes it with
		/// equations created.
		/// </summary>
		internal void ReadJsonText (string _Txt)
		{
			m_TheLines = _Txt.Split ('\n');
			IDictionary<string, object> data = (IDictionary<string, object>)Json.Deserialize (_Txt);
			SetDataFromJson (data, true);
		}

		/// <summary>
		/// Writes each element as its text plus an integer position; coordinates are floored, so
		/// (3.7, -1.2) is saved as [3, -2].
		/// </summary>
		private List<IDictionary<string, object>> ExprToJson (List<StringPos> _ExprList)
		{
			List<IDictionary<string, object>> result = new List<IDictionary<string, object>> ();
			foreach (StringPos element in _ExprList) {
				IDictionary<string, object> entry = new Dictionary<string, object> ();
				entry.Add ("elt", element.m_Txt);
				List<object> position = new List<object> ();
				position.Add (Mathf.FloorToInt (element.m_Pos.x));
				position.Add (Mathf.FloorToInt (element.m_Pos.y));
				entry.Add ("position", position);
				result.Add (entry);
			}
			return result;
		}

		/// <summary>
		/// Produces the inverse of SetDataFromJson: the keys written here are the keys the decoder
		/// reads, and values such as enums are written as the strings the decoder matches.
		/// </summary>
		public IDictionary<string, object> DataToJson ()
		{
			IDictionary<string, object> root = new Dictionary<string, object> ();
			root.Add ("levelId", m_LevelId);
			IDictionary<string, object> config = new Dictionary<string, object> ();
			if (m_IntroTuto != "") {
				config.Add ("introTuto", m_IntroTuto);
			}
			config.Add ("expressionLeft", ExprToJson (m_LLeftEqt));
			config.Add ("expressionRight", ExprToJson (m_LRightEqt));
			config.Add ("deck", m_LDeckCardStr);
			List<IDictionary<string, object>> rules = new List<IDictionary<string, object>> ();
			List<string> bestSolution;
			foreach (RlRuleMgr.RuleInfo rule in m_LRule) {
				IDictionary<string, object> ruleEntry = new Dictionary<string, object> ();
				ruleEntry.Add ("name", rule.m_Txt);
				string ruleConfig = "";
				// A rule that is not used gets an empty config; a used one gets "auto" or
				// "notauto", which decode back to the same flags.
				if (rule.m_Used) {
					ruleConfig = rule.m_Auto ? "auto" : "notauto";
				}
				ruleEntry.Add ("config", ruleConfig);
				rules.Add (ruleEntry);
			}
			config.Add ("rules", rules);
			// Written in lower case because DecodePreferedCardType only accepts "transparent",
			// "letter" or "pokemon".
			config.Add ("preferedCardType", m_PreferedCardType.ToString ().ToLower ());
			// The timer is only written when in use; on reload its absence gives a timer not in
			// use again.
			if (m_Timer.m_InUse) {
				IDictionary<string, object> timer = new Dictionary<string, object> ();
				timer.Add ("duration", m_Timer.m_TimeMax);
				timer.Add ("visible", m_Timer.m_IsVisible);
				config.Add ("timer", timer);
			}
			config.Add ("displayRemainingMoves", m_DisplayRemainingMoves);
			config.Add ("formatInLine", m_FormatInLine);
			config.Add ("guidance", m_Guidance);
			config.Add ("historyMode", m_HistoryMode.ToString ());
			config.Add ("bestCount", m_BestCountPossible);
			config.Add ("cardHole", m_CardHoleMode);
			config.Add ("OneCardInDeck", m_OneCardInDeck);
			config.Add ("LeftSideOnly", m_DisplayLeftSideOnly);
			config.Add ("DisplayHorizontaly", m_DisplayHorizontaly);
			config.Add ("NbrStarsRequired", m_NbrStarsRequired);
			config.Add ("newpower", m_NewPowerKey);
			bestSolution = new List<string> ();
			foreach (StringPos step in m_LBestSolution) {
				bestSolution.Add (step.m_Txt);
			}
			config.Add ("bestSolution", bestSolution);
			config.Add ("backgroundImage", m_BackgroundImage);
			config.Add ("drawXParticles", m_FxDrawXParticles);
			config.Add ("drawFxBox", m_FxDrawBox);
			config.Add ("radar", m_FxRadar);
			config.Add ("showChains", m_FxShowChains);
			config.Add ("crack", m_FxCrack);
			config.Add ("soundCrack", m_SoundCrack);
			config.Add ("ShowStarYum", m_ShowStarYum);
			config.Add ("ShowStarNbCoup", m_ShowStarNbCoup);
			config.Add ("deckMode", m_DeckMode.ToString ());
			// Seconds become whole milliseconds: 0.25 s is written as 250, and the cast drops any
			// fraction below a millisecond.
			config.Add ("DelayBeforeCardApparition", (int)(m_DelayBeforeCardApparition * 1000f));
			root.Add ("config", config);
			return root;
		}

		/// <summary>
		/// With _DoCreateEquation false, the expressions, deck, rules, card type, best solution and
		/// built equation are skipped, while all display, timer and effect settings are still read.
		/// </summary>
		public void SetDataFromJson (IDictionary<string, object> _LevelData, bool _DoCreateEquation = true)
		{
			// Complex cards are registered before any expression or best-solution string is
			// decoded.
			DeclareCarteComposee ();
			JsonLevelData data = new JsonLevelData (_LevelData);
			m_IntroTuto = data.IntroTuto ();
			// The decoded expression, deck and best-solution entries are appended to the current
			// lists, while DecodeRules clears its list first.
			if (_DoCreateEquation) {
				data.DecodeExpressionLeft (m_LLeftEqt);
				data.DecodeExpressionRight (m_LRightEqt);
				data.DecodeDeck (m_LDeckCardStr);
				data.DecodeRules (m_LRule);
			}
			m_Timer = data.DecodeTimer ();
			m_DisplayRemainingMoves = data.DecodeDisplayRemainingMoves ();
			if (_DoCreateEquation) {
				SetPreferedCardType (data.DecodePreferedCardType ());
			}
			m_FormatInLine = data.DecodeFormatInLine ();
			// These defaults depend on formatInLine: when it is true and the keys are absent,
			// particles and radar are on and the box is off; when false, the reverse.
			m_FxDrawXParticles = data.DecodeOptionalBool ("drawXParticles", m_FormatInLine);
			m_FxDrawBox = data.DecodeOptionalBool ("drawFxBox", !m_FormatInLine);
			m_FxRadar = data.DecodeOptionalBool ("radar", m_FormatInLine);
			m_FxShowChains = data.DecodeOptionalBool ("showChains", false);
			m_FxCrack = data.DecodeOptionalBool ("crack", false);
			m_SoundCrack = data.DecodeOptionalBool ("soundCrack", false);
			m_ShowStarYum = data.DecodeOptionalBool ("ShowStarYum", true);
			m_ShowStarNbCoup = data.DecodeOptionalBool ("ShowStarNbCoup", true);
			m_Guidance = data.DecodeGuidance ();
			m_HistoryMode = data.DecodeHistoryMode ();
			m_BestCountPossible = data.DecodeBestCount ();
			if (_DoCreateEquation) {
				data.DecodeBestSolution (m_LBestSolution);
			}
			m_BackgroundImage = data.DecodeBackgroundImage ();
			m_DeckMode = data.DecodeDeckMode ();
			m_CardHoleMode = data.DecodeOptionalBool ("cardHole", false);
			m_OneCardInDeck = data.DecodeOptionalBool ("OneCardInDeck", false);
			m_DisplayLeftSideOnly = data.DecodeOptionalBool ("LeftSideOnly", false);
			m_DisplayHorizontaly = data.DecodeOptionalBool ("DisplayHorizontaly", true);
			m_NewPowerKey = data.DecodeOptionalString ("newpower", "");
			// Built last, after every list it reads has been decoded.
			if (_DoCreateEquation) {
				CreateEqtLine ();
				CreateBestSolution ();
			}
			m_NbrStarsRequired = data.DecodeOptionalInt ("NbrStarsRequired", 0);
			// Milliseconds back to seconds, so 250 becomes 0.25.
			m_DelayBeforeCardApparition = data.DecodeOptionalInt ("DelayBeforeCardApparition", 0) / 1000f;
			// Runs after all fields are set, so a bad level throws only after this object was
			// partly filled.
			EnsureValid ();
		}

		/// <summary>
		/// A visible timer and the remaining-moves count cannot both be shown; at most one of them
		/// feeds the gauge.
		/// </summary>
		private void EnsureValid ()
		{
			if (m_DisplayRemainingMoves && m_Timer.m_IsVisible) {
				throw new Exception ("Invalid Level Data for Level " + m_FullName + ": can't have both visible Timer and displayRemainingMoves activated");
			}
		}

		/// <summary>
		/// True when either the timer is visible or remaining moves are displayed; a null timer, as
		/// before any decode, gives false.
		/// </summary>
		public bool IsGaugeDisplayed ()
		{
			if (m_Timer == null) {
				return false;
			}
			return m_Timer.m_IsVisible || m_DisplayRemainingMoves;
		}

		private void DeclareCarteComposee ()
		{
			foreach (ComplexCardPrototype complexCard in m_LCardCpx) {
				EquationCardBank.EquationCardComplex declared = new EquationCardBank.EquationCardComplex (complexCard.m_CardName, complexCard.m_Definition);
				EquationCardBank.complexCards.Add (declared);
			}
		}

		/// <summary>
		/// Turns each decoded string entry into a signed group element and gives the card its saved
		/// position.
		/// </summary>
		private void EquationFromLStringPos (ref CardGroupAdd _mcga, List<StringPos> _LSP)
		{
			CardGroup.EqtGroupElt groupElement;
			foreach (StringPos stringPos in _LSP) {
				groupElement = new CardGroup.EqtGroupElt ();
				groupElement.m_Positiv = stringPos.m_IsPositiv;
				groupElement.m_Value = stringPos.m_Meeb;
				// The position is written onto the card object held by the StringPos entry itself.
				groupElement.m_Value.m_WL2.x = stringPos.m_Pos.x;
				groupElement.m_Value.m_WL2.y = stringPos.m_Pos.y;
				_mcga.m_LEqtGroupElt.Add (groupElement);
				// Called after every single element, not once at the end.
				_mcga.CheckBrackets ();
			}
		}

		private void CreateEqtLine ()
		{
			CardGroupAdd leftSide = new CardGroupAdd ();
			EquationFromLStringPos (ref leftSide, m_LLeftEqt);
			CardGroupAdd rightSide = new CardGroupAdd ();
			EquationFromLStringPos (ref rightSide, m_LRightEqt);
			m_EqtLine.m_LeftSide = leftSide;
			m_EqtLine.m_RightSide = rightSide;
		}

		/// <summary>
		/// Leaves m_BestSolution as it was when there is nothing to build.
		/// </summary>
		private void CreateBestSolution ()
		{
			if (m_LBestSolution.Count > 0) {
				m_BestSolution = new CardGroupAdd ();
				EquationFromLStringPos (ref m_BestSolution, m_LBestSolution);
			}
		}

		/// <summary>
		/// Besides storing the type, rebuilds the shared number and letter cards for it, so it
		/// affects every level that uses that bank.
		/// </summary>
		public void SetPreferedCardType (CardPrototype.CardType _Type)
		{
			m_PreferedCardType = _Type;
			CardPrototypeBank.CreateLCardNumLetter (_Type);
		}

		public CardPrototype.CardType GetPreferedCardType ()
		{
			return m_PreferedCardType;
		}

		/// <summary>
		/// m_TheLines is only set by ReadJsonText, so this needs that call first; each line is
		/// drawn 25 pixels below the last, for example the third line at y 55.
		/// </summary>
		public void OnGUISeeText ()
		{
			for (int i = 0; i < m_TheLines.Length; i++) {
				GUI.Label (new Rect (10f, 5 + 25 * i, 500f, 20f), m_TheLines [i]);
			}
		}

		/// <summary>
		/// Makes a separate level by round-tripping the data through JSON text, then decodes only
		/// the "config" part into a brand-new instance assigned to _to.
		/// </summary>
		public void CopyTo (ref LevelPrototype _to)
		{
			// Serializing and parsing again gives fresh dictionaries and lists, so the copy shares
			// none of this level's JSON containers.
			IDictionary<string, object> roundTrip = (IDictionary<string, object>)Json.Deserialize (Json.Serialize (DataToJson (), false));
			IDictionary<string, object> config = (IDictionary<string, object>)roundTrip ["config"];
			_to = new LevelPrototype ();
			_to.SetDataFromJson (config, true);
		}

		/// <summary>
		/// One decoded element: its source text, its position, its sign and the card decoded from
		/// the text.
		/// </summary>
		public class StringPos
		{
			public string m_Txt;
			public Vector2 m_Pos;
			public bool m_IsPositiv;
			public Card m_Meeb;

			public StringPos ()
			{
			}
		}

		/// <summary>
		/// Read-only once made; m_InUse tells whether the level had a "timer" object at all.
		/// </summary>
		public class TimerData
		{
			public readonly bool m_InUse;
			public readonly int m_TimeMax;
			public readonly bool m_IsVisible;

			internal TimerData (bool _InUse, int _TimeMax, bool _TimerIsVisible)
			{
				m_InUse = _InUse;
				m_TimeMax = _TimeMax;
				m_IsVisible = _TimerIsVisible;
			}
		}

		/// <summary>
		/// Wraps one level's JSON dictionary and converts each field, throwing with the field name
		/// when a required field is missing or has the wrong type.
		/// </summary>
		private class JsonLevelData
		{
			private IDictionary<string, object> m_LevelData;

			internal JsonLevelData (IDictionary<string, object> _LevelData)
			{
				m_LevelData = _LevelData;
			}

			internal string IntroTuto ()
			{
				// Defaults to null rather than an empty string when "introTuto" is absent.
				return DecodeOptionalString ("introTuto", null);
			}

			internal void DecodeExpressionLeft (List<StringPos> _LStringPos)
			{
				DecodeExpression (_LStringPos, "expressionLeft");
			}

			internal void DecodeExpressionRight (List<StringPos> _LStringPos)
			{
				DecodeExpression (_LStringPos, "expressionRight");
			}

			/// <summary>
			/// The expression field is required and must be a list; each item must hold "elt" and a
			/// two-number "position".
			/// </summary>
			private void DecodeExpression (List<StringPos> _LStringPos, string _ExpressionName)
			{
				List<object> elements = RequiredListObjectField (m_LevelData, _ExpressionName);
				JsonDecodeExpression (_LStringPos, elements);
			}

			internal void DecodeRules (List<RlRuleMgr.RuleInfo> _LRules)
			{
				List<object> rules = (List<object>)m_LevelData ["rules"];
				if (rules == null) {
					throw new Exception ("Missing rules");
				}
				_LRules.Clear ();
				// An empty config means the rule is off, "auto" means on and automatic, and any
				// other text means on but not automatic.
				foreach (IDictionary<string, object> ruleData in rules) {
					RlRuleMgr.RuleInfo rule = new RlRuleMgr.RuleInfo ();
					rule.m_Txt = RequiredStringField (ruleData, "name");
					string config = RequiredStringField (ruleData, "config");
					rule.m_Used = config != "";
					rule.m_Auto = config == "auto";
					_LRules.Add (rule);
				}
			}

			private void JsonDecodeExpression (List<StringPos> _LStringPos, List<object> _Elements)
			{
				foreach (IDictionary<string, object> element in _Elements) {
					StringPos stringPos = new StringPos ();
					stringPos.m_Txt = (string)element ["elt"];
					List<object> position = (List<object>)element ["position"];
					// JSON numbers are expected to arrive as int here, matching the integers
					// ExprToJson writes.
					stringPos.m_Pos.x = (int)position [0];
					stringPos.m_Pos.y = (int)position [1];
					// The decoder fills m_IsPositiv through the ref argument while returning the
					// card.
					stringPos.m_Meeb = CardDecoder.Decode (ref stringPos.m_IsPositiv, stringPos.m_Txt);
					_LStringPos.Add (stringPos);
				}
			}

			/// <summary>
			/// A present "timer" must hold both "duration" and "visible"; an absent one gives a
			/// timer not in use with duration -1.
			/// </summary>
			internal TimerData DecodeTimer ()
			{
				IDictionary<string, object> timer = (IDictionary<string, object>)OptionalField (m_LevelData, "timer", null);
				if (timer != null) {
					int duration = RequiredIntField (timer, "duration");
					bool visible = RequiredBooleanField (timer, "visible");
					return new TimerData (true, duration, visible);
				}
				return new TimerData (false, -1, false);
			}

			internal void DecodeDeck (List<string> _LStrings)
			{
				List<object> deck = (List<object>)m_LevelData ["deck"];
				if (deck == null) {
					throw new Exception ("Missing deck");
				}
				JsonDecodeStringList (_LStrings, deck);
			}

			private void JsonDecodeStringList (List<string> _LStrings, List<object> _Strings)
			{
				foreach (string text in _Strings) {
					_LStrings.Add (text);
				}
			}

			/// <summary>
			/// Tells an absent key apart from a key present with a null value: only the first
			/// throws.
			/// </summary>
			private static object RequiredField (IDictionary<string, object> _Data, string _Name)
			{
				if (_Data.ContainsKey (_Name)) {
					return _Data [_Name];
				}
				throw new Exception ("Missing " + _Name);
			}

			/// <summary>
			/// Each As helper lets null through the type check and throws only when a non-null
			/// value has another type.
			/// </summary>
			private static int AsInt (string _Name, object value)
			{
				if (value != null && !(value is int)) {
					throw new Exception ("Expected " + _Name + " of type int");
				}
				return (int)value;
			}

			private static bool AsBool (string _Name, object value)
			{
				if (value != null && !(value is bool)) {
					throw new Exception ("Expected " + _Name + " of type bool but was " + value.GetType ());
				}
				return (bool)value;
			}

			private static List<object> AsList (string _Name, object value)
			{
				if (value != null && !(value is List<object>)) {
					throw new Exception ("Expected " + _Name + " of type List<object> but was " + value.GetType ());
				}
				return (List<object>)value;
			}

			private static string AsString (string _Name, object value)
			{
				if (value != null && !(value is string)) {
					throw new Exception ("Expected " + _Name + " of type String but was " + value.GetType ());
				}
				return (string)value;
			}

			private static int RequiredIntField (IDictionary<string, object> _Data, string _Name)
			{
				return AsInt (_Name, RequiredField (_Data, _Name));
			}

			private static bool RequiredBooleanField (IDictionary<string, object> _Data, string _Name)
			{
				return AsBool (_Name, RequiredField (_Data, _Name));
			}

			private List<object> RequiredListObjectField (IDictionary<string, object> _Data, string _Name)
			{
				return AsList (_Name, RequiredField (_Data, _Name));
			}

			private string RequiredStringField (IDictionary<string, object> _Data, string _Name)
			{
				return AsString (_Name, RequiredField (_Data, _Name));
			}

			/// <summary>
			/// Returns the default only when the key is absent; a key present with null returns
			/// null.
			/// </summary>
			private object OptionalField (IDictionary<string, object> _Data, string _Name, object _DefaultValue)
			{
				if (_Data.ContainsKey (_Name)) {
					return _Data [_Name];
				}
				return _DefaultValue;
			}

			private int OptionalIntField (IDictionary<string, object> _Data, string _Name, int _DefaultValue)
			{
				return AsInt (_Name, OptionalField (_Data, _Name, _DefaultValue));
			}

			private bool OptionalBooleanField (IDictionary<string, object> _Data, string _Name, bool _DefaultValue)
			{
				return AsBool (_Name, OptionalField (_Data, _Name, _DefaultValue));
			}

			private List<object> OptionalListObjectField (IDictionary<string, object> _Data, string _Name, List<object> _DefaultValue)
			{
				return AsList (_Name, OptionalField (_Data, _Name, _DefaultValue));
			}

			private string OptionalStringField (IDictionary<string, object> _Data, string _Name, string _DefaultValue)
			{
				return AsString (_Name, OptionalField (_Data, _Name, _DefaultValue));
			}

			/// <summary>
			/// Only these three exact lower-case names are accepted; any other value throws.
			/// </summary>
			internal CardPrototype.CardType DecodePreferedCardType ()
			{
				string cardType = RequiredStringField (m_LevelData, "preferedCardType");
				if (cardType == "transparent") {
					return CardPrototype.CardType.Transparent;
				}
				if (cardType == "letter") {
					return CardPrototype.CardType.Letter;
				}
				if (cardType == "pokemon") {
					return CardPrototype.CardType.Pokemon;
				}
				throw new Exception ("Unknown preferedCardType: " + cardType);
			}

			internal bool DecodeFormatInLine ()
			{
				return RequiredBooleanField (m_LevelData, "formatInLine");
			}

			internal bool DecodeOptionalBool (string _Name, bool _DefaultValue)
			{
				return OptionalBooleanField (m_LevelData, _Name, _DefaultValue);
			}

			internal int DecodeOptionalInt (string _Name, int _DefaultValue)
			{
				return OptionalIntField (m_LevelData, _Name, _DefaultValue);
			}

			internal string DecodeOptionalString (string _Name, string _DefaultValue)
			{
				return OptionalStringField (m_LevelData, _Name, _DefaultValue);
			}

			internal bool DecodeGuidance ()
			{
				return OptionalBooleanField (m_LevelData, "guidance", true);
			}

			/// <summary>
			/// The name must match an enum member exactly, case included; a missing or unknown name
			/// gives No, so "no" also becomes No.
			/// </summary>
			internal HistoryMode DecodeHistoryMode ()
			{
				string modeName = OptionalStringField (m_LevelData, "historyMode", "No");
				foreach (HistoryMode mode in Enum.GetValues (typeof (HistoryMode))) {
					if (mode.ToString ().Equals (modeName)) {
						return mode;
					}
				}
				return HistoryMode.No;
			}

			/// <summary>
			/// Same matching as history mode, with Selected as the fallback for missing or unknown
			/// names.
			/// </summary>
			internal DeckMode DecodeDeckMode ()
			{
				string modeName = OptionalStringField (m_LevelData, "deckMode", "Selected");
				foreach (DeckMode mode in Enum.GetValues (typeof (DeckMode))) {
					if (mode.ToString ().Equals (modeName)) {
						return mode;
					}
				}
				return DeckMode.Selected;
			}

			internal bool DecodeDisplayRemainingMoves ()
			{
				return RequiredBooleanField (m_LevelData, "displayRemainingMoves");
			}

			internal int DecodeBestCount ()
			{
				return RequiredIntField (m_LevelData, "bestCount");
			}

			internal string DecodeBackgroundImage ()
			{
				return RequiredStringField (m_LevelData, "backgroundImage");
			}

			internal void DecodeBestSolution (List<StringPos> _LBestSolution)
			{
				List<object> elements = (List<object>)m_LevelData ["bestSolution"];
				DecodeBestSolution (_LBestSolution, elements);
			}

			/// <summary>
			/// Entries must all be strings; only text and sign are kept, so their positions stay at
			/// zero.
			/// </summary>
			private void DecodeBestSolution (List<StringPos> _LStringPos, List<object> _Elements)
			{
				foreach (object element in _Elements) {
					if (!(element is string)) {
						throw new Exception ("Expected BestSolution of type array of string");
					}
					string text = (string)element;
					StringPos stringPos = new StringPos ();
					stringPos.m_Txt = text;
					stringPos.m_Meeb = CardDecoder.Decode (ref stringPos.m_IsPositiv, stringPos.m_Txt);
					_LStringPos.Add (stringPos);
				}
			}
		}

		/// <summary>
		/// Saved by member name through ToString, so renaming a member changes how existing level
		/// files decode.
		/// </summary>
		public enum DeckMode
		{
			All,
			Board,
			Selected,
		}

		/// <summary>
		/// Stored by name as well; a level whose name no longer matches falls back to No.
		/// </summary>
		public enum HistoryMode
		{
			No,
			NextLineAutomatic,
			NextLineHighlighted,
			NextLineCorrection,
			NextLineNoCorrection,
			NoHelp,
		}
	}
}
