using System;
using UniRx;
using UnityEngine;
using Zenject;

namespace TalreLin.Algebra.Analytics
{
    /// <summary>
    /// Provides access to analytics features for the game using <see cref="GamingStatsManager"/>.
    /// </summary>
    public class AnalyticsManager : IInitializable, IDisposable
    {
        /// <summary>
        /// The <see cref="GamingStatsManager"/> used to log analytics events.
        /// </summary>
        private readonly GamingStatsManager gamingStatsManager;
        private IDisposable pauseSubscription;

        /// <summary>
        /// The name of the current menu page.
        /// </summary>
        private string currentMenuPage = "";
        /// <summary>
        /// The name of the current menu entry point.
        /// </summary>
        private string currentFirstEntryFlag = "";

        // Level
        private string currentGameName = "";
        private string currentChapterName = "";
        private string currentLevelName = "";
        private float levelStartTime = -1;

        // Application
        private float menuPageStartTime = -1;
        private float pauseStartTime = -1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AnalyticsManager"/> class.
        /// </summary>
        /// <param name="gamingStatsManager">The <see cref="GamingStatsManager"/> to use.</param>
        public AnalyticsManager(GamingStatsManager gamingStatsManager)
        {
            this.gamingStatsManager = gamingStatsManager;
        }

        public void Initialize()
        {
            // Unity reports true on pause and false on resume, and the resume branch relies on
            // pauseStartTime set by the preceding pause.
            pauseSubscription = Observable.EveryApplicationPause().Subscribe(OnApplicationPause);
        }

        public void Dispose()
        {
            pauseSubscription?.Dispose();
        }

        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                // Mark pause start time
                pauseStartTime = Time.time;
            }
            else
            {
                // Shift both start times forward by the paused span so durations exclude it. If
                // the level began 10 s in, the app paused at 30 s and resumed at 50 s,
                // levelStartTime becomes -10, clamped to 0, so a win at 60 s reports 60 s instead
                // of 50 s.
                menuPageStartTime -= (Time.time - pauseStartTime);
                // Clamping at zero keeps the start on the Time.time scale, but a pause longer than
                // the elapsed time is then only partly removed.
                if (menuPageStartTime < 0)
                {
                    menuPageStartTime = 0;
                }

                // This also runs when no level is active and moves the -1 "unset" value further
                // negative before the clamp; the next EnterALevel overwrites it.
                levelStartTime -= (Time.time - pauseStartTime);
                if (levelStartTime < 0)
                {
                    levelStartTime = 0;
                }
            }
        }

        /// <summary>
        /// Sends custom analytics events.
        /// </summary>
        /// <param name="EventName">The name of the event.</param>
        public void SendEvent(string EventName)
        {
            gamingStatsManager.LogCustom(EventName, "Design");
        }

        public void SendEventValue(string EventName, float _Value)
        {
            gamingStatsManager.LogCustomValue(EventName, "Design", _Value);
        }

        /// <summary>
        /// Sends button use analytics events.
        /// </summary>
        /// <param name="ButtonName">The name of the button.</param>
        public void UseAButton(string ButtonName)
        {
            // The event key is "<scene>:ButtonUse:<button>", built from the currently loaded scene
            // name.
            gamingStatsManager.LogCustom(Application.loadedLevelName + ":ButtonUse:" + ButtonName, "Design");
        }

        /// <summary>
        /// Marks the time at which the user starts a level.
        /// </summary>
        /// <param name="GameName">The name of the game the level belongs to.</param>
        /// <param name="ChapterName">The name of the chapter the level belongs to.</param>
        /// <param name="LevelName">The name of the level being started.</param>
        public void EnterALevel(string GameName, string ChapterName, string LevelName)
        {
            // Entering a new level while one is still open logs the open one as a failure, so
            // every ProgressionStart gets at most one matching complete or fail.
            FailCurrentLevel();

            currentGameName = GameName;
            currentChapterName = ChapterName;
            currentLevelName = LevelName;
            levelStartTime = Time.time;

            gamingStatsManager.LogCustom(GameName + ":" + ChapterName + ":" + LevelName, "ProgressionStart");
        }

        /// <summary>
        /// Logs that the currently active level was successfully passed.
        /// </summary>
        public void WinCurrentLevel()
        {
            // An empty level name means no level is active, so a second win or a win before any
            // start sends nothing.
            if (currentLevelName == "") { return; }

            // Compute level duration
            float levelDuration = Time.time - levelStartTime;

            gamingStatsManager.LogCustomValue(currentGameName + ":" + currentChapterName + ":" + currentLevelName, "ProgressionComplete", levelDuration);

            // Clearing the names closes the level, so a later FailCurrentLevel or EnterALevel does
            // not report it again.
            currentGameName = "";
            currentChapterName = "";
            currentLevelName = "";
        }

        /// <summary>
        /// Logs that the currently active level has been failed.
        /// </summary>
        public void FailCurrentLevel()
        {
            // Same guard as WinCurrentLevel; EnterALevel calls this on every start, so the first
            // start does nothing here.
            if (currentLevelName == "") { return; }

            // Compute level duration
            float levelDuration = Time.time - levelStartTime;

            gamingStatsManager.LogCustomValue(currentGameName + ":" + currentChapterName + ":" + currentLevelName, "ProgressionFail", levelDuration);

            currentGameName = "";
            currentChapterName = "";
            currentLevelName = "";
        }

        public void BuyItem(string currency, int amount, string itemId)
        {
            gamingStatsManager.LogBuyEvent(currency, amount, itemId);
        }
    }
}
