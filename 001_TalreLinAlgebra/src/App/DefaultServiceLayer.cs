/*
 * Default IAppContextServiceLayer used without an external profile: the constructor binds a fixed
 * Profile with the id and name "auto" and an empty ProfileViewData into the Zenject container, so
 * later injections receive these instances. The Can... queries turn features on or off with
 * constant answers, and the parent-area and rate-app requests throw NotSupportedException.
 */
using Ralvania.Profiles;
using UniRx;
using System;

namespace TalreLin.Algebra.App
{
    public class DefaultServiceLayer : IAppContextServiceLayer
    {
        private readonly global::Zenject.DiContainer container;
        private readonly IProfile profile = new Profile("auto", "auto");

        public DefaultServiceLayer(global::Zenject.DiContainer container)
        {
            this.container = container;
            // Bound as instances, so every injection of IProfile resolved from this container gets
            // this same object.
            container.BindInstance(profile);
            container.BindInstance(new TalreLin.AccountServices.Profiles.Views.ProfileViewData());
        }

        public void GoToParentArea()
        {
            // Not reached: without an external profile the intro sends the web button to the age
            // gate instead.
            throw new NotSupportedException();
        }

        public IObservable<Unit> RequestRateApp()
        {
            throw new NotSupportedException();
        }

        public bool CanShowParentArea()
        {
            return true;
        }

        public bool CanShowRateAppDialog()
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
            return true;
        }

        public bool CanUseDiplomaFeature()
        {
            return true;
        }

        public ServiceLayer Type
        {
            get { return ServiceLayer.Default; }
        }

        public bool UsesExternalProfile()
        {
            return false;
        }
    }
}
