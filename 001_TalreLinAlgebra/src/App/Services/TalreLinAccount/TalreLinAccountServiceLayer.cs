/*
 * Reports a fixed set of capability flags for the TalreLin account service layer. The parent area
 * action quits the current profile's session, rating the app throws, and Destroy just calls the
 * empty Dispose.
 */
using System;
using Ralvania.Family;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using UniRx;
using Zenject;

namespace TalreLin.Algebra.App.Services.TalreLinAccount
{
    /// <summary>
    /// Service layer for the TalreLin account. Only the options menu is allowed, and rating the app
    /// is not supported.
    /// </summary>
    public class TalreLinAccountServiceLayer : IAppContextServiceLayer, IDisposable
    {
        private readonly IProfileSessionManager profileSessionManager;

        public TalreLinAccountServiceLayer(IProfileSessionManager profileSessionManager)
        {
            this.profileSessionManager = profileSessionManager;
        }

        public void GoToParentArea()
        {
            // Requires a current session from GetCurrent; that session's profile is the one that
            // is quit.
            profileSessionManager.Quit(profileSessionManager.GetCurrent().Profile);
        }

        public IObservable<Unit> RequestRateApp()
        {
            // CanShowRateAppDialog returns false, so callers that check it first never reach this
            // throw.
            throw new NotSupportedException();
        }

        public bool CanShowRateAppDialog()
        {
            return false;
        }

        public bool CanShowParentArea()
        {
            return false;
        }

        public bool CanShowAppsHub()
        {
            return false;
        }

        public bool CanShowOptionsMenu()
        {
            return true;
        }
        
        public bool CanShowQuitButton()
        {
            return false;
        }

        public bool CanUseDiplomaFeature()
        {
            return false;
        }

        public ServiceLayer Type => ServiceLayer.TalreLin;
        /// <summary>
        /// Returns true, the same as the Ralvania layer.
        /// </summary>
        public bool UsesExternalProfile() => true;

        public void Dispose()
        {
        }

        public void Destroy()
        {
            Dispose();
        }
    }
}
