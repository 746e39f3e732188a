/*
 * Implements IStatisticService by turning each call into one formatted text line sent to a logger
 * at Debug level with a STATS prefix, and sends nothing anywhere else.
 */
using System;
using TalreLin.Algebra.Utilities.Log;

namespace TalreLin.Algebra.Analytics
{
    public class DummyStatisticsService : IStatisticService
    {
        public void Initialize()
        {
            Log("Using Dummy Statistics Service");
        }

        public void NotifyGamePlay()
        {
            Log("PlayGame");
        }

        public void NotifyGameQuit()
        {
            Log("QuitGame");
        }

        public void NotifyCustomMetric(string metric, string group)
        {
            Log("{0} : {1}", group, metric);
        }

        /// <summary>
        /// The unique flag has no effect here; both overloads produce the same line.
        /// </summary>
        public void NotifyCustomMetric(string metric, string group, bool unique)
        {
            Log("{0} : {1}", group, metric);
        }

        public void NotifyCustomMetricValue(string metric, string group, float value)
        {
            // For example, ("Score", "Design", 2.5f) becomes "Design : Score = 2.5" before the
            // prefix is added.
            Log("{0} : {1} = {2}", group, metric, value);
        }

        public void NotifyBuyEvent(string currency, int amount, string itemId)
        {
            Log("Achat {0} : {1} for {2}", currency, amount, itemId);
        }

        public void NotifyLevelCounterMetric(string metric, string levelId, bool unique)
        {
            Log("{0} : {1}", levelId, metric);
        }

        public void NotifyLevelAverageMetric(string metric, string levelId, int _Value, bool unique)
        {
            Log("{0} : {1} = {2}", levelId, metric, _Value);
        }

        public void NotifyLevelRangedMetric(string metric, string levelId, int _Value, bool unique)
        {
            Log("{0} : {1} = {2}", levelId, metric, _Value);
        }

        public void NotifyLevelAverageAndRangedMetric(string metric, string levelId, int _Value, bool unique)
        {
            Log("{0} : {1} = {2}", levelId, metric, _Value);
        }

        /// <summary>
        /// The message is formatted here and then passed to the logger as an argument rather than
        /// as its format string, so braces inside a metric, group or level name are not parsed by
        /// String.Format again.
        /// </summary>
        private void Log(string _Message, params object[] _Args)
        {
            String Message = String.Format(_Message, _Args);
            m_Logger.Debug("STATS: {0}", Message);
        }

        protected Logger m_Logger = LogManager.getLogger(typeof(DummyStatisticsService), Level.Error);
    }
}
