/*
 * Translates game and level events into calls on one IStatisticService, building metric names and
 * level identifiers itself. Level metrics are keyed by a level id made of the current level bundle
 * key and the full name of the level held by the LevelController that NotifyLevelStart stores;
 * before that call the id is the empty string. Times are sent as whole milliseconds and
 * simplification as a whole percentage, both truncated by int casts. Every level counter, range
 * and average-and-range call in this class passes unique as true.
 */
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using UnityEngine;

namespace TalreLin.Algebra.Analytics
{
    public class GamingStatsManager
    {
        
        private readonly IStatisticService service;
        private readonly AppStatusManager appStatusManager;
        private readonly ILevelBundleManager levelBundleManager;

        /// <summary>
        /// Assigned only in NotifyLevelStart and never cleared here, so events after a level ends
        /// still use the last started level's id.
        /// </summary>
        private LevelController levelController;

        private GamingStatsManager(IStatisticService service, AppStatusManager appStatusManager, ILevelBundleManager levelBundleManager)
        {
            this.service = service;
            this.appStatusManager = appStatusManager;
            this.levelBundleManager = levelBundleManager;
        }

        public void NotifyGamePlay()
        {
            service.NotifyGamePlay();
            // The language value is appended with no separator, e.g. a value of French gives the
            // option name LanguageFrench.
            NotifySelectedOption("Language" + appStatusManager.GetCurrentLanguage());
            // The ?? "" keeps a null version number from reaching the service as the metric name.
            LogCustom(appStatusManager.GetFullDisplayVersionNumber() ?? "", "System.Version", true);
            LogCustom(SystemInfo.deviceModel, "System.Device", true);
        }

        public void NotifyGameQuit()
        {
            NotifySelectedOption("Quit");
            service.NotifyGameQuit();
        }

        public void NotifyLevelStart(LevelController levelController)
        {
            this.levelController = levelController;
            CustomLevelMetric("Start");
        }

        public void NotifyLevelReset(LevelResult levelResult)
        {
            LogLevelCounter("Reset", true);
            LogLevelRange("ResetNbMoves", levelResult.moveCount, true);
            // Seconds become whole milliseconds by truncation, e.g. a time of 1.2345 gives 1234.
            LogLevelRange("ResetTimeMillis", (int)(levelResult.time * 1000f), true);
            // The value is scaled by 100 and truncated, e.g. 0.756 gives 75.
            LogLevelRange("ResetPercentSimplification", (int)(levelResult.percentSimplification * 100f), true);
        }



        public void NotifySelectedOption(string option, bool unique)
        {
            LogCustom(option, "Option", unique);
        }

        public void NotifySelectedOption(string option)
        {
            NotifySelectedOption(option, true);
        }

        public void NotifyLevelQuit()
        {
            CustomLevelMetric("Quit");
        }

        public void NotifyLevelUndo()
        {
            CustomLevelMetric("Undo");
        }

        public void NotifyLevelEnd(LevelResult levelResult)
        {
            LogLevelCounter("End", true);
            LogLevelAverageAndRanged("NbMoves", levelResult.moveCount, true);
            LogLevelAverageAndRanged("TimeMillis", (int)(levelResult.time * 1000f), true);
            LogLevelAverageAndRanged("PercentSimplification", (int)(levelResult.percentSimplification * 100f), true);
            LogLevelAverageAndRanged("NbStars", levelResult.starCount, true);

            // These counters are sent in addition to End only when the result qualifies, so they
            // are counted on a subset of the End events.
            if (levelResult.WasFullySimplified())
            {
                LogLevelCounter("FullySimplified", true);
            }
            if (levelResult.HadNoUselessMoves())
            {
                LogLevelCounter("NoUselessMoves", true);
            }
        }


        /// <summary>
        /// The overloads without a levelId call GetLevelId at the moment of the event, so they
        /// follow whichever level controller is stored at that time.
        /// </summary>
        private void LogLevelCounter(string name, string levelId, bool unique)
        {
            service.NotifyLevelCounterMetric(name, levelId, unique);
        }

        private void LogLevelRange(string action, int value, bool unique)
        {
            LogLevelRange(action, value, GetLevelId(), unique);
        }

        private void LogLevelAverageAndRanged(string action, int value, bool unique)
        {
            LogLevelAverageAndRanged(action, value, GetLevelId(), unique);
        }

        /// <summary>
        /// Built fresh on each call from the bundle manager and the stored controller, e.g. bundle
        /// key A and level name 1-2 give A/1-2.
        /// </summary>
        private string GetLevelId()
        {
            if (levelController == null)
            {
                return "";
            }

            return levelBundleManager.GetCurrentLevelBundleKey() + "/" + levelController.levelPrototype.FullLevelName();
        }

        public void LogCustom(string name, string group)
        {
            service.NotifyCustomMetric(name, group);
        }

        public void LogBuyEvent(string currency, int amount, string itemId)
        {
            service.NotifyBuyEvent(currency, amount, itemId);
        }

        private void LogCustom(string name, string group, bool unique)
        {
            service.NotifyCustomMetric(name, group, unique);
        }

        public void LogCustomValue(string name, string group, float value)
        {
            service.NotifyCustomMetricValue(name, group, value);
        }

        private void LogLevelAverage(string name, int _Value, string levelId, bool unique)
        {
            service.NotifyLevelAverageMetric(name, levelId, _Value, unique);
        }

        private void LogLevelAverageAndRanged(string name, int value, string levelId, bool unique)
        {
            service.NotifyLevelAverageAndRangedMetric(name, levelId, value, unique);
        }

        /// <summary>
        /// Public, unlike the other level helpers, so a caller can supply its own level id instead
        /// of the stored one.
        /// </summary>
        public void LogLevelRange(string name, int value, string levelId, bool unique)
        {
            service.NotifyLevelRangedMetric(name, levelId, value, unique);
        }

        /// <summary>
        /// Start, Quit and Undo go through the custom metric path with a null group and the level
        /// id inside the name, e.g. Level:A/1-2:Undo, or Level::Undo before any level has started.
        /// </summary>
        private void CustomLevelMetric(string metric)
        {
            service.NotifyCustomMetric("Level:" + GetLevelId() + ":" + metric, null);
        }

        private void LogLevelCounter(string action, bool unique)
        {
            LogLevelCounter(action, GetLevelId(), unique);
        }
    }
}
