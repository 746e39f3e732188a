/*
 * Android browser whose behaviour depends on the last OpenURL call. In fullscreen mode it opens a
 * web view in a Java plugin and forwards later dismiss, clear, sign-in results and escape presses
 * to that plugin. Otherwise it hands the URL to the system browser, and those later calls do
 * nothing; NotifyGoogleAuthError still logs.
 */
using UnityEngine;

namespace VALROVIA.Backend.Browser
{
    public class AndroidBrowserWithGoogleSignIn : IBrowserWithGoogleSignIn
    {
        private const string pluginName = "com.ralvania.kahootfamily.browser.AndroidBrowserWithGoogleSignIn";

        /// <summary>
        /// False until OpenURL runs, so plugin calls made before any OpenURL are skipped.
        /// </summary>
        bool usingFullscreen;

        public void OpenURL(string url, bool autoClose, bool fullscreen)
        {
            usingFullscreen = fullscreen;

            if (usingFullscreen)
                CallPluginMethod("showWebView", url, autoClose);
            else
                Application.OpenURL(url);

        }

        public void Dismiss()
        {
            if(usingFullscreen)
                CallPluginMethod("closeWebView");
        }

        public void ClearBrowsingData()
        {
            if (usingFullscreen)
                CallPluginMethod("clearBrowsingData");
        }

        public void NotifyGoogleAuthToken(string token, string email)
        {
            if (usingFullscreen)
                CallPluginMethod("notifyGoogleAuthToken", token, email);
        }

        public void NotifyGoogleAuthError(string authError)
        {
            Debug.Log("AndroidBrowserWithGoogleSignIn NotifyGoogleAuthError:" + authError);
            if (usingFullscreen)
                CallPluginMethod("notifyGoogleAuthError", authError);
        }

        public void EscapeKeyPressed()
        {
            if (usingFullscreen)
                CallPluginMethod("escapeKeyPressed");
        }

        /// <summary>
        /// On every call, stores the current activity in the plugin class's static mainActivity
        /// field before fetching the instance, so the plugin holds the activity that is current at
        /// call time. The params array is passed unchanged to the Java method.
        /// </summary>
        public void CallPluginMethod(string methodName, params object[] args)
        {
            using (var pluginClass = new AndroidJavaClass(pluginName))
            using (var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (var mainActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                pluginClass.SetStatic("mainActivity", mainActivity);
                Debug.Log("CallPluginMethod:" + methodName + "  --pluginClass:" + pluginClass);
                using (var activityInstance = pluginClass.CallStatic<AndroidJavaObject>("getInstance"))
                {
                    activityInstance.Call(methodName, args);
                }
            }
        }
    }

}
