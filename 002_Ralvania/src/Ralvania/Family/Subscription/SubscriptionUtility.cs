using UnityEngine;

namespace Ralvania.Family.Subscription
{
    public static class SubscriptionUtility
    {
        /// <summary>
        /// Store product ids are the plan names under the app's bundle id, e.g. "com.example.app.monthly".
        /// </summary>
        public static string PrependPrefixToPlanName(string planName)
        {
            return Application.identifier + "." + planName;
        }
    }
}
