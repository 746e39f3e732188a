/*
 * Builds a victory screen from a prefab and plays a timed reveal of medals, stars, banners and a
 * play button. The constructor spawns the prefab, looks up its textures by name and rescales each
 * inset to the screen, keeping the final rects of the EtoileM textures. Open resets the timing and
 * flags and, on side B, prepares the result equation. The Activate methods start the halo, the
 * medal timeline and the explosion or equation display. OnGUI then runs every GUI event and
 * reveals each element once the time since ActivateMenuDisplay passes a multiple of m_Tempo. Close
 * and OnDestroy hide the textures and the avatar text and end the explosion.
 */
namespace TalreLin.Algebra.Menus.Victory;

using System;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Actions.ActionStandard;
using TalreLin.Algebra.Core.Display;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.LegacyGUIElements;
using UnityEngine;
using GUIUtility = TalreLin.Algebra.Utilities.GUIUtility;

public class WinMenuWin3 : WinMenuBase
{
    /// <summary>
    /// Set by ActivateMenuDisplay and cleared by Open and Close; the medal, star, banner and button
    /// part of OnGUI runs only while it is true.
    /// </summary>
    public bool m_DoMenuWinDisplay;

    /// <summary>
    /// Set in Open when the level prototype carries a power key; while it is set, Close and
    /// OnDestroy call HideText on the avatar. Only Close clears it.
    /// </summary>
    public bool m_IsNewPowerUnlocked;

    /// <summary>
    /// Supplies the levelController and levelResult that Open and OnGUI read, including the
    /// starCount that decides how many stars appear.
    /// </summary>
    public ScPlayBase m_RootScene;

    private GameObject m_MenuWinGao;

    /// <summary>
    /// Exactly one of the three medals is enabled by ActivateMenuDisplay, depending on the level's
    /// m_ShowStarYum and m_ShowStarNbCoup flags.
    /// </summary>
    private readonly GameObject m_Medal1;

    private readonly GameObject m_Medal2;

    private readonly GameObject m_Medal3;

    /// <summary>
    /// Its alpha is ramped up by OnGUI after ActivateHaloOpen enables it.
    /// </summary>
    private readonly GameObject m_VictoryHaloOpen;

    /// <summary>
    /// The EtoileM1, EtoileM2 and EtoileM3 groups hold one, two and three textures, used in the
    /// one, two and three star layouts that OnGUI chooses from the same flags as the medal.
    /// </summary>
    private readonly GameObject m_EtoileM1_1;

    private readonly GameObject m_EtoileM2_1;

    private readonly GameObject m_EtoileM2_2;

    private readonly GameObject m_EtoileM3_1;

    private readonly GameObject m_EtoileM3_2;

    private readonly GameObject m_EtoileM3_3;

    /// <summary>
    /// Enabled only by the delegate at the end of the play-button action, so IsButtonPlayerEnabled
    /// turns true once that animation has run.
    /// </summary>
    private readonly GameObject m_ButPlay;

    private readonly GameObject m_BetterThanBest;

    /// <summary>
    /// Screen-adapted final insets captured in the constructor; MoveStar slides each texture from
    /// an offset position onto these rects.
    /// </summary>
    private readonly Rect m_REtoileM1_1;

    private readonly Rect m_REtoileM2_1;

    private readonly Rect m_REtoileM2_2;

    private readonly Rect m_REtoileM3_1;

    private readonly Rect m_REtoileM3_2;

    private readonly Rect m_REtoileM3_3;

    /// <summary>
    /// m_AudioVlan plays for every star except the third one of the three-star layout, which plays
    /// m_AudioVlan3.
    /// </summary>
    private readonly AudioClip m_AudioVlan;

    private readonly AudioClip m_AudioVlan3;

    /// <summary>
    /// Seconds over which the halo alpha rises from 0 to 0.5.
    /// </summary>
    private readonly float m_HaloOpenDuration = 0.25f;

    /// <summary>
    /// Time of the last Open, read only by HasFinished.
    /// </summary>
    private float m_StartTime;

    /// <summary>
    /// Origin of the reveal timeline, set by ActivateMenuDisplay.
    /// </summary>
    private float m_StartMenuWinTime;

    private float m_StartHaloOpenTime;

    private Rect m_RctMedal = new(0, 0, 0, 0);

    /// <summary>
    /// Base step of the timeline in seconds. With 0.2: star one at 0.2, star two at 0.4, star three
    /// at 0.6, play button at 0.8, better-than-best banner at 1.0 and its label at 1.1.
    /// </summary>
    private readonly float m_Tempo = 0.2f;

    /// <summary>
    /// Level and transform flag stored by Open and handed to the explosion action when
    /// ActivateDragonDisplay starts it.
    /// </summary>
    private int m_Level;

    private bool m_DoTransform;

    /// <summary>
    /// Set by ActivateDragonDisplay; it gates both the side A explosion and the side B equation
    /// drawing in OnGUI.
    /// </summary>
    private bool m_IsActionAnimExplosionStarted;

    /// <summary>
    /// Created once in the constructor and ended in OnDestroy.
    /// </summary>
    private readonly ActionAnimExplosion2 m_ActionAnimExplosion;

    /// <summary>
    /// Built on the first OnGUI frame past the button threshold and reused after that; Open sets it
    /// back to null so the next victory rebuilds it.
    /// </summary>
    private ActionParallel m_ActionShowPlayButton;

    /// <summary>
    /// Built on the first qualifying frame and reused on later frames.
    /// </summary>
    private ActionParallel m_ActionShowBetterThanBest;

    /// <summary>
    /// Equation drawn below the level equation on side B; Open builds it.
    /// </summary>
    private CardLine m_ResultEqt;

    /// <summary>
    /// The prefab must contain objects with every name looked up here, since GameObject.Find
    /// searches the loaded scene and each result is used without a check. Each texture's pixelInset
    /// is rescaled with AdaptToScreenRectKeepRatio and written back.
    /// </summary>
    public WinMenuWin3(ScPlayBase root, AppStatusManager appStatusManager)
    {
        this.m_RootScene = root;

        // Instantiation has to come first so that the Find calls below can locate the prefab's
        // children.
        UnityEngine.Object.Instantiate(Resources.Load("Prefab/MenuWin"));

        this.m_EtoileM1_1 = GameObject.Find("EtoileM1_1");

        // The chained assignment writes the adapted inset back to the texture and stores that same
        // rect as the star's final position for MoveStar.
        this.m_REtoileM1_1 = this.m_EtoileM1_1.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM1_1.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_EtoileM2_1 = GameObject.Find("EtoileM2_1");

        this.m_REtoileM2_1 = this.m_EtoileM2_1.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM2_1.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_EtoileM2_2 = GameObject.Find("EtoileM2_2");

        this.m_REtoileM2_2 = this.m_EtoileM2_2.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM2_2.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_EtoileM3_1 = GameObject.Find("EtoileM3_1");

        this.m_REtoileM3_1 = this.m_EtoileM3_1.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM3_1.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_EtoileM3_2 = GameObject.Find("EtoileM3_2");

        this.m_REtoileM3_2 = this.m_EtoileM3_2.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM3_2.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_EtoileM3_3 = GameObject.Find("EtoileM3_3");

        this.m_REtoileM3_3 = this.m_EtoileM3_3.GetComponent<GUITexture>().pixelInset =
            this.m_EtoileM3_3.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_ButPlay = GameObject.Find("ButPlay");

        this.m_ButPlay.GetComponent<GUITexture>().pixelInset =
            this.m_ButPlay.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_ButPlay.GetComponent<GUITexture>().UpdateQuad();

        this.m_BetterThanBest = GameObject.Find("BetterThanBest");

        this.m_BetterThanBest.GetComponent<GUITexture>().pixelInset =
            this.m_BetterThanBest.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_Medal1 = GameObject.Find("Medal1");
        this.m_RctMedal = this.m_Medal1.GetComponent<GUITexture>().pixelInset;

        this.m_RctMedal =
            this.m_Medal1.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_Medal1.GetComponent<GUITexture>().pixelInset =
            this.m_Medal1.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_Medal2 = GameObject.Find("Medal2");

        this.m_Medal2.GetComponent<GUITexture>().pixelInset =
            this.m_Medal2.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_Medal3 = GameObject.Find("Medal3");

        this.m_Medal3.GetComponent<GUITexture>().pixelInset =
            this.m_Medal3.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        this.m_VictoryHaloOpen = GameObject.Find("VictoryHaloOpen");

        this.m_VictoryHaloOpen.GetComponent<GUITexture>().pixelInset =
            this.m_VictoryHaloOpen.GetComponent<GUITexture>().pixelInset.AdaptToScreenRectKeepRatio();

        // Both clips come from Resources and are cast to AudioClip.
        this.m_AudioVlan = (AudioClip)Resources.Load("Sons/SndEff_A_SnapDetected_star_sound");
        this.m_AudioVlan3 = (AudioClip)Resources.Load("Sons/SndEff_A_3rd_star_sound");

        this.m_ActionAnimExplosion = new ActionAnimExplosion2(appStatusManager);
    }

    /// <summary>
    /// Reports whether the play button texture is currently shown.
    /// </summary>
    public override bool IsButtonPlayerEnabled()
    {
        return this.m_ButPlay.GetComponent<GUITexture>().enabled;
    }

    /// <summary>
    /// Hides every texture, restarts the HasFinished clock, clears the play-button action and the
    /// display flags, and stores the level data for ActivateDragonDisplay. On side B it also builds
    /// m_ResultEqt, which OnGUI requires once the explosion flag is set.
    /// </summary>
    public override void Open(int _Level, bool _DoTransform)
    {
        CardFuncBracket.GetInstance().Start();

        this.HideMenuWinTextures();
        this.m_StartTime = Time.time;
        this.m_ActionShowPlayButton = null;
        this.m_DoMenuWinDisplay = false;

        // A power key other than the empty string sets the flag; nothing here clears it.
        if (this.m_RootScene.levelController.levelPrototype.m_NewPowerKey != "")
        {
            this.m_IsNewPowerUnlocked = true;
        }

        this.m_Level = _Level;
        this.m_DoTransform = _DoTransform;
        this.m_IsActionAnimExplosionStarted = false;

        if (IntroMenu.IsSideB())
        {
            LevelPrototype levelPrototype = ScPlayBase.m_CurrentScene.levelController.levelPrototype;
            string bestSolution;

            // With fewer than two stars the shown result is "x = best solution": a new line whose
            // right side is a clone of the prototype's best solution and whose left side is a
            // single transparent "x" card.
            if (this.m_RootScene.levelResult.starCount < 2)
            {
                bestSolution = levelPrototype.m_BestSolution.Print();
                bestSolution = bestSolution.Substring(1, bestSolution.Length - 2);

                this.m_ResultEqt = new CardLine();
                this.m_ResultEqt.m_RightSide = (CardGroupAdd)levelPrototype.m_BestSolution.Clone();
                // Each side's parent is pointed at the new line before the line is laid out.
                this.m_ResultEqt.m_RightSide.parent = this.m_ResultEqt;
                this.m_ResultEqt.m_LeftSide = new CardGroupAdd();

                (this.m_ResultEqt.m_LeftSide as CardGroupAdd).Add(new CardElementString("x",
                    CardPrototype.CardType.Transparent));

                this.m_ResultEqt.m_LeftSide.parent = this.m_ResultEqt;

                // Lays out and inline-processes the built line once here; OnGUI repeats both steps
                // on every frame before drawing it.
                this.m_ResultEqt.ComputeEqtPosZoom(Vector2.one, Vector2.zero);
                DisplayManager.instance.InlineProcess(this.m_ResultEqt, true);
            }
            else
            {
                // With two or more stars the player's own current equation line is cloned instead.
                LevelController levelController = ScPlayBase.m_CurrentScene.levelController;
                this.m_ResultEqt = levelController.GetEqtLine().Clone() as CardLine;
            }
        }
    }

    /// <summary>
    /// The null test uses Unity's overloaded equality, which also treats destroyed objects as null,
    /// so Close does nothing once the prefab objects are gone. Otherwise it hides everything, hides
    /// the avatar text if a power was unlocked and clears both flags.
    /// </summary>
    public override void Close()
    {
        if (this.m_EtoileM1_1 == null)
        {
            return;
        }

        this.HideMenuWinTextures();

        if (this.m_IsNewPowerUnlocked)
        {
            MthDecorAvatar.GetInstance().HideText();
        }

        this.m_IsNewPowerUnlocked = false;
        this.m_DoMenuWinDisplay = false;
    }

    /// <summary>
    /// Disables all twelve textures. Disabling the halo is what lets ActivateHaloOpen start its
    /// fade again.
    /// </summary>
    private void HideMenuWinTextures()
    {
        this.m_EtoileM1_1.GetComponent<GUITexture>().enabled = false;
        this.m_EtoileM2_1.GetComponent<GUITexture>().enabled = false;
        this.m_EtoileM2_2.GetComponent<GUITexture>().enabled = false;
        this.m_EtoileM3_1.GetComponent<GUITexture>().enabled = false;
        this.m_EtoileM3_2.GetComponent<GUITexture>().enabled = false;
        this.m_EtoileM3_3.GetComponent<GUITexture>().enabled = false;
        this.m_ButPlay.GetComponent<GUITexture>().enabled = false;
        this.m_BetterThanBest.GetComponent<GUITexture>().enabled = false;
        this.m_Medal1.GetComponent<GUITexture>().enabled = false;
        this.m_Medal2.GetComponent<GUITexture>().enabled = false;
        this.m_Medal3.GetComponent<GUITexture>().enabled = false;
        this.m_VictoryHaloOpen.GetComponent<GUITexture>().enabled = false;
    }

    /// <summary>
    /// Measured from Open, not from ActivateMenuDisplay: with m_Tempo 0.2 it turns true once more
    /// than 0.2 seconds have passed since Open.
    /// </summary>
    public override bool HasFinished()
    {
        return Time.time - this.m_StartTime > this.m_Tempo;
    }

    /// <summary>
    /// DT2 is the normalised progress of the slide. At 0 the texture sits 200 to the right and 600
    /// below the final rect in inset coordinates, at 0.5 it sits 100 right and 300 below, and from
    /// 1 on it snaps to finalRect. OnGUI calls it only after enabling a star past its threshold, so
    /// DT2 is above 0.
    /// </summary>
    public void MoveStar(float DT2, GUITexture theguitexture, Rect finalRect)
    {
        if (DT2 >= 1f)
        {
            theguitexture.pixelInset = finalRect;
        }
        else
        {
            Rect pixelInset = theguitexture.pixelInset;

            pixelInset.x = finalRect.x + ((1f - DT2) * 200f);
            pixelInset.y = finalRect.y - ((1f - DT2) * 600f);

            theguitexture.pixelInset = pixelInset;
        }
    }

    /// <summary>
    /// Does nothing while the halo is already shown, so repeated calls do not restart the fade.
    /// Otherwise it records the start time and shows the halo with alpha 0 for OnGUI to raise.
    /// </summary>
    public void ActivateHaloOpen()
    {
        if (this.m_VictoryHaloOpen.GetComponent<GUITexture>().enabled)
        {
            return;
        }

        this.m_StartHaloOpenTime = Time.time;

        this.m_VictoryHaloOpen.GetComponent<GUITexture>().enabled = true;
        Color foo = this.m_VictoryHaloOpen.GetComponent<GUITexture>().color;
        foo.a = 0;
        this.m_VictoryHaloOpen.GetComponent<GUITexture>().color = foo;
    }

    /// <summary>
    /// Starts the reveal timeline and picks the medal. With neither flag set it picks Medal1. With
    /// only m_ShowStarYum set it picks Medal2. In every other case, meaning m_ShowStarNbCoup is set
    /// whatever m_ShowStarYum is, it picks Medal3.
    /// </summary>
    public void ActivateMenuDisplay()
    {
        this.m_StartMenuWinTime = Time.time;
        this.m_DoMenuWinDisplay = true;

        if (LevelController.instance.levelPrototype.m_ShowStarYum == false &&
            LevelController.instance.levelPrototype.m_ShowStarNbCoup == false)
        {
            this.m_Medal1.GetComponent<GUITexture>().enabled = true;
            return;
        }

        if (LevelController.instance.levelPrototype.m_ShowStarYum && LevelController.instance.levelPrototype.m_ShowStarNbCoup == false)
        {
            this.m_Medal2.GetComponent<GUITexture>().enabled = true;
            return;
        }

        this.m_Medal3.GetComponent<GUITexture>().enabled = true;
    }

    /// <summary>
    /// The explosion action starts only on side A, but the flag is set on both sides so that on
    /// side B OnGUI draws the equations instead.
    /// </summary>
    public void ActivateDragonDisplay()
    {
        if (IntroMenu.IsSideA())
        {
            this.m_ActionAnimExplosion.StartAction(this.m_Level, this.m_DoTransform);
        }

        this.m_IsActionAnimExplosionStarted = true;
    }

    /// <summary>
    /// Runs per GUI event in this order: halo fade, explosion or equations, star reveal,
    /// better-than-best banner, play button and Yum label. Each timed step compares the time since
    /// ActivateMenuDisplay with multiples of m_Tempo.
    /// </summary>
    public override void OnGUI()
    {
        if (this.m_VictoryHaloOpen.GetComponent<GUITexture>().enabled)
        {
            // Alpha is elapsed over 0.25 times 0.5, so at 0.125 seconds it is 0.25. After the
            // window it keeps the last value written, just under 0.5.
            if (Time.time - this.m_StartHaloOpenTime <= this.m_HaloOpenDuration)
            {
                float n = ((Time.time - this.m_StartHaloOpenTime) / this.m_HaloOpenDuration) * 0.5f;
                Color o = this.m_VictoryHaloOpen.GetComponent<GUITexture>().color;
                o.a = n;
                this.m_VictoryHaloOpen.GetComponent<GUITexture>().color = o;
            }
        }

        if (this.m_IsActionAnimExplosionStarted)
        {
            if (IntroMenu.IsSideA())
            {
                this.m_ActionAnimExplosion.OnGUI();
            }
            else
            {
                // The current GUI colour is saved, replaced by black for both equations, and
                // restored at the end of the block.
                Color color = GUI.color;
                LevelPrototype levelPrototype = ScPlayBase.m_CurrentScene.levelController.levelPrototype;

                GUI.color = Color.black;

                // Sets the shared CardLineList flag before the level equation is laid out.
                CardLineList.m_ShowEqual = true;
                levelPrototype.m_EqtLine.ComputeEqtPosZoom(Vector2.one, Vector2.zero);

                DisplayManager.instance.InlineProcess(levelPrototype.m_EqtLine, true);

                // The level equation fills a full-width band starting at 5.2% of the screen
                // height, 26% of the height tall, scaled by the screen reference ratio; the result
                // equation uses the same band size starting at 32.5%.
                Rect lRectInPixels = new(0f, ScreenManager.ScreenStandardCached.height * 0.052f,
                    ScreenManager.ScreenStandardCached.width, ScreenManager.ScreenStandardCached.height * GUIUtility.GetScreenRefRatio() * 0.26f);

                DisplayManager.PlaceEquationInRect(levelPrototype.m_EqtLine, lRectInPixels);

                levelPrototype.m_EqtLine.DrawLine();

                this.m_ResultEqt.ComputeEqtPosZoom(Vector2.one, Vector2.zero);
                DisplayManager.instance.InlineProcess(this.m_ResultEqt, true);

                lRectInPixels = new Rect(0f, ScreenManager.ScreenStandardCached.height * 0.325f,
                    ScreenManager.ScreenStandardCached.width, ScreenManager.ScreenStandardCached.height * GUIUtility.GetScreenRefRatio() * 0.26f);

                DisplayManager.PlaceEquationInRect(this.m_ResultEqt, lRectInPixels);

                this.m_ResultEqt.DrawLine();

                GUI.color = color;
            }
        }

        // Everything below waits for ActivateMenuDisplay.
        if (!this.m_DoMenuWinDisplay)
        {
            return;
        }

        float ElapsedTimeSinceMenuWinActivated = Time.time - this.m_StartMenuWinTime;

        // Guards against the prefab objects having been destroyed.
        if (this.m_EtoileM1_1 == null)
        {
            return;
        }

        LevelResult levelResult = this.m_RootScene.levelResult;

        // Chooses the star layout with the same three-way test as ActivateMenuDisplay, so the
        // stars match the medal that was enabled.
        if (LevelController.instance.levelPrototype.m_ShowStarYum == false &&
            LevelController.instance.levelPrototype.m_ShowStarNbCoup == false)
        {
            // Star k shows on the first frame where elapsed exceeds k times m_Tempo and starCount
            // is at least k. Testing that the texture is still disabled makes its sound play only
            // once.
            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo)
            {
                if (this.m_EtoileM1_1.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 1)
                    {
                        this.m_EtoileM1_1.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan, 1f);
                    }
                }
            }

            if (this.m_EtoileM1_1.GetComponent<GUITexture>().enabled)
            {
                // Progress is (elapsed - m_Tempo) / m_Tempo: at 0.3 seconds it is 0.5, and it
                // reaches 1 at 0.4 seconds, where the star lands.
                this.MoveStar((ElapsedTimeSinceMenuWinActivated - this.m_Tempo) / this.m_Tempo, this.m_EtoileM1_1.GetComponent<GUITexture>(), this.m_REtoileM1_1);
            }
        }
        else if (LevelController.instance.levelPrototype.m_ShowStarYum && LevelController.instance.levelPrototype.m_ShowStarNbCoup == false)
        {
            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo)
            {
                if (this.m_EtoileM2_1.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 1)
                    {
                        this.m_EtoileM2_1.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan, 1f);
                    }
                }
            }

            if (this.m_EtoileM2_1.GetComponent<GUITexture>().enabled)
            {
                this.MoveStar((ElapsedTimeSinceMenuWinActivated - this.m_Tempo) / this.m_Tempo, this.m_EtoileM2_1.GetComponent<GUITexture>(), this.m_REtoileM2_1);
            }

            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 2)
            {
                if (this.m_EtoileM2_2.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 2)
                    {
                        this.m_EtoileM2_2.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan, 1f);
                    }
                }
            }

            if (this.m_EtoileM2_2.GetComponent<GUITexture>().enabled)
            {
                this.MoveStar(
                    (ElapsedTimeSinceMenuWinActivated - (this.m_Tempo * 2)) / this.m_Tempo,
                    this.m_EtoileM2_2.GetComponent<GUITexture>(), this.m_REtoileM2_2);
            }
        }
        else
        {
            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo)
            {
                if (this.m_EtoileM3_1.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 1)
                    {
                        this.m_EtoileM3_1.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan, 1f);
                    }
                }
            }

            if (this.m_EtoileM3_1.GetComponent<GUITexture>().enabled)
            {
                this.MoveStar((ElapsedTimeSinceMenuWinActivated - this.m_Tempo) / this.m_Tempo, this.m_EtoileM3_1.GetComponent<GUITexture>(), this.m_REtoileM3_1);
            }

            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 2)
            {
                if (this.m_EtoileM3_2.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 2)
                    {
                        this.m_EtoileM3_2.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan, 1f);
                    }
                }
            }

            if (this.m_EtoileM3_2.GetComponent<GUITexture>().enabled)
            {
                this.MoveStar(
                    (ElapsedTimeSinceMenuWinActivated - (this.m_Tempo * 2)) / this.m_Tempo,
                    this.m_EtoileM3_2.GetComponent<GUITexture>(), this.m_REtoileM3_2);
            }

            // The third star of the three-star layout waits for 3 times m_Tempo and plays the
            // m_AudioVlan3 clip.
            if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 3)
            {
                if (this.m_EtoileM3_3.GetComponent<GUITexture>().enabled == false)
                {
                    if (levelResult.starCount >= 3)
                    {
                        this.m_EtoileM3_3.GetComponent<GUITexture>().enabled = true;
                        AudioManager.PlayClip2D(this.m_AudioVlan3, 1f);
                    }
                }
            }

            if (this.m_EtoileM3_3.GetComponent<GUITexture>().enabled)
            {
                this.MoveStar(
                    (ElapsedTimeSinceMenuWinActivated - (this.m_Tempo * 3)) / this.m_Tempo,
                    this.m_EtoileM3_3.GetComponent<GUITexture>(), this.m_REtoileM3_3);
            }
        }

        // The banner needs at least three stars and a result that BetterThanBestSolution accepts;
        // it starts at 5 times m_Tempo.
        if (levelResult.starCount >= 3)
        {
            if (levelResult.BetterThanBestSolution())
            {
                if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 5)
                {
                    if (this.m_ActionShowBetterThanBest == null)
                    {
                        Rect rectInPixels = this.m_BetterThanBest.GetComponent<GUITexture>().GetScreenRect();

                        this.m_ActionShowBetterThanBest = new ActionParallel();

                        ActionSerie actionSerie = new();

                        // The infinite duration keeps the banner texture on screen; the play
                        // button uses 0.15 instead.
                        ActionShowTexture actionScaleRef1 = new(rectInPixels.center, Vector2.one,
                            this.m_BetterThanBest.GetComponent<GUITexture>().texture as Texture2D, float.PositiveInfinity);

                        actionScaleRef1.m_DoAdaptToScreen = false;
                        actionScaleRef1.m_LPosTarget.Clear();

                        float ratio = 2f;

                        Texture2D texture2D = this.m_BetterThanBest.GetComponent<GUITexture>().texture as Texture2D;

                        // Scale is rect size over texture size. For a 200 pixel wide rect and a
                        // 100 pixel texture that is 2, so the first target uses 4 and the second
                        // uses 2, with 0.0 and 0.1 passed as their third argument.
                        Vector2 posByText = new(rectInPixels.width / texture2D.width,
                            rectInPixels.height / texture2D.height);

                        Vector2 centerInPixels = new(rectInPixels.x, rectInPixels.y);

                        actionScaleRef1.m_LPosTarget.Add(new PosTarget(centerInPixels, posByText * ratio, 0.0f, 1f, 0f, false));
                        actionScaleRef1.m_LPosTarget.Add(new PosTarget(centerInPixels, posByText, 0.1f, 1f, 0f, false));

                        actionSerie.AddAction(actionScaleRef1);

                        this.m_ActionShowBetterThanBest.AddAction(actionSerie);

                        this.m_ActionShowBetterThanBest.StartAction();
                    }

                    // Once built, the action is drawn and advanced on every later frame.
                    this.m_ActionShowBetterThanBest.OnGUI();
                    this.m_ActionShowBetterThanBest.DoAction();
                }

                // The label follows at 5.5 times m_Tempo. Its x starts one third of the text width
                // left of the banner's centre, and it is vertically centred on the banner.
                if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 5.5f)
                {
                    Color oldColor = GUI.color;
                    GUI.color = new Color(0.117f, 0.301f, 0.341f);
                    GUISkin tempSkin = GUI.skin;
                    GUI.skin.font = FontManager.GetFont(FontManager.Type.Tuto, 2).font;
                    string str1 = TextManager.Instance.Get("Win.BetterThanPossible");
                    Vector2 lStrSize1 = GUIUtility.MeasureString(str1);

                    Rect betterRectInPixels = this.m_BetterThanBest.GetComponent<GUITexture>().GetScreenRect();

                    GUI.Label(new Rect(betterRectInPixels.center.x - lStrSize1.x / 3,
                        betterRectInPixels.center.y - lStrSize1.y / 2, lStrSize1.x, lStrSize1.y), str1);

                    GUI.color = oldColor;
                    GUI.skin = tempSkin;
                }
            }
        }

        // The play button animation starts at 4 times m_Tempo.
        if (ElapsedTimeSinceMenuWinActivated > this.m_Tempo * 4)
        {
            if (this.m_ActionShowPlayButton == null)
            {
                this.m_RButtonPlayNext = this.m_ButPlay.GetComponent<GUITexture>().GetScreenRect();
                // Mirrors the rect vertically against Screen.height: with a height of 1080, y 100
                // and rect height 80 it gives y 900.
                this.m_RButtonPlayNext.y = Screen.height - this.m_RButtonPlayNext.y - this.m_RButtonPlayNext.height;

                this.m_ActionShowPlayButton = new ActionParallel();

                ActionSerie actionSerie = new();

                ActionShowTexture actionScaleRef1 = new(this.m_RButtonPlayNext.center, Vector2.one,
                    this.m_ButPlay.GetComponent<GUITexture>().texture as Texture2D, 0.15f);

                actionScaleRef1.m_DoAdaptToScreen = false;
                actionScaleRef1.m_LPosTarget.Clear();

                float ratio = 2f;

                Texture2D texture2D = this.m_ButPlay.GetComponent<GUITexture>().texture as Texture2D;

                Vector2 posByText = new(this.m_RButtonPlayNext.width / texture2D.width,
                    this.m_RButtonPlayNext.height / texture2D.height);

                Vector2 centerInPixels = new(this.m_RButtonPlayNext.x,
                    this.m_RButtonPlayNext.y);

                actionScaleRef1.m_LPosTarget.Add(new PosTarget(centerInPixels, posByText * ratio, 0f, 1f, 0f, false));
                actionScaleRef1.m_LPosTarget.Add(new PosTarget(centerInPixels, posByText, 0.15f, 1f, 0f, false));

                actionSerie.AddAction(actionScaleRef1);

                // Added after the scale animation in the same series, so the real button texture
                // is enabled only when that animation has run.
                ActionDelegate actionDelegate = new();
                actionDelegate.DoActionEvent += () =>
                  {
                      this.m_ButPlay.GetComponent<GUITexture>().enabled = true;
                      return true;
                  };

                actionSerie.AddAction(actionDelegate);

                this.m_ActionShowPlayButton.AddAction(actionSerie);

                this.m_ActionShowPlayButton.StartAction();
            }

            this.m_ActionShowPlayButton.OnGUI();
            this.m_ActionShowPlayButton.DoAction();
        }

        // The Yum label goes with the two- and three-star medals only.
        if (this.m_Medal2.GetComponent<GUITexture>().enabled || this.m_Medal3.GetComponent<GUITexture>().enabled)
        {
            Color oldColor = GUI.color;
            GUI.color = new Color(0.117f, 0.301f, 0.341f);

            float widthSpace = 80f;
            float heightSpace = 75f * GUIUtility.GetScreenRefRatio();

            Vector2 DeltaX = new(0, 0);

            if (LevelController.instance.levelPrototype.m_ShowStarYum &&
                LevelController.instance.levelPrototype.m_ShowStarNbCoup == false)
            {
                // In the two-star layout the label is shifted right by 5.37% of the screen width,
                // scaled by the reference ratio.
                DeltaX = new Vector2(ScreenManager.ScreenStandardCached.width * 0.0537f * GUIUtility.GetScreenRefRatio(), 0);
            }

            Rect rectInPixels = new Rect(0, 0, 0, 0);

            // An 80 wide box centred on the horizontal middle: x is half the width minus 40, plus
            // the shift, and y is 60% of the screen height. It is then adapted to the screen.
            rectInPixels.x = ((ScreenManager.ScreenStandard.width * 0.50f) - (widthSpace * 1 / 2)) + DeltaX.x;
            rectInPixels.y = ScreenManager.ScreenStandard.height * 0.6f;
            rectInPixels.width = widthSpace;
            rectInPixels.height = heightSpace;

            rectInPixels = rectInPixels.AdaptToScreenRect(false);

            FontManager.GUILabelCenteredInRect(rectInPixels, "Play.Yum", FontManager.Type.Title, 3, true);
            GUI.color = oldColor;
        }
    }

    /// <summary>
    /// Hides the avatar text when a power was unlocked and ends the explosion action that the
    /// constructor created.
    /// </summary>
    public override void OnDestroy()
    {
        if (this.m_IsNewPowerUnlocked)
        {
            MthDecorAvatar.GetInstance().HideText();
        }

        if (this.m_ActionAnimExplosion != null)
        {
            this.m_ActionAnimExplosion.EndAction();
        }
    }
}
