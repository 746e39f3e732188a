/*
 * Android browser that forwards calls to a Java plugin singleton. Each call looks up the plugin
 * class, the Unity player's current activity and the plugin instance, and disposes all of these
 * Java handles when the call ends. OpenURL sends the activity, the URL and autoClose; fullscreen
 * is not sent.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VALROVIA.Backend.Browser
{
    public class AndroidBrowserChromeCustomTabs : IBrowser
    {
        private const string pluginName = "com.ralvania.kahootfamily.browser.AndroidChromeCustomTabs";

        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            Debug.Log("AndroidBrowserChromeCustomTabs.OpenURL:" + url);
            string methodName = "showWebView";
            List<object> args = new List<object>();
            args.Add(url);
            args.Add(autoClose);
            CallPluginMethod(methodName, args, true);
        }

        public void Dismiss()
        {
            CallPluginMethod("closeWebView", new List<object>());
        }

        public void ClearBrowsingData()
        {

        }

        /// <summary>
        /// With includeActivityParam, the activity is inserted at index 0 of the caller's list. The
        /// list is changed in place, and the Java method receives the activity as its first
        /// argument.
        /// </summary>
        public void CallPluginMethod(string methodName, List<object> args, bool includeActivityParam = false)
        {
            using (AndroidJavaClass pluginClass = new AndroidJavaClass(pluginName))
            using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject mainActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            using (AndroidJavaObject activityInstance = pluginClass.CallStatic<AndroidJavaObject>("getInstance"))
            {
                if (includeActivityParam) 
                {
                    args.Insert(0, mainActivity);
                }

                activityInstance.Call(methodName, args.ToArray());
            }
        }
    }

}
