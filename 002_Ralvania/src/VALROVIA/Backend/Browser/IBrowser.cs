namespace VALROVIA.Backend.Browser
{
    /// <summary>
    /// Shows web pages of the sign-in flow, in an in-app web view (fullscreen) or the system browser.
    /// </summary>
    public interface IBrowser
    {
        void OpenURL(string url, bool autoClose, bool fullscreen);
        void Dismiss();
        void ClearBrowsingData();
    }

    /// <summary>
    /// A browser that hands the result of the device's Google sign-in back to the page.
    /// </summary>
    public interface IBrowserWithGoogleSignIn : IBrowser
    {
        void NotifyGoogleAuthToken(string token, string email);
        void NotifyGoogleAuthError(string authError);
    }

    public interface IBrowserDialog
    {
        void OpenURL(string url);
        void Dismiss();
        void ClearBrowsingData();
    }
}
