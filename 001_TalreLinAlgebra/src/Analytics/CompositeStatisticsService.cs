/*
 * Fans out every IStatisticService call to a list of other statistics services, so several back
 * ends can sit behind one interface. The constructor copies the injected sequence into its own
 * list once, and each method then forwards its arguments unchanged to each component in list
 * order. Initialize serves both IStatisticService and Zenject's IInitializable, so the container's
 * initialize pass reaches every component through this one method. With an empty sequence every
 * call does nothing, and an exception thrown by one component ends the loop, so the components
 * after it miss that call.
 */
using System.Collections.Generic;
using Zenject;

namespace TalreLin.Algebra.Analytics
{
    public class CompositeStatisticsService : IStatisticService, IInitializable
    {
        /// <summary>
        /// Filled only in the constructor; the order of this list is the order in which components
        /// receive each call.
        /// </summary>
        private readonly List<IStatisticService> components = new List<IStatisticService>();

        /// <summary>
        /// AddRange enumerates the injected sequence once, so a lazily built sequence is captured
        /// as it is at construction time; a null sequence makes AddRange throw
        /// ArgumentNullException.
        /// </summary>
        public CompositeStatisticsService(IEnumerable<IStatisticService> components)
        {
            this.components.AddRange(components);
        }

        public void Initialize()
        {
            foreach (IStatisticService component in components)
            {
                component.Initialize();
            }
        }

        public void NotifyGamePlay()
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyGamePlay();
            }
        }

        public void NotifyGameQuit()
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyGameQuit();
            }
        }

        /// <summary>
        /// Both NotifyCustomMetric overloads are forwarded separately, so each component keeps its
        /// own handling of the unique flag instead of receiving a default value.
        /// </summary>
        public void NotifyCustomMetric(string metric, string group, bool unique)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyCustomMetric(metric, group, unique);
            }
        }

        public void NotifyCustomMetric(string metric, string group)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyCustomMetric(metric, group);
            }
        }

        public void NotifyCustomMetricValue(string metric, string group, float value)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyCustomMetricValue(metric, group, value);
            }
        }

        public void NotifyBuyEvent(string currency, int amount, string itemId)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyBuyEvent(currency, amount, itemId);
            }
        }

        public void NotifyLevelCounterMetric(string metric, string levelId, bool unique)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyLevelCounterMetric(metric, levelId, unique);
            }
        }

        /// <summary>
        /// The average, ranged and combined level methods are passed on one to one; this class
        /// never merges them, so each component decides what a combined metric means.
        /// </summary>
        public void NotifyLevelAverageMetric(string metric, string levelId, int value, bool unique)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyLevelAverageMetric(metric, levelId, value, unique);
            }
        }

        public void NotifyLevelRangedMetric(string metric, string levelId, int value, bool unique)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyLevelRangedMetric(metric, levelId, value, unique);
            }
        }

        public void NotifyLevelAverageAndRangedMetric(string metric, string levelId, int value, bool unique)
        {
            foreach (IStatisticService component in components)
            {
                component.NotifyLevelAverageAndRangedMetric(metric, levelId, value, unique);
            }
        }
    }
}
