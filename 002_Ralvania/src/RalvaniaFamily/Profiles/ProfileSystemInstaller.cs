using System.Collections.Generic;
using Ralvania.Family;
using Ralvania.Family.Backend;
using Ralvania.Family.Login;
using Ralvania.Family.Profiles;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;
using VALROVIA.Persistence;

namespace RalvaniaFamily.Profiles
{
    /// <summary>
    /// Sets up an app's part of the family profile system: a state manager keeps each profile's saved state, which is
    /// synchronized with the family back end's copy of it whenever one of the triggers says so.
    /// </summary>
    public abstract class ProfileSystemInstaller : ScriptableObject
    {
        protected RalvaniaFamilyManager manager;

        public IFactory<IProfile, ISynchronizer<IProfile>> ProfileSynchronizers { get; private set; }

        public virtual void Install(RalvaniaFamilyManager manager, IDataStorage storage,
            IUserIdProvider userIdProvider, IAuthenticatorProvider authenticatorProvider,
            RalvaniaFamilyProductSettings productSettings, BackendSettings backendSettings)
        {
            this.manager = manager;
            ProfileSynchronizers = new ProfileSynchronizerFactory(new[] { new ProfileBackendSynchronizer.Factory(ResolveProfileStateManagerFactory()) }, ResolveProfileStateSynchronizerTriggers());
        }

        protected IProfileSessionManager ResolveProfileSessionManager()
        {
            return manager.ProfileSessionManager;
        }

        protected abstract IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory();

        protected abstract IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers();
    }
}
