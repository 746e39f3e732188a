using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace TalreLin.Analytics
{
    /// <summary>
    /// Analytics that only logs: each event goes to the log and is kept in Events (no analytics service here).
    /// </summary>
    public class DebugLogAnalytics : IAnalytics
    {
        public readonly List<KeyValuePair<string, IDictionary<string, object>>> Events = new List<KeyValuePair<string, IDictionary<string, object>>>();

        public void LogEvent(string eventName, IDictionary<string, object> properties = null)
        {
            Events.Add(new KeyValuePair<string, IDictionary<string, object>>(eventName, properties));
            Debug.Log("Analytics: " + eventName + (properties == null ? "" : " {" + string.Join(", ", properties.Select(p => p.Key + "=" + p.Value)) + "}"));
        }
    }
}
