/*
 * Builds and runs the level-select grid for the current chapter, with one dragon icon per
 * sub-level. Start loads every level prototype through GetLPto. PrepareAllDragon turns those
 * prototypes, in the same flat order, into OneDragon entries that hold screen rectangles, tint,
 * star count and lock state; the tutorial and star-requirement tables use that same flat index.
 * OnGUI reveals the dragons progressively as Update raises m_NbLevelLoaded over time, then draws
 * the chapter star total and avatar. Update turns clicks into Play, or into lock and unlock
 * actions run by actionManager, and Play stores the level to load and switches scene.
 */
using TalreLin;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Menus.Levels
{
	public class ScMenuLevel2 : Menu
	{
		[Inject]
		private ProfileViewData profile;

		public int m_NumChapter;

		/// <summary>
		/// Flat index of the chosen dragon in m_LOneDragon; -1 means no selection.
		/// </summary>
		private int m_SelectedSubLevel = -1;

		/// <summary>
		/// Grid origin in reference pixels before AdaptToScreenRect; Start overwrites it according
		/// to the total sub-level count.
		/// </summary>
		private Vector2 StartGrid = new Vector2(130f, 40f);

		/// <summary>
		/// Horizontal and vertical spacing between grid cells, also chosen in Start.
		/// </summary>
		private Vector2 DecalGrid = new Vector2(110f, 90f);

		/// <summary>
		/// Cache of dragon textures indexed by dragon texture number, so sub-levels that share a
		/// texture load it once.
		/// </summary>
		private readonly Texture2D[] m_TexDragon = new Texture2D[10];

		private int m_NbSubLevel;

		/// <summary>
		/// Number of dragons OnGUI may draw so far, recomputed each Update from elapsed time.
		/// </summary>
		private int m_NbLevelLoaded;

		private Texture2D m_StarGaugeTex;

		private Texture2D m_LockTex;

		private readonly float m_EtoileResize = 0.6f;

		private Texture2D m_BgTex;

		private float m_StartTime;

		public GUISkin m_GUISkin;

		public GUISkin m_GUISkinTuto;

		public ActionManager actionManager = new ActionManager();

		public Texture2D m_TexEtoile;

		private readonly List<ScMenuLevel2.OneDragon> m_LOneDragon = new List<ScMenuLevel2.OneDragon>();

		/// <summary>
		/// Flat indexes of sub-levels whose prototype has an intro tutorial; OnGUI marks them with
		/// an extra icon.
		/// </summary>
		private readonly List<int> m_LTutoIndex = new List<int>();

		/// <summary>
		/// Maps a flat sub-level index to the number of chapter stars needed to open it; only
		/// entries with a positive requirement are added.
		/// </summary>
		private readonly Dictionary<int, int> m_LLokedLvl = new Dictionary<int, int>();

		public bool m_SelectionModeOpen;

		/// <summary>
		/// Lock animation shown when a level lacks stars; Update clears it once its action stops
		/// running, and only one can exist at a time.
		/// </summary>
		public ActionShowLevelLock m_ActUnlock;

		/// <summary>
		/// Unlock animation; when it finishes, Update plays its dragon.
		/// </summary>
		public ActionUnlockLvl m_ActUnlock2;

		public override void Awake()
		{
			base.Awake();
			this.m_NumChapter = this.chapterManager.currentChapterId;
			// When the intro menu has not set its flag, this menu sets it and runs ScMenuChap's
			// setup and chapter start for the current chapter itself.
			if (!IntroMenu.m_WasAwaken)
			{
				IntroMenu.m_WasAwaken = true;
				ScMenuChap.Awake_LL();
				ScMenuChap.StartChapter_LL(this.m_NumChapter);
			}
			this.CreateBackButton(PrefMgr.m_Game_MenuChapitre);
			this.CreateOptionsButton();
		}

		private void Start()
		{
			Resources.UnloadUnusedAssets();
			// Background and texture names are one-based, while m_NumChapter is zero-based.
			int num = this.m_NumChapter + 1;
			if (LevelTypeUtility.levelType == LevelTypeUtility.LevelType.None)
			{
				LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
			}
			this.LoadAndCenterBackground(num);
			DragonTextureUtility.SetChapter(this.m_NumChapter);
			this.m_StarGaugeTex = (Resources.Load("Images/MenuWin2/etoile") as Texture2D);
			this.m_LockTex = (Resources.Load("Images/fond/kadna") as Texture2D);
			this.m_StartTime = Time.time;
			this.m_SelectedSubLevel = -1;
			this.m_NbSubLevel = 0;
			for (int i = 0; i < LevelBank.GetNbLevel(); i++)
			{
				this.m_NbSubLevel += LevelBank.GetNbSubLevel(i);
			}
			// Denser layouts for larger chapters: above 49 sub-levels the grid starts at y 40 with
			// 90 rows apart, above 30 at y 90 with 100 apart, otherwise at y 100 with 110 apart.
			if (this.m_NbSubLevel > 49)
			{
				this.StartGrid = new Vector2(130f, 40f);
				this.DecalGrid = new Vector2(110f, 90f);
			}
			else if (this.m_NbSubLevel > 30)
			{
				this.StartGrid = new Vector2(130f, 90f);
				this.DecalGrid = new Vector2(110f, 100f);
			}
			else
			{
				this.StartGrid = new Vector2(130f, 100f);
				this.DecalGrid = new Vector2(110f, 110f);
			}
			// Only the starting y is scaled by the screen reference ratio; spacing stays in
			// reference units until AdaptToScreenRect.
			this.StartGrid.y = this.StartGrid.y * TalreLin.Algebra.Utilities.GUIUtility.GetScreenRefRatio();
			// The prototype list must be built before PrepareAllDragon, which reads it by a
			// running index in the same level-then-sub-level order.
			List<LevelPrototype> lPto = this.GetLPto();
			this.PrepareAllDragon(lPto);
			this.StartChapterMusic();
			// Index j matches the flat dragon index, so both tables can be queried with the same
			// counter that OnGUI and Update use.
			for (int j = 0; j < lPto.Count; j++)
			{
				if (lPto[j].m_IntroTuto != null)
				{
					this.m_LTutoIndex.Add(j);
				}
				if (lPto[j].m_NbrStarsRequired > 0)
				{
					this.m_LLokedLvl.Add(j, lPto[j].m_NbrStarsRequired);
				}
			}
			Menu.sceneToLoadBackOnReturn = "ScMenuLevel";
			this.m_TexEtoile = (Resources.Load("Images/MenuWin2/etoile") as Texture2D);
		}

		public void StartChapterMusic()
		{
			AudioClip clip = FindChapterMusic(this.chapterManager.currentChapterId);
			float volume = 1f;
			AudioManager.PlayMusic(clip, volume);
		}

		/// <summary>
		/// Tries the chapter's own loop, then chapter modulo 5, then loop 0; for example chapter 7
		/// tries SndLoop_Game_7, then SndLoop_Game_2, then SndLoop_Game_0. The exception names only
		/// the first path tried.
		/// </summary>
		public static AudioClip FindChapterMusic(int _ChapterCurrentID)
		{
			string text = "SndLoop_Game_" + _ChapterCurrentID.ToString();
			string text2 = "Music/" + text;
			AudioClip audioClip = Resources.Load(text2) as AudioClip;
			if (audioClip == null)
			{
				audioClip = (Resources.Load("Music/SndLoop_Game_" + (_ChapterCurrentID % 5).ToString()) as AudioClip);
			}
			if (audioClip == null)
			{
				audioClip = (Resources.Load("Music/SndLoop_Game_" + 0.ToString()) as AudioClip);
			}
			if (audioClip == null)
			{
				throw new Exception("Sound resource " + text2 + " not found");
			}
			return audioClip;
		}

		private void PrepareAllDragon(List<LevelPrototype> _LvlPto)
		{
			int num = 0;
			this.m_LOneDragon.Clear();
			// Aspect-fitted box for the lock icon inside an 80 by 80 cell, computed once and
			// reused for every dragon.
			Rect rect = this.RelativeTexturePosition(this.m_LockTex, 80, 80);
			int num2 = 0;
			for (int i = 0; i < LevelBank.GetNbLevel(); i++)
			{
				for (int j = 0; j < LevelBank.GetNbSubLevel(i); j++)
				{
					OneDragon oneDragon = new OneDragon();
					int num3 = i;
					// The last sub-level of a level uses the next dragon texture, so level 0's
					// final sub-level shows texture 1.
					if (j == LevelBank.GetNbSubLevel(i) - 1)
					{
						num3++;
					}
					if (this.m_TexDragon[num3] == null)
					{
						TextureUtility.LoadFromBytes(ref this.m_TexDragon[num3], "DragonsDemi/" + DragonTextureUtility.dragonTextureNames[num3], TextureUtility.DoUponMissing.JUST_WARN);
					}
					oneDragon.DragonTex = this.m_TexDragon[num3];
					Rect rect2 = this.RelativeTexturePosition(oneDragon.DragonTex, 80, 80);
					oneDragon.m_Level = i;
					oneDragon.m_SubLevel = j;
					// Seven dragons per row: flat index 9 lands in column 2, row 1, giving x = 130
					// + 2 * 110 = 350 and y = StartGrid.y + DecalGrid.y.
					Vector2 vector = new Vector2(this.StartGrid.x + (float)(num % 7) * this.DecalGrid.x, this.StartGrid.y + (float)(num / 7) * this.DecalGrid.y);
					oneDragon.DrawStar = true;
					// Click area used by Update, 100 by 100 and offset by 10 so it surrounds the
					// 80 by 80 dragon cell.
					oneDragon.m_R = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(vector.x - 10f, vector.y - 10f, 100f, 100f), false);
					oneDragon.RDragon = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(vector.x + rect2.x, vector.y + rect2.y, rect2.width, rect2.height), false);
					oneDragon.RStar = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(vector.x + 18f, vector.y + 70f, 19f, 19f), false);
					oneDragon.RLock = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(new Rect(vector.x + rect.x + 18f, vector.y + rect.y + 18f, rect.width, rect.height), false);
					string subLevelId = LevelBank.GetSubLevelId(i, j);
					LevelPrototype levelPrototype = _LvlPto[num2];
					num2++;
					// Both star flags give 3 stars, star-yum alone gives 2, neither gives 1; move
					// count alone without star-yum keeps 3.
					oneDragon.m_MaxNbStars = 3;
					if (levelPrototype.m_ShowStarYum && !levelPrototype.m_ShowStarNbCoup)
					{
						oneDragon.m_MaxNbStars = 2;
					}
					else if (!levelPrototype.m_ShowStarYum && !levelPrototype.m_ShowStarNbCoup)
					{
						oneDragon.m_MaxNbStars = 1;
					}
					// Progression record for this sub-level, created on first access; OnGUI reads
					// its stars and Update reads its lock state.
					oneDragon.status = this.progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(this.m_NumChapter).GetOrCreateLevel(subLevelId);
					// With cheats enabled a locked level is treated as open, so Play will load it.
					if (oneDragon.status.lockState == LockState.Locked && !ScMenuChapBase.CheatsEnabled)
					{
						oneDragon.m_IsOpen = false;
						// Locked dragons are drawn half-transparent black with a lock and no
						// stars; open but unwon dragons are half-transparent white without stars.
						oneDragon.col = new Color(0f, 0f, 0f, 0.5f);
						oneDragon.DrawStar = false;
						oneDragon.DrawLock = true;
					}
					else
					{
						oneDragon.m_IsOpen = true;
						if (oneDragon.status.lockState == LockState.Won)
						{
							oneDragon.col = Color.white;
							oneDragon.DrawStar = true;
						}
						else
						{
							oneDragon.col = new Color(1f, 1f, 1f, 0.5f);
							oneDragon.DrawStar = false;
						}
						if (num == this.m_SelectedSubLevel)
						{
							oneDragon.col = new Color(0.5f, 0f, 0f, 1f);
						}
					}
					this.m_LOneDragon.Add(oneDragon);
					num++;
				}
			}
		}

		private void LoadAndCenterBackground(int _ChaptitreId)
		{
			GameObject gameObject = GameObject.Find("Fond");
			string path = "Fond" + _ChaptitreId.ToString() + "b";
			TextureUtility.LoadFromBytes(ref this.m_BgTex, "Images/fond/" + path, TextureUtility.DoUponMissing.JUST_WARN);
			gameObject.GetComponent<GUITexture>().texture = this.m_BgTex;
			this.Center(gameObject);
		}

		/// <summary>
		/// With a zero scale the legacy GUITexture is sized by its pixelInset alone, which is then
		/// adapted to the current screen.
		/// </summary>
		private void Center(GameObject _GO)
		{
			_GO.transform.position = new Vector3(0.5f, 0.5f, 0f);
			_GO.transform.localScale = new Vector3(0f, 0f, 0f);
			_GO.GetComponent<GUITexture>().pixelInset = TalreLin.Algebra.Utilities.GUIUtility.AdaptToScreenRect(_GO.GetComponent<GUITexture>().pixelInset, false);
		}

		/// <summary>
		/// Fits a texture inside a width by height box keeping its aspect ratio and centring it,
		/// using integer arithmetic. A 160 by 80 texture in 80 by 80 gets height 80 * 80 / 160 = 40
		/// and y offset 20, giving Rect(0, 20, 80, 40).
		/// </summary>
		private Rect RelativeTexturePosition(Texture2D _Texture, int _Width, int _Height)
		{
			int num = _Width;
			int num2 = _Height;
			int num3 = 0;
			int num4 = 0;
			if (_Texture.width > _Texture.height)
			{
				num2 = _Height * _Texture.height / _Texture.width;
				num4 = (_Height - num2) / 2;
			}
			else
			{
				num = _Width * _Texture.width / _Texture.height;
				num3 = (_Width - num) / 2;
			}
			return new Rect((float)num3, (float)num4, (float)num, (float)num2);
		}

		protected override void OnGUI()
		{
			base.OnGUI();
			// Nothing is drawn once the scene is being left.
			if (this.isLeavingScene)
			{
				return;
			}
			GUISkin skin = GUI.skin;
			this.m_GUISkin = FontManager.GetFontTitle(2);
			this.m_GUISkinTuto = FontManager.GetFontTuto(2);
			GUI.skin.font = this.m_GUISkin.font;
			string text = TextManager.Instance.Get("MenuLevel.Title", new object[0]);
			TalreLin.Algebra.Utilities.GUIUtility.DrawTextXCentered((float)Screen.height - 80f * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenHeightFactor(), text);
			Color color = GUI.color;
			if (this.m_LOneDragon.Count == 0)
			{
				return;
			}
			int num = 0;
			for (int i = 0; i < LevelBank.GetNbLevel(); i++)
			{
				for (int j = 0; j < LevelBank.GetNbSubLevel(i); j++)
				{
					// m_LOneDragon follows the same level-then-sub-level order, so the running
					// counter num indexes it directly.
					OneDragon oneDragon = this.m_LOneDragon[num];
					// The dragon's tint applies only to its own texture; the saved colour is
					// restored before stars and icons.
					GUI.color = oneDragon.col;
					if (oneDragon.DragonTex != null)
					{
						GUI.DrawTexture(oneDragon.RDragon, oneDragon.DragonTex);
					}
					GUI.color = color;
					if (oneDragon.DrawStar)
					{
						int stars = oneDragon.status.stars;
						Rect rect = oneDragon.RStar;
						for (int k = 0; k < oneDragon.m_MaxNbStars; k++)
						{
							Color color2 = GUI.color;
							// Stars beyond the earned count are greyed: with 3 possible and 1
							// earned, one full star and two grey ones are drawn.
							if (k >= stars)
							{
								GUI.color = new Color(0.666f, 0.666f, 0.666f, 0.666f);
							}
							GUI.DrawTexture(rect, this.m_StarGaugeTex);
							GUI.color = color2;
							rect.x += rect.width;
						}
					}
					if (oneDragon.DrawLock)
					{
						GUI.DrawTexture(oneDragon.RLock, this.m_LockTex);
					}
					if (this.m_LTutoIndex.Contains(num))
					{
						GUI.DrawTexture(TalreLin.Algebra.Utilities.GeometryUtility.ZoomRect(oneDragon.RLock, 0.5f), (Resources.Load("Images/Fx/BTN05") as Texture2D));
					}
					// The star-requirement badge is hidden for a dragon that is the target of a
					// running lock or unlock action, and once the level is won.
					if (this.m_ActUnlock == null || this.m_ActUnlock.m_Dragon != this.m_LOneDragon[num])
					{
						if (this.m_ActUnlock2 == null || this.m_ActUnlock2.m_Dragon != this.m_LOneDragon[num])
						{
							if (this.m_LLokedLvl.ContainsKey(num) && oneDragon.status.lockState != LockState.Won)
							{
								GUI.DrawTexture(oneDragon.RLock, (Resources.Load("Images/Fx/cadenas") as Texture2D));
								Rect rect2 = oneDragon.RLock;
								rect2.x += rect2.width / 2f;
								// The star badge sits half the lock width right of and above the
								// lock, with the required star count printed in black at its
								// centre.
								rect2.y -= rect2.width / 2f;
								GUI.DrawTexture(rect2, (Resources.Load("Images/Fx/rate_star") as Texture2D));
								Color color3 = GUI.color;
								GUI.color = Color.black;
								GUI.Label(new Rect(rect2.center.x - 10f, rect2.center.y - 10f, 20f, 20f), this.m_LLokedLvl[num].ToString());
								GUI.color = color3;
							}
						}
					}
					GUI.skin.font = this.m_GUISkinTuto.font;
					GUI.Label(oneDragon.RDragon, (num + 1).ToString());
					num++;
					// Progressive reveal: Update sets m_NbLevelLoaded to 40 per second, so after
					// 0.5 s 20 dragons are shown. Until every dragon is revealed this returns
					// early, skipping the action drawing, star total and skin restore below.
					if (num >= this.m_NbLevelLoaded)
					{
						return;
					}
				}
			}
			this.actionManager.OnGUI();
			GUI.skin.font = FontManager.GetFontTitle(2).font;
			if (this.m_TexEtoile != null)
			{
				// Chapter star total near the bottom right, shifted left by its measured width,
				// then followed by the star icon and the profile avatar.
				Rect rect3 = new Rect((float)(Screen.width * 5 / 6), (float)Screen.height - 70f * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenHeightFactor(), 200f, 100f);
				int stars2 = this.progressionManager.Progression.GetOrCreateBundle().GetOrCreateChapter(this.m_NumChapter).Stars;
				string text2 = stars2.ToString();
				Vector2 vector = TalreLin.Algebra.Utilities.GUIUtility.MeasureString(text2);
				rect3.x -= vector.x;
				GUI.Label(rect3, text2);
				Rect position = rect3;
				position.x += vector.x + 10f * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenWidthFactor();
				position.width = (float)this.m_TexEtoile.width * this.m_EtoileResize * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenWidthFactor();
				position.height = (float)this.m_TexEtoile.height * this.m_EtoileResize * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenHeightFactor();
				position.y += vector.y / 2f - position.height / 2f;
				GUI.DrawTexture(position, this.m_TexEtoile);
				if (this.profile.avatar != null)
				{
					Texture2D texture = this.profile.avatar.texture;
					position.x += position.width;
					position.width = (float)texture.width * 0.5f * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenWidthFactor();
					position.height = (float)texture.height * 0.5f * TalreLin.Algebra.Utilities.GUIUtility.AdaptScreenHeightFactor();
					position.y -= position.height / 2f;
					GUI.DrawTexture(position, texture);
				}
			}
			GUI.skin = skin;
			ButtonManager.Instance.OnGUI();
		}

		public void Update()
		{
			if (this.InternalUpdate())
			{
				return;
			}
			ButtonManager.Instance.Update();
			// A lock action that has finished is simply dropped.
			if (this.m_ActUnlock != null && !this.m_ActUnlock.m_DoAction)
			{
				this.m_ActUnlock = null;
			}
			// A finished unlock action plays its dragon; that frame skips action updates and click
			// tests.
			if (this.m_ActUnlock2 != null && !this.m_ActUnlock2.m_DoAction)
			{
				this.Play(this.m_ActUnlock2.m_Dragon);
				this.m_ActUnlock2 = null;
			}
			else
			{
				this.actionManager.FixedUpdate();
				this.m_NbLevelLoaded = (int)((Time.time - this.m_StartTime) * 40f);
				for (int i = 0; i < this.m_LOneDragon.Count; i++)
				{
					if (TalreLin.Algebra.Utilities.MouseFinger.TestButtonUp(this.m_LOneDragon[i].m_R))
					{
						// The first sub-level and any won level always go to Play.
						if (this.m_LOneDragon[i].status.lockState == LockState.Won || i == 0)
						{
							this.m_SelectedSubLevel = i;
							this.Play(this.m_LOneDragon[i]);
						}
						else if (i > 0 && this.m_LOneDragon[i - 1].status.lockState == LockState.Won)
						{
							if (this.m_LLokedLvl.ContainsKey(i) && LevelBank.GetCurrentChapterStars(this.progressionManager.Progression) < this.m_LLokedLvl[i])
							{
								if (this.m_ActUnlock == null)
								{
									this.m_ActUnlock = new ActionShowLevelLock(this.m_LOneDragon[i]);
									this.actionManager.Add(this.m_ActUnlock);
								}
							}
							else if (this.m_LLokedLvl.ContainsKey(i) && LevelBank.GetCurrentChapterStars(this.progressionManager.Progression) >= this.m_LLokedLvl[i])
							{
								if (this.m_ActUnlock2 == null)
								{
									this.m_ActUnlock2 = new ActionUnlockLvl(this.m_LOneDragon[i]);
									this.actionManager.Add(this.m_ActUnlock2);
									this.m_SelectedSubLevel = i;
								}
							}
							else if (!this.m_LLokedLvl.ContainsKey(i))
							{
								this.m_SelectedSubLevel = i;
								this.Play(this.m_LOneDragon[i]);
							}
						}
						else
						{
							// Other levels go to Play, which loads them only when m_IsOpen is true
							// and otherwise plays the locked sound.
							this.m_SelectedSubLevel = i;
							this.Play(this.m_LOneDragon[i]);
						}
					}
				}
			}
		}

		public void Play(OneDragon _dragon)
		{
			string clipName;
			if (_dragon.m_IsOpen)
			{
				// The level filename is stored before the scene load, so the next scene can read
				// it.
				this.profileContext.LevelToLoad = LevelBank.GetSubLevelFilename(_dragon.m_Level, _dragon.m_SubLevel);
				// Only the first sub-level of the first level in chapter 0 goes through the
				// IntroLevel1 scene.
				if (this.m_NumChapter == 0 && _dragon.m_Level == 0 && _dragon.m_SubLevel == 0)
				{
					this.LoadScene("IntroLevel1", true, false, null);
				}
				else
				{
					this.LoadScene("MathPlay", true, false, null);
				}
				ButtonManager.Instance.ClearAllButtons();
				clipName = "Sons/SndEff_click_sound";
			}
			else
			{
				clipName = "Sons/locked_chapter_or_level/locked_chapter3";
			}
			float volume = 1f;
			AudioManager.PlayClip2D(Resources.Load(clipName) as AudioClip, volume);
		}

		/// <summary>
		/// Releases the cached dragon textures for indexes below the level count and clears each
		/// dragon's reference to them.
		/// </summary>
		private void OnDestroy()
		{
			for (int i = 0; i < LevelBank.GetNbLevel(); i++)
			{
				if (this.m_TexDragon[i] != null)
				{
					TextureUtility.DestroyTex(ref this.m_TexDragon[i]);
				}
			}
			for (int j = 0; j < this.m_LOneDragon.Count; j++)
			{
				this.m_LOneDragon[j].DragonTex = null;
			}
		}

		/// <summary>
		/// Loads one prototype per sub-level in level-then-sub-level order, the order
		/// PrepareAllDragon and the index tables rely on.
		/// </summary>
		public List<LevelPrototype> GetLPto()
		{
			List<LevelPrototype> list = new List<LevelPrototype>();
			for (int i = 0; i < LevelBank.GetNbLevel(); i++)
			{
				for (int j = 0; j < LevelBank.GetNbSubLevel(i); j++)
				{
					string subLevelId = LevelBank.GetSubLevelId(i, j);
					LevelPrototype item = LevelBank.Instance.LoadLevelById(subLevelId, false);
					list.Add(item);
				}
			}
			return list;
		}

		/// <summary>
		/// The background texture is destroyed when the menu is disabled rather than in OnDestroy.
		/// </summary>
		protected override void InternalOnDisable()
		{
			base.InternalOnDisable();
			TextureUtility.DestroyTex(ref this.m_BgTex);
		}

		/// <summary>
		/// Per-sub-level display state built by PrepareAllDragon: m_R is the click area, RDragon,
		/// RStar and RLock are drawing rectangles, col is the dragon tint, and status is the shared
		/// progression record.
		/// </summary>
		public class OneDragon
		{
			public Rect m_R;

			public bool m_IsOpen;

			public int m_Level;

			public int m_SubLevel;

			public bool DrawStar;

			public bool DrawLock;

			public Progression.Level status;

			public Rect RDragon = new Rect(0f, 0f, 80f, 80f);

			public Rect RStar = new Rect(0f, 0f, 80f, 40f);

			public Rect RLock = new Rect(0f, 0f, 64f, 64f);

			public int m_MaxNbStars;

			public Color col;

			public Texture2D DragonTex;
		}
	}
}
