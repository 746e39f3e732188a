using System.Linq;
using UnityEngine;

namespace Ralvania.Family.Service
{
    public static class AppInfoUtility
    {
        /// <summary>
        /// True when the link the app was launched with names the parameter in its query
        /// (e.g. "...?debugConsumeNonConsumables").
        /// </summary>
        public static bool IsLaunchParameterPresent(string parameter)
        {
            var url = Application.absoluteURL ?? string.Empty;
            var query = url.Contains('?') ? url.Substring(url.IndexOf('?') + 1) : string.Empty;
            return query.Split('&').Any(pair => pair.Split('=')[0] == parameter);
        }
    }
}
