using System;

namespace Ralvania.Family.DeepLink
{
    public interface IDeepLinkListener : IDisposable
    {
        void OnLaunchWithDeepLink(string url);
        void OnDeepLinkActivated(string url);
    }

    public static class DeepLinkParameters
    {
        // Debug builds: buy the one-time products again (they are consumed at start).
        public const string ConsumeNonConsumables = "debugConsumeNonConsumables";
    }
}
