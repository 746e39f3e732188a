/*
 * Draws the multiply dot placed between two neighbouring cards and the fraction bar under a
 * numerator card, using one static texture set shared by every instance. ChooseMultAndDivTexture
 * picks that set for a card type and loads the transparent or the regular textures from Resources
 * the first time each is needed. It must run before either draw method, since both read the chosen
 * textures and their pixel sizes; CanDrawMultiplyBouton and CanDrawDivisionBar let callers check
 * for this first. Layout rects come in GUI space and are converted with
 * GUIUtility.AdaptToScreenRect only at the moment of drawing.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Utilities;

namespace TalreLin.Algebra.Core.Equations {
	public class CardMultiplicationDivisionUtility {
		// Const
		public static float		InterBarre							= 12.0f;
	
		// Static variable
		static Vector2			m_TexButtonMultDecal				= Vector2.zero;
		/// <summary>
		/// Vertical shift of the division bar below the numerator; both texture sets set it to 0.
		/// </summary>
		static float			m_TexBarreDecalY					= 0.0f;
		/// <summary>
		/// Starts as Pokemon, but while m_TexButtonMult is still null the first
		/// ChooseMultAndDivTexture call never takes its early return, so textures always get
		/// selected once.
		/// </summary>
		static CardPrototype.CardType	m_CurrentCardType			= CardPrototype.CardType.Pokemon;

		// Static texture
		static Texture2D		m_TexButtonMult						= null;
		/// <summary>
		/// The active bar pieces point at the transparent or the regular set below and stay null
		/// until ChooseMultAndDivTexture runs.
		/// </summary>
		static Texture2D		m_TexBarreLeft						= null;
		static Texture2D		m_TexBarreMidd						= null;
		static Texture2D		m_TexBarreRight						= null;

		// Static texture transparent
		static Texture2D		m_TexButtonMultTransparent			= null;
		static Texture2D		m_TexBarreLeftTransparent			= null;
		static Texture2D		m_TexBarreMiddTransparent			= null;
		static Texture2D		m_TexBarreRightTransparent			= null;

		// Static texture pokemon
		static Texture2D		m_TexButtonMultPokemon				= null;
		static Texture2D		m_TexBarreLeftPokemon				= null;
		static Texture2D		m_TexBarreMiddPokemon				= null;
		static Texture2D		m_TexBarreRightPokemon				= null;

		public static void ResetButtonMult() {
			// Clears only the active button texture. The next ChooseMultAndDivTexture call then
			// reassigns everything, even for the same card type, and the preloaded sets are kept.
			// Until that call, CanDrawMultiplyBouton is false.
			m_TexButtonMult = null;
		}

		public bool CanDrawMultiplyBouton() {
			return (m_TexButtonMult != null);
		}

		public bool CanDrawDivisionBar() {
			return (m_TexBarreLeft != null && m_TexBarreMidd != null && m_TexBarreRight != null);
		}

		//-------------------------------------
		static void PreloadTextureTransparent() {
			m_TexButtonMultTransparent = (Texture2D)Resources.Load( "Images/Fx/MultDivT/CT04" );
			m_TexBarreLeftTransparent = (Texture2D)Resources.Load( "Images/Fx/MultDivT/BarreLeft_t" );
			m_TexBarreMiddTransparent = (Texture2D)Resources.Load( "Images/Fx/MultDivT/BarreMiddle_t" );
			m_TexBarreRightTransparent = (Texture2D)Resources.Load( "Images/Fx/MultDivT/BarreRight_t" );
		}

		//-------------------------------------
		static void PreloadTexturePokemon() {
			m_TexButtonMultPokemon = (Texture2D)Resources.Load( "Images/Fx/MultDiv/PntMult" );
			m_TexBarreLeftPokemon = (Texture2D)Resources.Load( "Images/Fx/MultDiv/BarreLeft" );
			m_TexBarreMiddPokemon = (Texture2D)Resources.Load( "Images/Fx/MultDiv/BarreMiddle" );
			m_TexBarreRightPokemon = (Texture2D)Resources.Load( "Images/Fx/MultDiv/BarreRight" );
		}

		//-------------------------------------
		public static void ChooseMultAndDivTexture( CardPrototype.CardType _CardType ) {
			// Nothing changes when textures are already selected for this same type.
			if ( m_TexButtonMult != null && _CardType == m_CurrentCardType ) {
				return;
			}
			m_CurrentCardType = _CardType;
			if ( _CardType == CardPrototype.CardType.Transparent ) {
				// A set is loaded on first use, and only the button texture is tested to decide
				// it.
				if ( m_TexButtonMultTransparent == null ) {
					PreloadTextureTransparent();
				}
				m_TexButtonMult = m_TexButtonMultTransparent;
				m_TexButtonMultDecal = new Vector2( 13, -13 );
				m_TexBarreLeft = m_TexBarreLeftTransparent;
				m_TexBarreMidd = m_TexBarreMiddTransparent;
				m_TexBarreRight = m_TexBarreRightTransparent;
				m_TexBarreDecalY = 0;
			}
			else {
				// Letter cards also take this branch, so they share the regular textures with
				// Pokemon cards.
				if ( m_TexButtonMultPokemon == null ) {
					PreloadTexturePokemon();
				}
				m_TexButtonMult = m_TexButtonMultPokemon;
				m_TexButtonMultDecal = new Vector2( 13, -13 );
				m_TexBarreLeft = m_TexBarreLeftPokemon;
				m_TexBarreMidd = m_TexBarreMiddPokemon;
				m_TexBarreRight = m_TexBarreRightPokemon;
				m_TexBarreDecalY = 0;
			}
		}

		//-------------------------------------
		public Rect DrawMultiplyBoutonBetween( Rect _RLeft, Rect _RRight, Vector2 _ZoomGlobal, bool _FromRight = true ) {
			var r = new Rect();
			// _RLeft and _RRight don't contain 35% / 150% scale
			// They contain the zoom for 35% / 150% and the animation scale.
			if ( _FromRight ) {
				// Example with zoom 1: a right card at x 200 puts the button at x 187, so it
				// overlaps the gap by the 13-pixel offset.
				r.x = _RRight.x - m_TexButtonMultDecal.x * _ZoomGlobal.x;
			}
			else {
				// From the left, the offset is taken inside the left card's width, which already
				// contains the zoom, so only the offset gets scaled by the zoom here.
				r.x = _RLeft.x + _RLeft.width - m_TexButtonMultDecal.x * _ZoomGlobal.x;
			}
			// Centres on the left card's middle, then shifts: a card at y 50 with height 100 at
			// zoom 1 gives r.y = 50 + 50 - 13 = 87.
			r.y = _RLeft.y + _RLeft.height / 2.0f +  m_TexButtonMultDecal.y * _ZoomGlobal.y;
			r.width = m_TexButtonMult.width * _ZoomGlobal.x;
			r.height = m_TexButtonMult.height * _ZoomGlobal.y;

			// GUI.depth is changed only around this one draw and restored, so controls drawn
			// afterwards keep the caller's depth.
			int oldDepth = GUI.depth;
			GUI.depth = 2;
			GUI.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect(r), m_TexButtonMult );
			GUI.depth = oldDepth;
			
			// The returned rect is the one before screen adaptation, in the same space as the
			// input rects.
			return r;
		}

		public void DrawDivisionBarBetween( Rect _RNum, Rect _RDen, Vector2 _ZoomGlobal ) {
			Rect rLeft = new Rect();
			Rect rCenter = new Rect();
			Rect rRight = new Rect();

			// The bar sits right under the numerator's bottom edge; the denominator's y is not
			// used.
			float BarreY = _RNum.y + _RNum.height + m_TexBarreDecalY;
			float BarreH = m_TexBarreLeft.height * _ZoomGlobal.y;
			// The bar spans both cards. With numerator x 100, width 80 and denominator x 90, width
			// 120, it runs from 90 to 210.
			float BarreMinX = Mathf.Min( _RNum.x, _RDen.x );
			float BarreMaxX = Mathf.Max( _RNum.x + _RNum.width, _RDen.x + _RDen.width );

			rLeft.y = BarreY;
			rLeft.height = BarreH;
			rLeft.width = m_TexBarreLeft.width * _ZoomGlobal.x;
			rLeft.x = BarreMinX;
			GUI.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect(rLeft), m_TexBarreLeft );

			rRight.y = BarreY;
			rRight.height = BarreH;
			rRight.width = m_TexBarreRight.width * _ZoomGlobal.x;
			// The right cap is aligned to the right end. With 10-pixel caps in the example, the
			// caps cover 90–100 and 200–210, leaving 100 for the middle.
			rRight.x = BarreMaxX - rRight.width;
			GUI.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect(rRight), m_TexBarreRight );

			rCenter.y = BarreY;
			rCenter.height = BarreH;
			rCenter.x = rLeft.x + rLeft.width;
			rCenter.width = rRight.x - rCenter.x;
			// When the cards are narrower than the two caps together, the middle is skipped and
			// the caps overlap.
			if ( rCenter.width > 0 ) {
				GUI.DrawTexture( Utilities.GUIUtility.AdaptToScreenRect(rCenter), m_TexBarreMidd );
			}
		}
	}
}
