/*
 * Declares the statistics back-end contract that GamingStatsManager calls and that
 * CompositeStatisticsService and DummyStatisticsService implement: start and quit notices, custom
 * metrics with a group, purchases, and per-level metrics keyed by a level id.
 */
namespace TalreLin.Algebra.Analytics
{
    public interface IStatisticService
    {
        void Initialize();

        void NotifyGamePlay();
        void NotifyGameQuit();

        void NotifyCustomMetric(string metric, string group);
        void NotifyCustomMetric(string metric, string group, bool unique);
        void NotifyCustomMetricValue(string metric, string group, float value);

        void NotifyBuyEvent(string currency, int amount, string itemId);

        void NotifyLevelCounterMetric(string metric, string levelId, bool unique);
        void NotifyLevelAverageMetric(string metric, string levelId, int value, bool unique);
        void NotifyLevelRangedMetric(string metric, string levelId, int value, bool unique);
        void NotifyLevelAverageAndRangedMetric(string metric, string levelId, int value, bool unique);
    }
}
