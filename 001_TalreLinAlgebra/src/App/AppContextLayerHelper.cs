/*
 * Exposes, through a public static field, the IAppContextServiceLayer that the app reads, and
 * declares the actions and capability checks such a layer offers plus an enum naming its kind.
 */
using System;
using UniRx;

namespace TalreLin.Algebra.App
{
    public static class AppContextLayerHelper
    {
        /// <summary>
        /// Null until some code assigns it; any assignment replaces it for every reader.
        /// </summary>
        public static IAppContextServiceLayer implementation;
    }

    public enum ServiceLayer
    {
        TalreLin,
        Ralvania,
        Default
    }

    public interface IAppContextServiceLayer
    {
        void GoToParentArea();
        IObservable<Unit> RequestRateApp();
        bool CanShowRateAppDialog();
        bool CanShowParentArea();
        bool UsesExternalProfile();
        bool CanShowAppsHub();
        bool CanShowOptionsMenu();
        bool CanShowQuitButton();
        bool CanUseDiplomaFeature();
        ServiceLayer Type { get; }
    }
}
