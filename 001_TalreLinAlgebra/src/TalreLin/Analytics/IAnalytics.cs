/*
 * Analytics contract: LogEvent takes an event name and optional properties, which default to null.
 */
using System.Collections.Generic;

namespace TalreLin.Analytics
{
	public interface IAnalytics
	{
		void LogEvent(string eventName, IDictionary<string, object> properties = null);
	}
}
