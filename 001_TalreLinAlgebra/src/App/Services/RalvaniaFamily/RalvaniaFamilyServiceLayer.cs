using System;
using Ralvania.Family;
using Ralvania.Family.RateApp;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using UniRx;
using Zenject;

namespace TalreLin.Algebra.App.Services.RalvaniaFamily
{
    /// <summary>
    /// Service layer for when the app runs inside the Ralvania family host. The parent area, rating
    /// prompt and apps hub are shown, while the options menu, quit button and diploma feature are
    /// hidden.
    /// </summary>
    public class RalvaniaFamilyServiceLayer : IAppContextServiceLayer
    {
        RalvaniaFamilyManager Ralvania { get; }

        public RalvaniaFamilyServiceLayer(RalvaniaFamilyManager ralvania)
        {
            Ralvania = ralvania;
        }

        public void GoToParentArea()
        {
            Ralvania.GoToProfileMenu();
        }

        public IObservable<Unit> RequestRateApp()
        {
            // The rating result is dropped, so callers only learn that the dialog finished.
            return Ralvania.UserDialogManager.RequestRateApp().Select(r => Unit.Default);
        }

        public bool CanShowRateAppDialog()
        {
            return true;
        }

        public bool CanShowAppsHub()
        {
            return true;
        }

        public bool CanShowParentArea()
        {
            return true;
        }

        public bool CanShowOptionsMenu()
        {
            return false;
        }

        public bool CanShowQuitButton()
        {
            return false;
        }

        public bool CanUseDiplomaFeature()
        {
            return false;
        }

        public ServiceLayer Type => ServiceLayer.Ralvania;
        public bool UsesExternalProfile() => true;
    }
}
