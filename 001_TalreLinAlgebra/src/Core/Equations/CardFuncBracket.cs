/*
 * Draws and animates the bubble-shaped brackets around card groups, and drives a cursor bubble
 * that follows the card being dragged. A shared instance holds the bracket list. Callers add
 * brackets and must set each one's m_DoUpdateDisplay before every repaint, because OnGUI drops any
 * bracket that was not refreshed. Start has to run first to build the material, render texture,
 * textures and cursor bracket. Each Update runs the cursor state machine in ComputeBracketState,
 * which picks the nearest eligible bracket and moves between released and absorbed by distance.
 * While cursor and bracket interact, Update then feeds positions and scales to the shader and
 * renders into m_RenderTex, and DrawBracket picks per bracket the shader output, a cross-fade
 * between bubble and armored textures, or the plain texture with a breathing scale.
 */
using System.Collections.Generic;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Audio;
using UnityEngine;
using TalreLin.Algebra.Utilities;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;
using GeometryUtility = TalreLin.Algebra.Utilities.GeometryUtility;

namespace TalreLin.Algebra.Core.Equations
{
	/// <summary>
	/// Holds the bracket list, the cursor bracket with its absorb state, and the material and
	/// render texture that all brackets share when drawn through the shader.
	/// </summary>
	public class CardFuncBracket
	{
		/// <summary>
		/// Creates the instance on the first call and returns that same one afterwards. The new
		/// instance still needs Start before Update or drawing can use it.
		/// </summary>
		public static CardFuncBracket GetInstance()
		{
			if (CardFuncBracket.m_Instance == null)
			{
				CardFuncBracket.m_Instance = new CardFuncBracket();
			}
			return CardFuncBracket.m_Instance;
		}

		/// <summary>
		/// Returns each bracket's m_KillZoneRect in the order of _lBra. These are the rects last
		/// computed by Bracket.SetParams; they keep their default value if the kill-zone option was
		/// off at that time.
		/// </summary>
		public List<Rect> GetLKilZone(List<CardFuncBracket.Bracket> _lBra)
		{
			List<Rect> list = new List<Rect>();
			for (int i = 0; i < _lBra.Count; i++)
			{
				list.Add(_lBra[i].m_KillZoneRect);
			}
			return list;
		}

		public List<CardFuncBracket.Bracket> GetListBracket(int _Option)
		{
			List<CardFuncBracket.Bracket> list = new List<CardFuncBracket.Bracket>();
			// A positive _Option keeps only brackets that are not armored, a negative one keeps
			// only armored ones, and zero returns every bracket. In each case the result is a new
			// list, so callers can change it without touching m_BracketList.
			if (_Option >= 1)
			{
				for (int i = 0; i < this.m_BracketList.Count; i++)
				{
					if (!this.m_BracketList[i].IsArmored())
					{
						list.Add(this.m_BracketList[i]);
					}
				}
			}
			else if (_Option <= -1)
			{
				for (int j = 0; j < this.m_BracketList.Count; j++)
				{
					if (this.m_BracketList[j].IsArmored())
					{
						list.Add(this.m_BracketList[j]);
					}
				}
			}
			else
			{
				list.AddRange(this.m_BracketList);
			}
			return list;
		}

		/// <summary>
		/// StartAbsorbed counts as absorbed, so the cursor is treated as inside a bubble while its
		/// absorb animation is still running.
		/// </summary>
		public bool IsCursorAbsorbed()
		{
			return this.m_cursorState == CardFuncBracket.CursorState.StartAbsorbed || this.m_cursorState == CardFuncBracket.CursorState.Absorbed;
		}

		/// <summary>
		/// Ignores a bracket already in the list, so callers can call this every frame for the same
		/// bracket.
		/// </summary>
		public void CheckAddBracket(CardFuncBracket.Bracket _brkt)
		{
			if (!this.m_BracketList.Contains(_brkt))
			{
				this.m_BracketList.Add(_brkt);
			}
		}

		/// <summary>
		/// Clears m_ActiveBrkt first when it is the removed bracket, so Update does not keep
		/// interacting with a bracket that has left the list.
		/// </summary>
		public void RemoveBracket(CardFuncBracket.Bracket _brkt)
		{
			if (this.m_BracketList.Contains(_brkt))
			{
				if (this.m_ActiveBrkt == _brkt)
				{
					this.m_ActiveBrkt = null;
				}
				this.m_BracketList.Remove(_brkt);
			}
		}

		public void ClearBracketList()
		{
			this.m_BracketList.Clear();
		}

		/// <summary>
		/// With _MustBeAbsorbed set, returns null unless the cursor is absorbed or being absorbed.
		/// _DistMin is the largest gap from _Pos, in Bracket.m_Where units, that a bracket may
		/// have; a bracket containing _Pos has a gap of zero.
		/// </summary>
		public CardFuncBracket.Bracket FindNearestBracketAtPos(Vector2 _Pos, float _DistMin, bool _MustBeEmpty = false, bool _IgnoreArmored = false, bool _MustBeAbsorbed = true)
		{
			if (_MustBeAbsorbed && !this.IsCursorAbsorbed())
			{
				return null;
			}
			// Brackets are visited in list order. _DistMin is passed by ref, so a later bracket is
			// found only if it is at least as close as every bracket seen before it. The last
			// bracket found that passes the filters is therefore the nearest one.
			CardFuncBracket.Bracket result = null;
			foreach (CardFuncBracket.Bracket candidate in this.m_BracketList)
			{
				CardFuncBracket.Bracket found = candidate.FindNearestBracketAtPos(_Pos, ref _DistMin);
				if (found == null)
				{
					continue;
				}
				// A rejected bracket has still lowered _DistMin, so brackets after it are found
				// only if they are at least as close as it.
				bool rejected = (_IgnoreArmored && found.IsArmored()) || (_MustBeEmpty && !LevelFunc.IsCardEmptyBubble(found.m_Mcga));
				if (!rejected)
				{
					result = found;
				}
			}
			return result;
		}

		/// <summary>
		/// Returns the bracket picked by ComputeBracketState whether or not the cursor is absorbed.
		/// It is null while no eligible bracket exists or after the active one was removed.
		/// </summary>
		public CardFuncBracket.Bracket GetClosestBracket()
		{
			return this.m_ActiveBrkt;
		}

		/// <summary>
		/// Unlike GetClosestBracket, returns null unless the cursor is absorbed or on its way in.
		/// </summary>
		public CardFuncBracket.Bracket GetAbsorbingBracket()
		{
			if (this.IsCursorAbsorbed())
			{
				return this.m_ActiveBrkt;
			}
			return null;
		}

		/// <summary>
		/// Must run before Update and DrawBracket. Both cursor factors start at minus the absolute
		/// wanted factor, which is the released value; the sign of m_cursorWantedFact marks absorb
		/// (positive) or release (negative). Clearing m_BracketTextureOld makes the next shader
		/// frame set its texture again.
		/// </summary>
		public void Start()
		{
			// The material must exist before CreateBracketTextures, which reads the cursor texture
			// from it.
			this.InstantiateMaterial();
			this.m_cursorCurrentFact = (this.m_cursorWantedFact = -Mathf.Abs(this.m_cursorWantedFact));
			this.m_CursorBrkt = new CardFuncBracket.Bracket();
			this.CreateBracketTextures();
			// The cursor bracket takes the size of the cursor texture.
			this.m_CursorBrkt.SetParams((float)this.m_cursorTexture.width, (float)this.m_cursorTexture.height, Color.white);
			this.m_ActiveBrkt = null;
			this.m_DoComputeBracket = true;
			this.m_BracketList.Clear();
			this.m_BracketTextureOld = null;
		}

		/// <summary>
		/// Loads the three bracket textures from Resources and takes the cursor texture from the
		/// material's _MtbCursTex slot.
		/// </summary>
		private void CreateBracketTextures()
		{
			this.m_BracketTexture = (Resources.Load("Anims/brackets/BulleA") as Texture2D);
			this.m_BracketArmoredTexture = (Resources.Load("Anims/brackets/BulleArmure") as Texture2D);
			this.m_BracketTranspTexture = (Resources.Load("Anims/brackets/BulleLetter") as Texture2D);
			this.m_cursorTexture = (this.m_shaderMaterial.GetTexture("_MtbCursTex") as Texture2D);
		}

		/// <summary>
		/// When the preferred card type is Transparent, plain and armored brackets both use the
		/// same transparent texture, so no style difference shows then.
		/// </summary>
		private Texture2D GetBracketTexture()
		{
			if (RlRuleMgr.GetPreferedCardType() == CardPrototype.CardType.Transparent)
			{
				return this.m_BracketTranspTexture;
			}
			return this.m_BracketTexture;
		}

		/// <summary>
		/// Same transparent override as GetBracketTexture; otherwise returns the armored texture.
		/// </summary>
		private Texture2D GetArmoredBracketTexture()
		{
			if (RlRuleMgr.GetPreferedCardType() == CardPrototype.CardType.Transparent)
			{
				return this.m_BracketTranspTexture;
			}
			return this.m_BracketArmoredTexture;
		}

		/// <summary>
		/// Turning bracket computing off also deactivates and releases the cursor. Turning it on
		/// activates the cursor at once instead of waiting for a drag start.
		/// </summary>
		public void SetDoComputeBrackets(bool _value)
		{
			this.m_DoComputeBracket = _value;
			this.ActivateCursor(this.m_DoComputeBracket);
		}

		/// <summary>
		/// Deactivating forces the released state and sets the shader's cursor factor _mtbF0 to 0.
		/// </summary>
		public void ActivateCursor(bool _value)
		{
			this.m_isCursorActive = _value;
			if (!this.m_isCursorActive)
			{
				this.ForceCursorReleasedMode();
				this.WorkaroundReleasedMaterial();
				this.m_shaderMaterial.SetFloat("_mtbF0", 0f);
			}
		}

		/// <summary>
		/// The render texture takes its size from m_RenderRect's initial width and height (512 by
		/// 512 by default), and Update restarts from that size each frame.
		/// </summary>
		private void InstantiateMaterial()
		{
			Material original = Resources.Load("Anims/brackets/MatBrackets") as Material;
			this.m_shaderMaterial = new Material(original);
			this.m_RenderTex = new RenderTexture((int)this.m_RenderRect.width, (int)this.m_RenderRect.height, 0, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Default);
			this.m_RenderTex.wrapMode = TextureWrapMode.Clamp;
			this.m_RenderTex.filterMode = FilterMode.Bilinear;
			this.m_RenderTex.Create();
		}

		private void WorkaroundReleasedMaterial()
		{
		}

		/// <summary>
		/// Horizontal breathing factor: it swings between 0.95 and 1.05 with a period of pi
		/// seconds.
		/// </summary>
		public static float ComputeFactTimeX()
		{
			return Mathf.Cos(Time.time * 2f) * 0.05f + 1f;
		}

		/// <summary>
		/// Vertical breathing factor: it swings between 0.97 and 1.03 with a period of pi/2
		/// seconds, twice as fast as the horizontal one.
		/// </summary>
		public static float ComputeFactTimeY()
		{
			return Mathf.Cos(Time.time * 4f) * 0.03f + 1f;
		}

		/// <summary>
		/// Scales _R about its own center by the current breathing factors. Example: width 100 and
		/// factor 1.05 give width 105 with x moved left by 2.5, so the center stays put.
		/// </summary>
		public Rect ComputeBreathingMvt(Rect _R)
		{
			Rect result = _R;
			float width = result.width;
			float num = CardFuncBracket.ComputeFactTimeX();
			result.width *= num;
			result.x += (width - result.width) / 2f;
			float height = result.height;
			num = CardFuncBracket.ComputeFactTimeY();
			result.height *= num;
			result.y += (height - result.height) / 2f;
			return result;
		}

		/// <summary>
		/// Runs once per frame after Start. The shader pass runs only while the shader is enabled,
		/// the cursor bracket is interacting and an active bracket exists; otherwise m_RenderTex
		/// keeps its last content.
		/// </summary>
		public void Update()
		{
			if (this.m_DoComputeBracket)
			{
				this.ComputeBracketState();
			}
			if (this.m_DisableShader || this.m_CursorBrkt.m_currentState != CardFuncBracket.Bracket.State.Interacting || !this.BracketIsDisplayedAsBubble(this.m_ActiveBrkt))
			{
				return;
			}
			this.WorkaroundReleasedMaterial();
			// Margin in GUI units around both bubbles; it is multiplied by the screen zoom below.
			float margin = 30f;
			// The rect restarts at the render texture size each frame, so the doubling below does
			// not build up over frames.
			this.m_RenderRect.width = (float)this.m_RenderTex.width;
			this.m_RenderRect.height = (float)this.m_RenderTex.height;
			float zoomX = GUIUtility.GetZoomScreen().x;
			float zoomY = GUIUtility.GetZoomScreen().y;
			// The top-left corner is the smaller of the two bubble positions minus the margin,
			// converted to screen units by the zoom, then clamped to the left and top screen
			// edges.
			this.m_RenderRect.x = (Mathf.Min(this.m_CursorBrkt.GetPos().x, this.m_ActiveBrkt.GetPos().x) - margin) * zoomX;
			this.m_RenderRect.y = (Mathf.Min(this.m_CursorBrkt.GetPos().y, this.m_ActiveBrkt.GetPos().y) - margin) * zoomY;
			if (this.m_RenderRect.x < 0f)
			{
				this.m_RenderRect.x = 0f;
			}
			if (this.m_RenderRect.y < 0f)
			{
				this.m_RenderRect.y = 0f;
			}
			// The needed size reaches the farther right and bottom edge of the two bubbles, plus
			// twice the margin.
			float neededWidth = Mathf.Max(this.m_CursorBrkt.GetDownRightCorner().x * zoomX - this.m_RenderRect.x, this.m_ActiveBrkt.GetDownRightCorner().x * zoomX - this.m_RenderRect.x) + margin * 2f * zoomX;
			float neededHeight = Mathf.Max(this.m_CursorBrkt.GetDownRightCorner().y * zoomY - this.m_RenderRect.y, this.m_ActiveBrkt.GetDownRightCorner().y * zoomY - this.m_RenderRect.y) + margin * 2f * zoomY;
			// Width and height are doubled together until both needs fit, which keeps the
			// texture's aspect. Example: a 512 by 512 texture and a needed width of 700 give a
			// 1024 by 1024 rect.
			while (neededWidth > this.m_RenderRect.width || neededHeight > this.m_RenderRect.height)
			{
				this.m_RenderRect.width *= 2f;
				this.m_RenderRect.height *= 2f;
			}
			// A rect that would cross the right or bottom screen edge is moved back so that it
			// ends at that edge.
			if (this.m_RenderRect.x + this.m_RenderRect.width >= (float)Screen.width)
			{
				this.m_RenderRect.x = (float)Screen.width - this.m_RenderRect.width;
			}
			if (this.m_RenderRect.y + this.m_RenderRect.height >= (float)Screen.height)
			{
				this.m_RenderRect.y = (float)Screen.height - this.m_RenderRect.height;
			}
			// Rounds the origin to even pixels. Example: x 103.4 halves to 51.7, rounds to 52 and
			// becomes 104.
			this.m_RenderRect.x = Mathf.Round(this.m_RenderRect.x / 2f) * 2f;
			this.m_RenderRect.y = Mathf.Round(this.m_RenderRect.y / 2f) * 2f;
			// Bubble center in the render rect's 0..1 space; see Bracket.GetShaderPos.
			Vector2 activeShaderPos = this.m_ActiveBrkt.GetShaderPos(this.m_RenderRect);
			this.m_shaderMaterial.SetFloat("_mtbPosX1", activeShaderPos.x);
			this.m_shaderMaterial.SetFloat("_mtbPosY1", activeShaderPos.y);
			Rect activeRect = GUIUtility.AdaptToScreenRect(this.m_ActiveBrkt.m_Where, false);
			// _mtbW1 and _mtbH1 give how many times the active bubble fits across the render rect.
			// Example: a 1024-wide rect over a 256-wide bubble gives 4.
			this.m_shaderMaterial.SetFloat("_mtbW1", this.m_RenderRect.width / activeRect.width);
			this.m_shaderMaterial.SetFloat("_mtbH1", this.m_RenderRect.height / activeRect.height);
			// The bubble style passes the reciprocal breathing factors, while armored passes 1 so
			// it does not breathe. The texture is set on the material only when it differs from
			// the cached m_BracketTextureOld.
			switch (this.m_ActiveBrkt.GetCurrentStyle())
			{
			case CardFuncBracket.Bracket.GraphicStyle.Bubble:
				this.m_shaderMaterial.SetFloat("_mFactTimeX", 1f / CardFuncBracket.ComputeFactTimeX());
				this.m_shaderMaterial.SetFloat("_mFactTimeY", 1f / CardFuncBracket.ComputeFactTimeY());
				if (this.m_BracketTextureOld != this.GetBracketTexture())
				{
					this.m_BracketTextureOld = this.GetBracketTexture();
					this.m_shaderMaterial.SetTexture("_LUTTex", this.m_BracketTextureOld);
				}
				break;
			case CardFuncBracket.Bracket.GraphicStyle.Armored:
				this.m_shaderMaterial.SetFloat("_mFactTimeX", 1f);
				this.m_shaderMaterial.SetFloat("_mFactTimeY", 1f);
				if (this.m_BracketTextureOld != this.GetArmoredBracketTexture())
				{
					this.m_BracketTextureOld = this.GetArmoredBracketTexture();
					this.m_shaderMaterial.SetTexture("_LUTTex", this.m_BracketTextureOld);
				}
				break;
			}
			// Cursor parameters are sent only while the cursor is active. Its scale uses the
			// dragged card's screen rect doubled, and it is left unchanged when no card is
			// dragged.
			if (this.m_isCursorActive)
			{
				this.m_shaderMaterial.SetFloat("_mtbF0", this.m_cursorCurrentFact);
				Vector2 cursorShaderPos = this.m_CursorBrkt.GetShaderPos(this.m_RenderRect);
				this.m_shaderMaterial.SetFloat("_mtbPosX0", cursorShaderPos.x);
				this.m_shaderMaterial.SetFloat("_mtbPosY0", cursorShaderPos.y);
				if (RlRuleMgr.m_Inst.m_CardDrag != null)
				{
					Rect dragRect = GUIUtility.AdaptToScreenRect(RlRuleMgr.m_Inst.m_CardDrag.m_WG2, false);
					this.m_shaderMaterial.SetFloat("_mtbW0", this.m_RenderRect.width / (dragRect.width * m_bracketDisplayRatio * 2f));
					this.m_shaderMaterial.SetFloat("_mtbH0", this.m_RenderRect.height / (dragRect.height * m_bracketDisplayRatio * 2f));
				}
			}
			// Contents are discarded, then the material's output is written into m_RenderTex,
			// which DrawBracketTextureShader shows at m_RenderRect.
			this.m_RenderTex.DiscardContents();
			Graphics.Blit(this.m_RenderTex, this.m_RenderTex, this.m_shaderMaterial);
		}

		/// <summary>
		/// Delegates to the bracket. A fade is allowed only when it changes the style and neither
		/// m_ForceArmoredStyle nor m_IgnoreTextureFading is set.
		/// </summary>
		public bool CanFadeFromGroupCompute(CardFuncBracket.Bracket _bra, bool _GoToArmorStyle)
		{
			return _bra.CanFadeFromGroupCompute(_GoToArmorStyle);
		}

		/// <summary>
		/// With _FadeFromRule, the check is skipped and m_ForceArmoredStyle is set to the target,
		/// so GetCurrentStyle reports armored at once when fading to armor.
		/// </summary>
		public void StartTextureFading(CardFuncBracket.Bracket _bra, bool _FadeToArmorStyle, bool _FadeFromRule = false)
		{
			if (_FadeFromRule)
			{
				_bra.m_ForceArmoredStyle = _FadeToArmorStyle;
			}
			else if (!this.CanFadeFromGroupCompute(_bra, _FadeToArmorStyle))
			{
				// Without _FadeFromRule, a fade the bracket refuses does nothing.
				return;
			}
			// Fades from bubble to armored by default, and the other way when _FadeToArmorStyle is
			// false.
			CardFuncBracket.Bracket.GraphicStyle graphicStyle = CardFuncBracket.Bracket.GraphicStyle.Bubble;
			CardFuncBracket.Bracket.GraphicStyle graphicStyle2 = CardFuncBracket.Bracket.GraphicStyle.Armored;
			if (!_FadeToArmorStyle)
			{
				graphicStyle = CardFuncBracket.Bracket.GraphicStyle.Armored;
				graphicStyle2 = CardFuncBracket.Bracket.GraphicStyle.Bubble;
			}
			_bra.StartTextureFading(this.m_TextureFadingDuration, graphicStyle, graphicStyle2);
			// This flag is shared by all brackets, and DrawBracketTextureFading clears it when any
			// fade ends.
			this.m_IsFadingBracket = true;
		}

		/// <summary>
		/// Only null is treated as not a bubble.
		/// </summary>
		private bool BracketIsDisplayedAsBubble(CardFuncBracket.Bracket _bra)
		{
			return _bra != null;
		}

		/// <summary>
		/// Shader output is used only for the active bracket, and only while the cursor interacts
		/// and no fade runs on that bracket.
		/// </summary>
		private bool BracketIsDisplayWithBubbleShader(CardFuncBracket.Bracket _bra)
		{
			return !this.m_DisableShader && _bra == this.m_ActiveBrkt && this.IsCursorInteracting() && !_bra.m_IsTextureFading;
		}

		/// <summary>
		/// The plain or fading texture is used when the shader is off, the bracket is alone, the
		/// cursor is inactive or a fade runs.
		/// </summary>
		private bool BracketIsDisplayedWithBubbleTex(CardFuncBracket.Bracket _bra)
		{
			return this.m_DisableShader || _bra.m_currentState == CardFuncBracket.Bracket.State.Alone || !this.m_isCursorActive || _bra.m_IsTextureFading;
		}

		public void DrawBracket(CardFuncBracket.Bracket _bra)
		{
			if (!this.BracketIsDisplayedAsBubble(_bra))
			{
				if (Event.current.type.Equals(EventType.Repaint))
				{
					if (_bra.m_Mcga.m_WG2.width * GUIUtility.AdaptScreenWidthFactor() > (float)CardPrototypeBank.m_TexDoubleBracket.width)
					{
						Graphics.DrawTexture(GUIUtility.AdaptToScreenRect(_bra.m_Mcga.m_WG2, false), CardPrototypeBank.m_TexDoubleBracket, 30, 30, 0, 0);
						return;
					}
					Graphics.DrawTexture(GUIUtility.AdaptToScreenRect(_bra.m_Mcga.m_WG2, false), CardPrototypeBank.m_TexDoubleBracket);
					return;
				}
			}
			else
			{
				// For a non-null bracket, the shader path is tried first; a bracket that fits
				// neither test is not drawn on this call.
				if (this.BracketIsDisplayWithBubbleShader(_bra))
				{
					this.DrawBracketTextureShader(_bra);
					return;
				}
				if (this.BracketIsDisplayedWithBubbleTex(_bra))
				{
					// m_TemporaryStopDrawBracket skips texture draws. Each call here takes one
					// off, and drawing happens only once the value goes below zero, after which it
					// is held at zero. Example: a value of 2 skips the next two calls and the
					// third one draws.
					CardFuncBracket.m_TemporaryStopDrawBracket--;
					if (CardFuncBracket.m_TemporaryStopDrawBracket < 0)
					{
						CardFuncBracket.m_TemporaryStopDrawBracket = 0;
						if (_bra.m_IsTextureFading)
						{
							this.DrawBracketTextureFading(_bra);
							return;
						}
						this.DrawBracketTextureNormal(_bra);
					}
				}
			}
		}

		/// <summary>
		/// Bubbles breathe unless frozen and use the plain texture; armored brackets use the
		/// armored one and stay still.
		/// </summary>
		private void DrawBracketTextureNormal(CardFuncBracket.Bracket _bra)
		{
			Rect where = _bra.m_Where;
			Texture2D tex = this.m_BracketTexture;
			switch (_bra.GetCurrentStyle())
			{
			case CardFuncBracket.Bracket.GraphicStyle.Bubble:
				if (!_bra.m_FreezeBubbleAnim)
				{
					where = this.ComputeBreathingMvt(where);
				}
				tex = this.GetBracketTexture();
				break;
			case CardFuncBracket.Bracket.GraphicStyle.Armored:
				tex = this.GetArmoredBracketTexture();
				break;
			}
			GUIUtility.DrawTexWithBorder(GUIUtility.AdaptToScreenRect(where, false), tex, (float)this.m_BracketTextureCornerSize, _bra.m_Color, true);
			// Keeps the screen rect drawn this time, breathing included, in m_BreathingRect.
			_bra.m_BreathingRect = GUIUtility.AdaptToScreenRect(where, false);
		}

		/// <summary>
		/// tex2 ends up holding the style being left, and tex the style being reached.
		/// </summary>
		private void DrawBracketTextureFading(CardFuncBracket.Bracket _bra)
		{
			Rect where = _bra.m_Where;
			Texture2D tex = this.GetArmoredBracketTexture();
			Texture2D tex2 = this.GetBracketTexture();
			if (_bra.m_FadeFromStyle == CardFuncBracket.Bracket.GraphicStyle.Armored)
			{
				tex2 = this.GetArmoredBracketTexture();
				tex = this.GetBracketTexture();
			}
			// The timer runs down by the frame time on each draw call for this bracket, not in
			// Update, so a bracket that is not drawn does not advance its fade.
			_bra.m_TextureFadingTimer = Mathf.Max(0f, _bra.m_TextureFadingTimer - Time.deltaTime);
			if (_bra.m_TextureFadingTimer <= 0f)
			{
				_bra.m_IsTextureFading = false;
				this.m_IsFadingBracket = false;
			}
			// Alpha a falls from 1 to 0 over the fade. The old style is drawn with a and the new
			// one over it with 1 - a. Example: duration 0.5 with 0.2 left gives 0.4 for the old
			// texture and 0.6 for the new.
			float a = _bra.m_TextureFadingTimer / this.m_TextureFadingDuration;
			Color color = _bra.m_Color;
			color.a = a;
			GUIUtility.DrawTexWithBorder(GUIUtility.AdaptToScreenRect(where, false), tex2, (float)this.m_BracketTextureCornerSize, color, true);
			Color color2 = _bra.m_Color;
			color2.a = 1f - a;
			GUIUtility.DrawTexWithBorder(GUIUtility.AdaptToScreenRect(where, false), tex, (float)this.m_BracketTextureCornerSize, color2, true);
		}

		/// <summary>
		/// Draws the whole render rect, which covers both the active bubble and the cursor.
		/// </summary>
		private void DrawBracketTextureShader(CardFuncBracket.Bracket _bra)
		{
			GUIUtility.DrawTexWithBorder(this.m_RenderRect, this.m_RenderTex, (float)this.m_BracketTextureCornerSize, _bra.m_Color, true);
		}

		/// <summary>
		/// True when the cursor is active and its bracket is in the Interacting state.
		/// </summary>
		private bool IsCursorInteracting()
		{
			return this.m_isCursorActive && this.m_CursorBrkt != null && this.m_CursorBrkt.m_currentState == CardFuncBracket.Bracket.State.Interacting;
		}

		/// <summary>
		/// Keep-alive sweep: on each repaint, brackets whose m_DoUpdateDisplay is false are removed
		/// and every flag is reset. A bracket therefore stays only if its owner sets the flag again
		/// before the next repaint. Removal waits for the second loop, because removing inside the
		/// first would shift indexes and skip brackets.
		/// </summary>
		public void OnGUI()
		{
			if (Event.current.type.Equals(EventType.Repaint))
			{
				List<CardFuncBracket.Bracket> list = new List<CardFuncBracket.Bracket>();
				for (int i = 0; i < this.m_BracketList.Count; i++)
				{
					CardFuncBracket.Bracket bracket = this.m_BracketList[i];
					if (!bracket.m_DoUpdateDisplay)
					{
						list.Add(bracket);
					}
					bracket.m_DoUpdateDisplay = false;
				}
				for (int j = 0; j < list.Count; j++)
				{
					this.RemoveBracket(list[j]);
				}
			}
		}

		public void FixedUpdate()
		{
		}

		/// <summary>
		/// Writes cursor and per-bracket state as labels. The per-bracket labels stack upward from
		/// the screen bottom, 30 pixels per bracket.
		/// </summary>
		private void OnGUIDisplayDebug()
		{
			GUI.Label(new Rect(0f, 0f, 100f, 300f), "x " + this.m_cursorPos.x.ToString() + ", y " + this.m_cursorPos.y.ToString());
			GUI.Label(new Rect(0f, 40f, 500f, 300f), "m_DoComputeBracket = " + this.m_DoComputeBracket.ToString());
			GUI.Label(new Rect(0f, 60f, 500f, 300f), "m_cursorState = " + this.m_cursorState.ToString());
			GUI.Label(new Rect(0f, 80f, 500f, 300f), "m_isCursorActive = " + this.m_isCursorActive.ToString());
			GUI.Label(new Rect(0f, 100f, 500f, 100f), "curs bracket state = " + this.m_CursorBrkt.m_currentState.ToString());
			int num = 0;
			foreach (CardFuncBracket.Bracket bracket in this.m_BracketList)
			{
				GUI.Label(new Rect(0f, (float)Screen.height - (100f + (float)num * 30f), 500f, 100f), string.Format("bracket state {0} = {1}", num.ToString(), bracket.m_currentState.ToString()));
				bool flag = bracket.m_Mcga == RlRuleMgr.m_Inst.m_CardDrag;
				bool flag2 = bracket.m_Mcga.m_FreezeBubbleAnim;
				GUI.Label(new Rect(0f, (float)Screen.height - (110f + (float)num * 30f), 500f, 100f), string.Format("bracket IsCardDrag {0} = {1}", num.ToString(), flag.ToString()));
				GUI.Label(new Rect(0f, (float)Screen.height - (120f + (float)num * 30f), 500f, 100f), string.Format("bracket IsFrozen {0} = {1}", num.ToString(), flag2.ToString()));
				num++;
			}
			GUI.Label(new Rect(0f, 120f, 500f, 100f), "m_SqrDistToClosestBrkt = " + this.m_SqrDistToClosestBrkt.ToString());
			if (this.m_ActiveBrkt != null)
			{
				GUI.Label(new Rect(0f, 140f, 500f, 100f), "x " + this.m_ActiveBrkt.GetPos().x.ToString() + ", y " + this.m_ActiveBrkt.GetPos().y.ToString());
				GUI.Label(new Rect(0f, 160f, 500f, 100f), "curs x " + this.m_CursorBrkt.GetPos().x.ToString() + ", y " + this.m_CursorBrkt.GetPos().y.ToString());
			}
		}

		/// <summary>
		/// Puts the cursor out of any bubble at once, without the release animation, with its
		/// factor at the released value.
		/// </summary>
		public void ForceCursorReleasedMode()
		{
			this.m_CursorBrkt.m_currentState = CardFuncBracket.Bracket.State.Alone;
			this.m_cursorState = CardFuncBracket.CursorState.Released;
			this.m_cursorCurrentFact = -Mathf.Abs(this.m_cursorWantedFact);
		}

		/// <summary>
		/// Cursor state machine run from Update. A drag start with a dragged card activates the
		/// cursor, and a drag end deactivates it; while active, the cursor bracket is centered on
		/// the dragged card.
		/// </summary>
		private void ComputeBracketState()
		{
			MouseController.Type type = LevelController.instance.root.mouseController.m_CurrentEvt.m_Type;
			if (type == MouseController.Type.DragStart && RlRuleMgr.m_Inst.m_CardDrag != null)
			{
				this.ActivateCursor(true);
			}
			else if (this.m_isCursorActive && type == MouseController.Type.DragEnd)
			{
				this.ActivateCursor(false);
			}
			if (!this.m_isCursorActive)
			{
				return;
			}
			if (RlRuleMgr.m_Inst.m_CardDrag != null)
			{
				float x = RlRuleMgr.m_Inst.m_CardDrag.m_WG2.center.x;
				float y = RlRuleMgr.m_Inst.m_CardDrag.m_WG2.center.y;
				this.m_cursorPos.x = x;
				this.m_cursorPos.y = y;
				this.m_CursorBrkt.SetCenterPos(this.m_cursorPos);
			}
			this.m_SqrDistToClosestBrkt = float.PositiveInfinity;
			// A new active bracket is chosen only in the Released state. In the other states the
			// chosen bracket stays locked, and only its distance is measured again.
			if (this.m_cursorState == CardFuncBracket.CursorState.Released)
			{
				this.m_ActiveBrkt = null;
				float num = float.PositiveInfinity;
				CardGroupAdd cardGroupAdd = null;
				if (RlRuleMgr.m_Inst.m_CardDrag != null)
				{
					// The group to exclude is the dragged card itself when it is a CardGroupAdd;
					// otherwise it is one found through LevelFunc for that card.
					cardGroupAdd = (RlRuleMgr.m_Inst.m_CardDrag as CardGroupAdd);
					if (cardGroupAdd == null)
					{
						cardGroupAdd = LevelFunc.GetGrpAddIfMultGroupContainsBubble(RlRuleMgr.m_Inst.m_CardDrag);
					}
				}
				foreach (CardFuncBracket.Bracket bracket in this.m_BracketList)
				{
					bracket.m_currentState = CardFuncBracket.Bracket.State.Alone;
					// Skips the dragged card's own bracket, the excluded group's bracket, phantom
					// cards and frozen bubbles. When a group is involved, it also skips that
					// group's source card and cards for which LevelFunc.HasParentHood with the
					// source returns true.
					if (bracket.m_Mcga != RlRuleMgr.m_Inst.m_CardDrag && bracket.m_Mcga != cardGroupAdd && !bracket.m_Mcga.m_IsPhantom && !bracket.m_FreezeBubbleAnim)
					{
						if (cardGroupAdd == null || (cardGroupAdd.m_SrcMcga != bracket.m_Mcga && !LevelFunc.HasParentHood(cardGroupAdd.m_SrcMcga, bracket.m_Mcga)))
						{
							// Distance is the squared distance to the nearest of the bracket's
							// three anchors; on a tie the earlier bracket in the list is kept.
							float minSqrDistToPos = bracket.GetMinSqrDistToPos(this.m_CursorBrkt.GetCenterPos());
							if (minSqrDistToPos < num)
							{
								num = minSqrDistToPos;
								this.m_ActiveBrkt = bracket;
							}
						}
					}
				}
				this.m_SqrDistToClosestBrkt = num;
			}
			else if (this.m_ActiveBrkt != null)
			{
				this.m_SqrDistToClosestBrkt = this.m_ActiveBrkt.GetMinSqrDistToPos(this.m_CursorBrkt.GetCenterPos());
			}
			if (this.m_ActiveBrkt == null)
			{
				this.ForceCursorReleasedMode();
				return;
			}
			// Armored or frozen bubbles, or a cursor farther than m_distMinToInteract (300 by
			// default, compared as 90000 squared), put both brackets back to Alone. If this
			// happens before absorption began, the interaction is cut off with a forced release.
			if (this.m_ActiveBrkt.IsArmored() || this.m_ActiveBrkt.m_FreezeBubbleAnim || this.m_SqrDistToClosestBrkt > this.m_ActiveBrkt.m_distMinToInteract * this.m_ActiveBrkt.m_distMinToInteract)
			{
				if (this.m_cursorState == CardFuncBracket.CursorState.Released && this.m_CursorBrkt.m_currentState == CardFuncBracket.Bracket.State.Interacting)
				{
					this.ForceCursorReleasedMode();
				}
				this.m_CursorBrkt.m_currentState = (this.m_ActiveBrkt.m_currentState = CardFuncBracket.Bracket.State.Alone);
				return;
			}
			// From here both brackets interact. Absorption starts within m_distToAbsorb, and
			// release starts at m_distToRelease or farther. SetParams keeps release at least as
			// large as absorb, so the gap between them stops the state from flipping; for a 128 by
			// 128 bracket these are 51.2 and 96.
			this.m_CursorBrkt.m_currentState = (this.m_ActiveBrkt.m_currentState = CardFuncBracket.Bracket.State.Interacting);
			switch (this.m_cursorState)
			{
			case CardFuncBracket.CursorState.Released:
				if (this.m_SqrDistToClosestBrkt <= this.m_ActiveBrkt.m_distToAbsorb * this.m_ActiveBrkt.m_distToAbsorb)
				{
					this.m_cursorWantedFact = Mathf.Abs(this.m_cursorWantedFact);
					if (this.BracketIsDisplayedAsBubble(this.m_ActiveBrkt))
					{
						this.m_cursorState = CardFuncBracket.CursorState.StartAbsorbed;
					}
					else
					{
						this.m_cursorState = CardFuncBracket.CursorState.Absorbed;
						this.m_cursorCurrentFact = this.m_cursorWantedFact;
					}
					AudioManager.PlayClip2D("Sons/SndEff_Bubble_enter", 1f);
					return;
				}
				break;
			case CardFuncBracket.CursorState.StartAbsorbed:
				// The factor climbs by m_absorbSpeed per second and is capped at the wanted value,
				// so the exact comparison below is reached. Example: going from -1 to 1 at speed
				// 10 with 0.016 s per frame takes 13 frames.
				this.m_cursorCurrentFact = Mathf.Min(this.m_cursorWantedFact, this.m_cursorCurrentFact + this.m_absorbSpeed * Time.deltaTime);
				if (this.m_cursorCurrentFact == this.m_cursorWantedFact)
				{
					this.m_cursorState = CardFuncBracket.CursorState.Absorbed;
					return;
				}
				break;
			case CardFuncBracket.CursorState.Absorbed:
				if (this.m_SqrDistToClosestBrkt >= this.m_ActiveBrkt.m_distToRelease * this.m_ActiveBrkt.m_distToRelease)
				{
					this.m_cursorWantedFact = -Mathf.Abs(this.m_cursorWantedFact);
					if (this.BracketIsDisplayedAsBubble(this.m_ActiveBrkt))
					{
						this.m_cursorState = CardFuncBracket.CursorState.StartReleased;
					}
					else
					{
						this.m_cursorState = CardFuncBracket.CursorState.Released;
						this.m_cursorCurrentFact = this.m_cursorWantedFact;
					}
					// Picks one of two exit sounds at random; integer Random.Range excludes its
					// upper bound, so it yields 0 or 1.
					string text = (Random.Range(0, 2) != 0) ? "b" : "a";
					AudioManager.PlayClip2D("Sons/SndEff_Bubble_exit_" + text, 1f);
					return;
				}
				break;
			case CardFuncBracket.CursorState.StartReleased:
				// Mirrors StartAbsorbed: the factor falls at m_releaseSpeed per second until it
				// reaches the negative wanted value.
				this.m_cursorCurrentFact = Mathf.Max(this.m_cursorWantedFact, this.m_cursorCurrentFact - this.m_releaseSpeed * Time.deltaTime);
				if (this.m_cursorCurrentFact == this.m_cursorWantedFact)
				{
					this.m_cursorState = CardFuncBracket.CursorState.Released;
					return;
				}
				break;
			}
		}

		/// <summary>
		/// Border size passed to GUIUtility.DrawTexWithBorder for every bracket texture.
		/// </summary>
		public int m_BracketTextureCornerSize = 60;

		private static CardFuncBracket m_Instance;

		public bool m_DisableShader;

		/// <summary>
		/// Brackets to track and draw; OnGUI removes those not refreshed through m_DoUpdateDisplay.
		/// </summary>
		public List<CardFuncBracket.Bracket> m_BracketList = new List<CardFuncBracket.Bracket>();

		/// <summary>
		/// Squared distance from the cursor to the active bracket, or positive infinity when no
		/// bracket was chosen.
		/// </summary>
		private float m_SqrDistToClosestBrkt = float.PositiveInfinity;

		/// <summary>
		/// Target cursor factor. Its sign selects absorbed (positive) or released (negative), and
		/// its size is kept.
		/// </summary>
		private float m_cursorWantedFact = 1f;

		/// <summary>
		/// Factor sent to the shader as _mtbF0; it moves toward m_cursorWantedFact during
		/// StartAbsorbed and StartReleased.
		/// </summary>
		private float m_cursorCurrentFact = 1f;

		/// <summary>
		/// Seconds a style cross-fade lasts; it is also the divisor for the fade alpha.
		/// </summary>
		private float m_TextureFadingDuration = 0.5f;

		private const float m_bracketDisplayRatio = 1f;

		public Texture2D m_BracketTexture;

		public Texture2D m_BracketArmoredTexture;

		public Texture2D m_BracketTranspTexture;

		/// <summary>
		/// Texture last set in the material's _LUTTex slot, kept so the texture is not set again
		/// needlessly.
		/// </summary>
		public Texture2D m_BracketTextureOld;

		public Material m_shaderMaterial;

		public RenderTexture m_RenderTex;

		public Texture2D m_cursorTexture;

		/// <summary>
		/// Screen area the render texture covers; its initial size also sets the render texture's
		/// size.
		/// </summary>
		public Rect m_RenderRect = new Rect(100f, 100f, 512f, 512f);

		public float m_renderTexScreenRatio = 1f;

		public float m_absorbSpeed = 10f;

		public float m_releaseSpeed = 10f;

		public Vector2 m_cursorTexOffset = new Vector2(1f, 0f);

		private CardFuncBracket.Bracket m_CursorBrkt;

		private Vector2 m_cursorPos;

		private CardFuncBracket.Bracket m_ActiveBrkt;

		/// <summary>
		/// Starts as Released, the only state in which ComputeBracketState chooses a new active
		/// bracket.
		/// </summary>
		private CardFuncBracket.CursorState m_cursorState = CardFuncBracket.CursorState.Released;

		private bool m_isCursorActive;

		public bool m_DoComputeBracket = true;

		public bool m_IsFadingBracket;

		/// <summary>
		/// Number of upcoming texture draw calls to skip; see DrawBracket.
		/// </summary>
		public static int m_TemporaryStopDrawBracket;

		/// <summary>
		/// One bubble: its GUI-space rect, three anchor points for distance checks, absorb and
		/// release radii, style and fade state, and the kill-zone rect.
		/// </summary>
		public class Bracket
		{
			public Bracket()
			{
			}

			public Bracket(CardGroupAdd _Mcga)
			{
				this.m_Mcga = _Mcga;
			}

			/// <summary>
			/// Size is written before SetCenterPos, so the rect is centered using the new size. The
			/// other overload then derives anchors and radii from it.
			/// </summary>
			public void SetParams(Rect _Rect, Color _Color)
			{
				this.m_Where.width = _Rect.width;
				this.m_Where.height = _Rect.height;
				this.SetCenterPos(_Rect.center);
				this.SetParams(_Rect.width, _Rect.height, _Color);
			}

			/// <summary>
			/// Anchors are the center and two points a quarter width to its left and right. They
			/// are taken from m_Where now, and SetPos or SetCenterPos do not move them later. Radii
			/// are half the smaller side times the ratios: 128 by 128 with the defaults gives 51.2
			/// to absorb and 96 to release, swapped if the ratios make absorb larger.
			/// </summary>
			public void SetParams(float width, float height, Color _Color)
			{
				this.m_Where.width = width * 1f;
				this.m_Where.height = height * 1f;
				this.m_width = width * 1f;
				this.m_height = height * 1f;
				Vector2 vector = new Vector2(this.m_Where.center.x, this.m_Where.center.y);
				this.m_centerMiddle = vector;
				this.m_centerLeft = new Vector2(vector.x - this.m_width / 4f, vector.y);
				this.m_centerRight = new Vector2(vector.x + this.m_width / 4f, vector.y);
				this.m_distToAbsorb = Mathf.Min(width, height) / 2f * this.m_absorbRatio;
				this.m_distToRelease = Mathf.Min(width, height) / 2f * this.m_releaseRatio;
				if (this.m_distToAbsorb > this.m_distToRelease)
				{
					Debug.LogWarning("m_distToAbsorb > m_distToRelease, swapping values");
					float distToAbsorb = this.m_distToAbsorb;
					this.m_distToAbsorb = this.m_distToRelease;
					this.m_distToRelease = distToAbsorb;
				}
				this.m_Color = _Color;
				if (AppStatusManager.UseKillBubbleCorner)
				{
					Vector2 vector2 = new Vector2(this.m_Where.x, this.m_Where.y);
					float width2 = this.m_Where.width;
					float height2 = this.m_Where.height;
					// Kill zone is 22% by 20% of the smaller side, placed at the top-right corner.
					// Example: 128 by 128 at the origin gives a 28.16 by 25.6 rect at x 99.84.
					float num = (width2 <= height2) ? width2 : height2;
					this.m_KillZoneSize.x = num * 22f / 100f;
					this.m_KillZoneSize.y = num * 20f / 100f;
					this.m_KillZoneRect = new Rect(vector2.x + width2 - this.m_KillZoneSize.x, vector2.y, this.m_KillZoneSize.x, this.m_KillZoneSize.y);
					float num2 = 1f;
					if (this.m_Mcga != null)
					{
						num2 = this.m_Mcga.m_ZL2.y;
					}
					// Enlarged through GeometryUtility.ZoomRect by 2.5 times the card's m_ZL2.y,
					// or by 2.5 without a card. It is then capped at a 60 by 60 square around its
					// own center.
					this.m_KillZoneRect = GeometryUtility.ZoomRect(this.m_KillZoneRect, 2.5f * num2);
					if (this.m_KillZoneRect.width > 60f || this.m_KillZoneRect.height > 60f)
					{
						Vector2 center = this.m_KillZoneRect.center;
						this.m_KillZoneRect.width = (this.m_KillZoneRect.height = 60f);
						this.m_KillZoneRect.x = center.x - this.m_KillZoneRect.width / 2f;
						this.m_KillZoneRect.y = center.y - this.m_KillZoneRect.height / 2f;
					}
				}
			}

			public bool IsArmored()
			{
				return this.GetCurrentStyle() == CardFuncBracket.Bracket.GraphicStyle.Armored;
			}

			public void SetArmoredStyle(bool _IsArmored)
			{
				if (_IsArmored)
				{
					this.m_currentStyle = CardFuncBracket.Bracket.GraphicStyle.Armored;
					return;
				}
				this.m_currentStyle = CardFuncBracket.Bracket.GraphicStyle.Bubble;
			}

			/// <summary>
			/// m_ForceArmoredStyle overrides m_currentStyle, so SetArmoredStyle(false) has no
			/// visible effect while it is set.
			/// </summary>
			public CardFuncBracket.Bracket.GraphicStyle GetCurrentStyle()
			{
				if (this.m_ForceArmoredStyle)
				{
					return CardFuncBracket.Bracket.GraphicStyle.Armored;
				}
				return this.m_currentStyle;
			}

			public bool CanFadeFromGroupCompute(bool FadeToArmorStyle)
			{
				return this.IsArmored() != FadeToArmorStyle && !this.m_ForceArmoredStyle && !this.m_IgnoreTextureFading;
			}

			public Vector2 GetDownRightCorner()
			{
				return new Vector2(this.m_Where.x + this.m_Where.width, this.m_Where.y + this.m_Where.height);
			}

			public Vector2 GetPos()
			{
				return new Vector2(this.m_Where.x, this.m_Where.y);
			}

			public Vector2 GetCenterPos()
			{
				return this.m_Where.center;
			}

			/// <summary>
			/// Maps the bubble's screen center into 0..1 inside RenderRect, with y flipped because
			/// GUI y grows downward. Example: center (300, 200) in rect (100, 100, 512, 512) gives
			/// about (0.39, 0.80).
			/// </summary>
			public Vector2 GetShaderPos(Rect RenderRect)
			{
				Rect rect = GUIUtility.AdaptToScreenRect(this.m_Where, false);
				return new Vector2((rect.center.x - RenderRect.x) / RenderRect.width, 1f - (rect.center.y - RenderRect.y) / RenderRect.height);
			}

			public void SetPos(Vector2 _pos)
			{
				this.m_Where.x = _pos.x;
				this.m_Where.y = _pos.y;
			}

			/// <summary>
			/// Moves the rect so its center is at _centerPos with the current size; the anchors are
			/// not updated.
			/// </summary>
			public void SetCenterPos(Vector2 _centerPos)
			{
				this.m_Where.x = _centerPos.x - this.m_Where.width / 2f;
				this.m_Where.y = _centerPos.y - this.m_Where.height / 2f;
			}

			/// <summary>
			/// Squared, to avoid a square root; callers compare it with squared radii.
			/// </summary>
			public float GetMinSqrDistToPos(Vector2 pos)
			{
				float sqrMagnitude = Vector2.SqrMagnitude(this.m_centerLeft - pos);
				float sqrMagnitude2 = Vector2.SqrMagnitude(this.m_centerMiddle - pos);
				float sqrMagnitude3 = Vector2.SqrMagnitude(this.m_centerRight - pos);
				return Mathf.Min(Mathf.Min(sqrMagnitude, sqrMagnitude2), sqrMagnitude3);
			}

			/// <summary>
			/// The gap is the larger of the horizontal and vertical distances from _Where to the
			/// rect, and zero inside it. Example: rect (0, 0, 100, 50) and point (120, 60) give
			/// gaps 20 and 10, so 20. A gap equal to _DistMin still counts, and _DistMin is lowered
			/// to it.
			/// </summary>
			public CardFuncBracket.Bracket FindNearestBracketAtPos(Vector2 _Where, ref float _DistMin)
			{
				Rect where = this.m_Where;
				float num = 0f;
				if (_Where.x < where.x)
				{
					num = where.x - _Where.x;
				}
				if (_Where.x > where.x + where.width)
				{
					num = _Where.x - (where.x + where.width);
				}
				float num2 = 0f;
				if (_Where.y < where.y)
				{
					num2 = where.y - _Where.y;
				}
				if (_Where.y > where.y + where.height)
				{
					num2 = _Where.y - (where.y + where.height);
				}
				float num3 = Mathf.Max(num, num2);
				if (num3 > _DistMin)
				{
					return null;
				}
				_DistMin = num3;
				return this;
			}

			/// <summary>
			/// Only records the fade; DrawBracketTextureFading runs it down.
			/// </summary>
			public void StartTextureFading(float _FadingDuration, CardFuncBracket.Bracket.GraphicStyle _FromStyle, CardFuncBracket.Bracket.GraphicStyle _ToStyle)
			{
				this.m_IsTextureFading = true;
				this.m_TextureFadingTimer = _FadingDuration;
				this.m_FadeFromStyle = _FromStyle;
				this.m_FadeToStyle = _ToStyle;
			}

			public CardFuncBracket.Bracket.State m_currentState;

			public CardFuncBracket.Bracket.GraphicStyle m_currentStyle;

			public bool m_ForceArmoredStyle;

			public float m_width = 128f;

			public float m_height = 128f;

			public float m_distMinToInteract = 300f;

			public float m_absorbRatio = 0.8f;

			public float m_releaseRatio = 1.5f;

			public float m_distToAbsorb = 100f;

			public float m_distToRelease = 120f;

			public Vector2 m_centerLeft;

			public Vector2 m_centerMiddle;

			public Vector2 m_centerRight;

			public CardGroupAdd m_Mcga;

			public Rect m_Where = new Rect(0f, 0f, 0f, 0f);

			public Color m_Color = Color.white;

			/// <summary>
			/// Keep-alive flag: it must be set before each repaint, or OnGUI removes the bracket.
			/// </summary>
			public bool m_DoUpdateDisplay;

			/// <summary>
			/// Frozen bubbles skip breathing, are not chosen as the active bracket and do not
			/// interact with the cursor.
			/// </summary>
			public bool m_FreezeBubbleAnim;

			public bool m_IsTextureFading;

			public float m_TextureFadingTimer;

			public CardFuncBracket.Bracket.GraphicStyle m_FadeFromStyle;

			public CardFuncBracket.Bracket.GraphicStyle m_FadeToStyle;

			public bool m_IgnoreTextureFading;

			public Rect m_BreathingRect;

			public Rect m_KillZoneRect;

			/// <summary>
			/// Starting size; SetParams overwrites it when the kill-zone option is on.
			/// </summary>
			private Vector2 m_KillZoneSize = new Vector2(50f, 50f);

			public enum State
			{
				Alone,
				Interacting
			}

			public enum GraphicStyle
			{
				Bubble,
				Armored
			}
		}

		/// <summary>
		/// Cursor cycle: Released, StartAbsorbed, Absorbed, StartReleased, then back. The two Start
		/// states animate the cursor factor.
		/// </summary>
		public enum CursorState
		{
			StartAbsorbed,
			Absorbed,
			StartReleased,
			Released
		}
	}
}
