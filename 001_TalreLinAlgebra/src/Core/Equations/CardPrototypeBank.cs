/*
 * Builds the static catalogue of card prototypes once per run and offers lookups over it.
 * Initialize, called by Zenject through IInitializable, fills the shared list in a fixed order:
 * special cards, letters, zero, numbers 1 to 99 in Pokemon, Letter and Transparent forms, then the
 * snap and multiplication markers. It then creates the shared card elements, loads the sign and
 * digit textures and rebuilds the letter and number palettes. FindCardPto and FindTexture scan the
 * list from the front and return the first prototype whose card name or simplified name matches,
 * optionally behind a minus sign, so list order decides ties. All state is static and shared by
 * every instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Zenject;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Activity;

namespace TalreLin.Algebra.Core.Equations
{
	public class CardPrototypeBank : IInitializable
	{
		public void Initialize()
		{
			// The static flag makes every later call, from any instance, return at once, so the
			// list is never filled twice.
			if (initialized)
			{
				return;
			}
			initialized = true;
			// Holes
			var specialCardPrototype = new CardPrototype("HoleT", "Hole", "Hole", "Hole");
			// "Hole" yields the Pokemon type, so the type is forced to Transparent here.
			// m_IsTransparent was already computed from Pokemon and stays false.
			specialCardPrototype.m_CardType = CardPrototype.CardType.Transparent;
			specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
			prototypes.Add(specialCardPrototype);
			// Key / X
			if (PrefMgr.m_Game == PrefMgr.Game.Dream)
			{
				// For the Dream game the key card is a still image; otherwise it is the 13-frame
				// crate animation.
				specialCardPrototype = new CardPrototype("Key", "x", "Squirrel", "Squirrel"); 
				specialCardPrototype.m_DecalCardX = 0; 
			} 
			else 
			{ 
				specialCardPrototype = new CardPrototype("Key", "x", "animCarteCaisse", 13, 1, 0.1f, "caisse_", "caisseDos_"); 
				// At 0.1 s per frame, indices reach 39 over this 4 s cycle. GetAnimImage clamps
				// everything from 12 up, so the last frame shows from 1.2 s to 4 s.
				specialCardPrototype.m_HowLong = 4.0f; // first caisse (4th image) will be displayed the most present
				specialCardPrototype.m_DecalCardX = 0;
			}
			specialCardPrototype.m_DecalCardY = 0;
			prototypes.Add(specialCardPrototype);
			// XL
			specialCardPrototype = new CardPrototype("KeyL", "xL", "N_X", "Neg_X"); specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
			prototypes.Add(specialCardPrototype);
			// XT
			specialCardPrototype = new CardPrototype("KeyT", "xT", "XPos_t", "XNeg_t"); specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
			prototypes.Add(specialCardPrototype);
			// Gauffre
			specialCardPrototype = new CardPrototype("Gauffre", "Gauffre", "N_gauffre", "N_gauffre"); specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
            // Set by hand, because "Gauffre" ends in neither T nor L and so gets the Pokemon type.
            specialCardPrototype.m_IsTransparent = true;
			prototypes.Add(specialCardPrototype);
			// Bubble
			specialCardPrototype = new CardPrototype("Bubble", "Bubble", "N_Bubble","N_BubbleNeg"); specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
			prototypes.Add(specialCardPrototype);
			// CreateCard
			specialCardPrototype = new CardPrototype("CreateCard", "CreateCard", "N_Bg","Neg_Bg"); specialCardPrototype.m_DecalCardY = specialCardPrototype.m_DecalCardX = 0;
			prototypes.Add(specialCardPrototype);
			// In card alpha 1
			var alphabet1 = "abcdefghijklm";
			var alphabet2 = "ABCDEFGHIJLKM";
			// Each letter a to m gets a Pokemon prototype C1…C13 with textures C<n> and C<n>b.
			// Only the first ten also get Letter and Transparent forms, using alphabet2's
			// character at the same index; for i = 0 these are "aL" (N_A/Neg_A) and "aT"
			// (APos_t/ANeg_t).
			for (int i=0; i<alphabet1.Length; i++)
			{
				var lowerChar = alphabet1.Substring(i,1);
				var upperChar = alphabet2.Substring(i,1);
				// The offset is 28 when CardSize is 72, scaled in proportion otherwise and rounded
				// up.
				var cardPrototype = new CardPrototype("C"+(i+1), lowerChar, "C"+(i+1), "C"+(i+1)+"b"); cardPrototype.m_DecalCardX=Mathf.CeilToInt(28*AppStatusManager.CardSize/72); cardPrototype.m_DecalCardY=0;
				prototypes.Add(cardPrototype);
				if (i<10) 
				{
					cardPrototype = new CardPrototype("C"+(i+1)+"L", lowerChar+"L", "N_"+upperChar, "Neg_"+upperChar); cardPrototype.m_DecalCardX=0; cardPrototype.m_DecalCardY=0;
					prototypes.Add(cardPrototype);
					cardPrototype = new CardPrototype("C"+(i+1)+"T", lowerChar+"T", upperChar+"Pos_t", upperChar+"Neg_t"); cardPrototype.m_DecalCardX=0; cardPrototype.m_DecalCardY=0;
					prototypes.Add(cardPrototype);
				}
			}
			// CZ cards
			var zChar = "z";
			// z reuses the textures of a in all three forms.
			var cardPrototypeCZ = new CardPrototype("CZ", zChar, "C1", "C1b"); cardPrototypeCZ.m_DecalCardX=Mathf.CeilToInt(28*AppStatusManager.CardSize/72); cardPrototypeCZ.m_DecalCardY=0;
			prototypes.Add(cardPrototypeCZ);
			cardPrototypeCZ = new CardPrototype("CZL", zChar+"L", "N_A", "Neg_A"); cardPrototypeCZ.m_DecalCardX=0;
			prototypes.Add(cardPrototypeCZ);
			cardPrototypeCZ = new CardPrototype("CZT", zChar+"T", "APos_t", "ANeg_t");
			prototypes.Add(cardPrototypeCZ);

			// Zero
			var cardPrototypeN0 = new CardPrototype("N0", "0", "animZero", 60, 2, 0.032f, "zero", "zero"); cardPrototypeN0.m_DecalCardY=cardPrototypeN0.m_DecalCardX=0;
			prototypes.Add(cardPrototypeN0);
			prototypes.Add(new CardPrototype("N0L", "0L", "N_0","N_0"));
			prototypes.Add(new CardPrototype("N0T", "0T", "0_t","0_t"));

			// Positive numbers
			for (int i=1; i<100; i++)
			{
				// Numbers 1 to 9 get textures i and -i. From 10 to 99 the three-argument
				// constructor is used with N_Bg as the texture, and their simplified name is just
				// the number.
				var cardPrototypeNumber = (i<10) ? new CardPrototype("N" + i, i.ToString(), i.ToString(), "-" + i) : new CardPrototype("N" + i + "L", i.ToString(), "N_Bg");
				cardPrototypeNumber.m_DecalCardY=cardPrototypeNumber.m_DecalCardX=0;
				prototypes.Add(cardPrototypeNumber);
			}

			// Negative Numbers
			for (int i=1; i<100; i++)
			{
				// Simplified names here end in L, so these prototypes get the Letter type; i = 7
				// gives "7L" with N_7 and Neg_7.
				var cardPrototypeNumber = (i<10) ? new CardPrototype("N" + i + "L", i + "L", "N_" + i, "Neg_" + i) : new CardPrototype("N" + i + "L", i + "L", "N_Bg");
				cardPrototypeNumber.m_DecalCardY=cardPrototypeNumber.m_DecalCardX=0;
				prototypes.Add(cardPrototypeNumber);
			}
			// Transparent Numbers
			for (int i=1; i<100; i++)
			{
				// Suffix T makes these Transparent; i = 4 gives "4T" with 4Pos_t and 4Neg_t.
				var cardPrototypeNumber = (i<10) ? new CardPrototype("N" + i + "T", i + "T", i + "Pos_t", i + "Neg_t") : new CardPrototype("N" + i + "T", i + "T", "N_Bg");
				cardPrototypeNumber.m_DecalCardY=cardPrototypeNumber.m_DecalCardX=0;
				prototypes.Add(cardPrototypeNumber);
			}

			// Snaping
			var cardPrototypeSnap = new CardPrototype("SnapPossible", "SnapPossible", "carteSnap", "carteSnap"); cardPrototypeSnap.m_DecalCardX=56; cardPrototypeSnap.m_DecalCardY=56;
			prototypes.Add(cardPrototypeSnap);
			cardPrototypeSnap = new CardPrototype("SnapPossibleL", "SnapPossibleL", "carteSnapL", "carteSnapL"); cardPrototypeSnap.m_DecalCardX=56; cardPrototypeSnap.m_DecalCardY=56;
			prototypes.Add(cardPrototypeSnap);
			cardPrototypeSnap = new CardPrototype("SnapPossibleU", "SnapPossibleU", "carteSnapU", "carteSnapU"); cardPrototypeSnap.m_DecalCardX=56; cardPrototypeSnap.m_DecalCardY=56;
			prototypes.Add(cardPrototypeSnap);
			// Mult sign
			var cardPrototypeMult = new CardPrototype("InterMult", "InterMult", "carteSnap", "carteSnap"); cardPrototypeMult.m_DecalCardX=56; cardPrototypeMult.m_DecalCardY=56;
			prototypes.Add(cardPrototypeMult);


			// Shared elements reused across levels. m_CardBubble must be set before
			// CreateLCardNumLetter appends it below.
			m_CardKey				= new CardElementString("x", CardPrototype.CardType.Pokemon);
			m_CardZero				= new CardElementNumber(0, CardPrototype.CardType.Pokemon);
			m_CardOne				= new CardElementNumber(1, CardPrototype.CardType.Pokemon);
			m_CardMinusOne			= new CardElementNumber(-1, CardPrototype.CardType.Pokemon);
			m_CardBubble			= new CardElementBubble();
			m_CardHole				= new CardHole();
			m_CardCreateCard		= new CardCreateCard();
			m_CardGauffre			= new CardElementString("Gauffre", CardPrototype.CardType.Pokemon);
			// The shared cards last the whole run: off the list of cards a level scene kills when it ends.
			Levels.LevelController.m_LTxtToKill.Clear();
			
			// Create all portable variable new CardPrototypes ...
			if (m_TexButtonEqual == null) {
				m_TexButtonEqual 			= (Texture2D)Resources.Load( "Images/Fx/MultDivT/egal_t2" );
				m_TexButtonPlus				= (Texture2D)Resources.Load( "Images/Fx/MultDivT/CT06" );
				m_TexButtonMinus			= (Texture2D)Resources.Load( "Images/Fx/MultDivT/CT05" );
				m_TexDoubleBracket 			= (Texture2D)Resources.Load( "Images/Fx/MultDivT/Bracket2_t" );
				// The keys are ")", "(", "0", "1" to "9" and "-1" to "-9", 21 in all, read from
				// Images/Chars/.
				m_TexNumCharsDict = new Dictionary<string, Texture2D>();
				var path = "Images/Chars/";
				var key = ")";
				m_TexNumCharsDict.Add(key, (Texture2D)Resources.Load(path + key));
				key = "(";
				m_TexNumCharsDict.Add(key, (Texture2D)Resources.Load(path + key));
				key = "0";
				m_TexNumCharsDict.Add(key, (Texture2D)Resources.Load(path + key));
				for (var i = 1; i < 10; i++)
				{
					key = i.ToString();
					m_TexNumCharsDict.Add(key, (Texture2D)Resources.Load(path + key));
					key = "-" + key;
					m_TexNumCharsDict.Add(key, (Texture2D)Resources.Load(path + key));
				}
				// Numeric texture exception for red ones
				m_TexNumCharsPkmDict = new Dictionary<string, Texture2D>();
				path = "Images/Cartes/";
				key = "0";
				m_TexNumCharsPkmDict.Add(key, (Texture2D)Resources.Load(path + key));
				for (var i = 1; i < 10; i++)
				{
					key = i.ToString();
					m_TexNumCharsPkmDict.Add(key, (Texture2D)Resources.Load(path + key));
					key = "-" + key;
					m_TexNumCharsPkmDict.Add(key, (Texture2D)Resources.Load(path + key));
				}
			} 

			// To prepare letter after zero ...
			CreateLCardNumLetter( CardPrototype.CardType.Transparent );
		}
		

		//-------------------------------------
		// Tools
		public static CardPrototype FindCardPto(string nameSimple, CardPrototype.CardType _CardType)
		{
			// Use compute name ...
			string name = nameSimple;
			// Pokemon numbers from 10 up in absolute value take an L suffix, so "-12" becomes
			// "-12L". Letter types always take L and Transparent types always take T.
			if ( _CardType == CardPrototype.CardType.Pokemon ) {
				int number;
				if ( Int32.TryParse(nameSimple, out number) ) {
					if ( Mathf.Abs(number) >= 10 ) {
						name += "L";
					}
				}
			}
			else if ( _CardType == CardPrototype.CardType.Letter ) {
				name += "L";
			} 
			else if ( _CardType == CardPrototype.CardType.Transparent ) {
				name += "T";
			}
			foreach (var p in prototypes)
			{
				// A name with a leading minus matches its positive prototype, so "-12L" returns
				// the one whose simplified name is "12L".
				if (p.m_CardName == name || p.m_SimplifiedName == name) 
				{
					return p;
				} 
				else if ("-" + p.m_CardName == name || "-" + p.m_SimplifiedName == name)
				{
					return p;
				} 
			}
			var prototypeCount = 0;
			if (prototypes != null)
			{
				prototypeCount = prototypes.Count;
			}
			// No match throws, with list size and initialization state in the message.
			throw new InvalidOperationException("Couldn't find CardPto with name " + nameSimple + " _CardType=" + _CardType + " CardCount=" + prototypeCount + " m_StartDone=" + initialized + " m_CardMinusOne=" + m_CardMinusOne);
		}

		public static Texture2D FindTexture(string name)
		{
			// A plain match gives the recto texture and a minus-prefixed match gives the verso. No
			// type suffix is added, and null comes back when nothing matches.
			foreach (var p in prototypes)
			{
				if (p.m_CardName == name || p.m_SimplifiedName == name) 
				{
					return p.GetTexture(true);
				} 
				else if ("-" + p.m_CardName == name || "-" + p.m_SimplifiedName == name)
				{
					return p.GetTexture(false);
				} 
			}
			return null;
		}

		public static Texture2D FlushAllTexture()
		{
			foreach (var p in prototypes)
			{
				// Key cards with simplified name "x" keep their textures; all others drop theirs
				// and reload on demand. The method always returns null.
				if (p.m_SimplifiedName != "x") { p.FlushTexture(); }
			}
			return null;
		}

		// Create Const cards
		public static readonly List<Card> numberCards = new List<Card>();
		/// <summary>
		/// The readonly fields fix the list objects; their contents are cleared and refilled by
		/// CreateLCardNumLetter.
		/// </summary>
		public static readonly List<Card> letterCards = new List<Card>();
		/// <summary>
		/// Filled only by Initialize; its order decides which prototype a lookup finds first.
		/// </summary>
		private static readonly List<CardPrototype> prototypes = new List<CardPrototype>();
		public static CardElementString m_CardKey;
		public static CardElementNumber m_CardZero;
		public static CardElementNumber m_CardOne;
		public static CardElementNumber m_CardMinusOne;
		public static CardElementBubble m_CardBubble;
		public static CardHole m_CardHole;
		public static CardCreateCard m_CardCreateCard;
		public static CardElementString m_CardGauffre;
		static bool initialized;

		// Create sign One
		public static Texture2D m_TexButtonEqual;
		public static Texture2D m_TexButtonPlus;
		public static Texture2D m_TexButtonMinus;
		public static Texture2D m_TexDoubleBracket;

		// For numeric card ...
		public static Dictionary<string, Texture2D> m_TexNumCharsDict;
		/// <summary>
		/// GetNumericTexture indexes these with a value's ToString(), and they are null until
		/// Initialize has run.
		/// </summary>
		public static Dictionary<string, Texture2D> m_TexNumCharsPkmDict;
		/// <summary>
		/// Rebuilds the palettes for one card type: letters a to e and x, plus the shared bubble (7
		/// cards), and the numbers 0 to 9. A new call replaces the cards of the previous type.
		/// </summary>
		public static void CreateLCardNumLetter( CardPrototype.CardType _CardType ) {
			var letters = new [] {'a', 'b', 'c', 'd', 'e', 'x'};
			letterCards.Clear();
			numberCards.Clear();
			for (var i = 0; i < letters.Length; ++i)
			{
				letterCards.Add(new CardElementString(letters[i].ToString(), _CardType));
			}
			for (var i = 0; i < 10; ++i)
			{
				numberCards.Add(new CardElementNumber(i, _CardType));
			}
			letterCards.Add(m_CardBubble);
		}
	}
}
