/*
 * Describes one card face: its identifying names, the texture names for recto and verso, and
 * either a still image or a numbered frame animation. The constructors derive the card type from
 * the last character of the simplified name and store only texture names. Still textures are
 * loaded from Resources lazily by GetTexture and dropped by FlushTexture, so the next GetTexture
 * call reloads them. Animated cards instead pick a frame from elapsed time and load it by path,
 * caching only the last frame loaded. CardPrototypeBank builds these prototypes and looks them up.
 */
using UnityEngine;

using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Activity;
using TalreLin.Algebra.Utilities;
using TalreLin.Algebra.Utilities.Log;
using Logger = TalreLin.Algebra.Utilities.Log.Logger;

namespace TalreLin.Algebra.Core.Equations {
public class CardPrototype {
		public enum CardType { Pokemon, Letter, Transparent };

		static private Logger					m_Logger 				= LogManager.getLogger( typeof(CardPrototype), Level.Error );

		public WImColor				m_Image 			= null;
		public WImColor				m_ImInv 			= null;
		public string				m_CardName = "";
		public string				m_SimplifiedName = "";
		public string				m_TexName = "";
		public string				m_TexInvName = "";
		/// <summary>
		/// Drawing offsets in pixels; the bank sets most to 0, and the snap and multiplication
		/// markers to 56.
		/// </summary>
		public int					m_DecalCardX = 0, m_DecalCardY = 0;
		public CardType				m_CardType = CardType.Pokemon;
		/// <summary>
		/// Computed from the type at construction only, so a later change to m_CardType does not
		/// update it.
		/// </summary>
		public bool					m_IsTransparent = false;
		public bool					m_IsAnim = false;

		// Image
		public Texture2D			m_TexIma = null;
		public Texture2D			m_TexInv = null;
		// Anim
		public string				m_DirName = "";
		public int					m_NbImage = 0, m_NbSkippedImage = 0;
		public string				m_AnimLastName = "";
		public Texture2D			m_AnimLastImage = null;
		/// <summary>
		/// Cycle length in seconds. The anim constructor sets it to frames × seconds per frame, and
		/// a caller may lengthen it afterwards.
		/// </summary>
		public float				m_HowLong = 2;
		public float				m_HowLongPerImage = 0.2f;
		/// <summary>
		/// No constructor sets this, so it is 0 until a caller assigns it; frame timing is measured
		/// from it.
		/// </summary>
		public float				m_TimeStart;
		public int					m_CurrentImage;

		/// <summary>
		/// Only the two WImColor buffers are built; names stay empty and the type stays Pokemon.
		/// </summary>
		public CardPrototype ( int W, int H ) {
			// Things
			m_Image = new WImColor( W, H );
			m_ImInv = new WImColor( W, H );
		}

		// Normal initialization
		public CardPrototype ( string _Name, string _SimplifiedName, string _TexName, string _TexInvName ) {
			m_CardName = _Name;
			m_SimplifiedName = _SimplifiedName;
			m_TexName = _TexName;
			m_TexInvName = _TexInvName;
			m_IsAnim = false;

			m_CardType = GetCardTypeFromSimplifiedName( _SimplifiedName );
			m_IsTransparent = GetIsTransparentFromCardType( m_CardType );
		}

		// Anim initialization
		public CardPrototype ( string _Name, string _SimplifiedName, string _DirName, int _NbImage, int _NbSkippedImage,
                                float _HowLongPerImage, string _TexName, string _TexInvName ) {
			m_CardName = _Name;
			m_SimplifiedName = _SimplifiedName;
			m_TexName = _TexName;
			m_TexInvName = _TexInvName;
			m_DirName = _DirName;
			m_NbImage = _NbImage;
			m_NbSkippedImage = _NbSkippedImage;
			m_HowLongPerImage = _HowLongPerImage;
			// Example from the bank: 60 frames at 0.032 s give a 1.92 s cycle.
			m_HowLong = m_HowLongPerImage * m_NbImage;
			m_IsAnim = true;

			m_CardType = GetCardTypeFromSimplifiedName( _SimplifiedName );
			m_IsTransparent = GetIsTransparentFromCardType( m_CardType );

			// For animations LoadTex only clears the frame cache; the frames themselves load in
			// GetAnimImage.
			LoadTex();
		}

		// ---------------------------------------
		// Init with image
		public CardPrototype( string _Name, string _SimplifiedName, string _TexName ) {
			m_CardName = _Name;
			m_SimplifiedName = _SimplifiedName;
			m_TexName = _TexName;
			m_TexInvName = _TexName;
			m_IsAnim = false;

			m_CardType = GetCardTypeFromSimplifiedName( _SimplifiedName );

			int valueInt;
			// A single-digit Pokemon number such as "-3" gets Neg_Bg as its verso. Others, such as
			// "12", keep the recto name for both faces.
			if ( m_CardType == CardType.Pokemon && int.TryParse(m_SimplifiedName, out valueInt ) ) {
				if ( Mathf.Abs(valueInt) < 10 ) {
					m_TexInvName = "Neg_Bg";
				}
			}
			m_IsTransparent = GetIsTransparentFromCardType( m_CardType );
		}

		/// <summary>
		/// Avoids the white alpha.
		/// </summary>
		/// <param name="_Tex">Tex.</param>
		public void AvoidWhiteAlpha( ref Texture2D _Tex ) {
			// Blacks out the colour of every fully transparent pixel, keeping alpha at 0, then
			// uploads with Apply. GetPixels needs a readable texture.
			if ( _Tex == null ) {
				return;
			}
			var arrayPixel = _Tex.GetPixels();
			for ( var i = 0; i < arrayPixel.Length; ++i ) {
				if ( arrayPixel[i].a == 0.0f ) {
					arrayPixel[i].r = arrayPixel[i].g = arrayPixel[i].b = 0.0f;
				}
			}
			_Tex.SetPixels( arrayPixel );
			_Tex.Apply();
		}

		void LoadTex() {
			if ( ! m_IsAnim ) {
				var directory = "Images/Cartes/";
				// Transparent cards load from Images/CartesT/ and every other type from
				// Images/Cartes/. A missing resource leaves the field null and logs an error.
				if ( m_CardType == CardType.Transparent ) {
					directory = "Images/CartesT/";
				}
				m_TexIma = LoadResource(directory + m_TexName, "m_TexIma");
				m_TexInv = LoadResource(directory + m_TexInvName, "m_TexInv");
			}
			else {
				m_AnimLastName = "";
				m_AnimLastImage = null;
				return;
			}
		}

		/// <summary>
		/// Loads a texture resource. On failure, it returns null, and the reason is logged.
		/// </summary>
		/// <returns>Texture</returns>
		/// <param name="_Path">Path.</param>
		/// <param name="_Description">Description</param>
		private static Texture2D LoadResource(string _Path, string _Description)
		{
			m_Logger.Debug("Loading {0}, for: {1}", _Description, _Path);
			var resource = (Texture2D)Resources.Load(_Path);
			if (resource == null)
			{
				m_Logger.Error("{0} Null {1}", _Description, _Path);
			}
			return resource;
		}

		public Texture2D GetAnimImage ( int which, bool _IsRecto ) {
			// Indices past the last frame are clamped to it, so a cycle longer than frames × step
			// holds the last frame.
			if ( m_CurrentImage >= m_NbImage ) {
				m_CurrentImage = m_NbImage - 1;
			}
			// Frame files are numbered from 1 and padded to four digits. For the zero card, index
			// 2 on the recto gives Anims/animZero/zero0003.
			var ToolName = "Anims/" + m_DirName + "/" + (_IsRecto ? m_TexName : m_TexInvName) + (m_CurrentImage + 1).ToString().PadLeft(4,'0');

			// Only one path is cached, so a repeated frame avoids Resources.Load, while
			// alternating faces reloads every time.
			if ( ToolName == m_AnimLastName ) {
				return m_AnimLastImage;
			}

			m_AnimLastName = ToolName;
			m_AnimLastImage = LoadResource(ToolName, "m_AnimLastImage");
			
			return m_AnimLastImage;
		}

		// 
		public Texture2D GetTexture ( bool _IsRecto ) {
			if ( m_IsAnim ) {
				// Zero card example: 2.0 s after m_TimeStart wraps to 0.08 s. That gives index 2
				// (0.08/0.032 = 2.5), which stays 2 after rounding down to a multiple of 2.
				var TimeCourant = Time.time - m_TimeStart;
				TimeCourant = Mathf.Repeat(TimeCourant, m_HowLong);
				m_CurrentImage = (int)(TimeCourant / m_HowLongPerImage);
				m_CurrentImage = (m_CurrentImage / m_NbSkippedImage) * m_NbSkippedImage;
				return GetAnimImage(m_CurrentImage, _IsRecto);
			}

			// If either face is missing, both are reloaded, which also restores textures dropped
			// by FlushTexture.
			if ( m_TexIma == null || m_TexInv == null ) {
				LoadTex();
			}
			if ( _IsRecto ) {
				return m_TexIma;
			}
			else {
				return m_TexInv;
			}
		}
		public Texture2D GetNumericTexture ( float _Value ) {
			if ( m_TexIma == null ) {
				Debug.Log ("reloading numeric texture");
				LoadTex();
			}
			// Lookups use the value's ToString(). Only integers from -9 to 9 (plus brackets in the
			// general dictionary) are keys, so a value such as 12 or 2.5 makes the indexer throw
			// KeyNotFoundException.
			if ( m_CardType == CardType.Pokemon && Mathf.Abs(_Value) < 10 ) {
				return CardPrototypeBank.m_TexNumCharsPkmDict[_Value.ToString()];
			}
			else {
				return CardPrototypeBank.m_TexNumCharsDict[_Value.ToString()];
			}
		}

		public void FlushTexture() {
			// Only the references are dropped; GetTexture reloads them on its next call.
			if ( m_TexIma != null ) { m_Logger.Debug("Flushing TextIma for: " + m_TexName); m_TexIma = null; }
			if ( m_TexInv != null ) { m_Logger.Debug("Flushing TextInv for: " + m_TexName); m_TexInv = null; }
		}

		//-------------------------------------
		// Static method utility
		public static CardType GetCardTypeFromSimplifiedName ( string _SimplifiedName ) {
			// The last character decides the type: "3T" is Transparent, "xL" is Letter, and "Hole"
			// or "12" is Pokemon. An empty string throws IndexOutOfRangeException.
			if ( _SimplifiedName[_SimplifiedName.Length - 1] == 'T' ) {
				return CardType.Transparent;
			}
			else if ( _SimplifiedName[_SimplifiedName.Length - 1] == 'L' ) {
				return CardType.Letter;
			}
			else {
				return CardType.Pokemon;
			}
		}

		public static bool GetIsTransparentFromCardType ( CardType _CardType ) {
			return ( _CardType == CardType.Transparent );
		}
	}
}
