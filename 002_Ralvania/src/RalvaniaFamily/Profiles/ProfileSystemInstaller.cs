using System.Collections.Generic;
using System.Linq;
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
    /// Sets up an app's part of the family profile system: a state manager keeps each profile's saved state, and the
    /// triggers say when a profile is synchronized. The partners a profile is synchronized with, the family back end
    /// and its cloud copy of the profile, are not part of this build, so a profile's synchronizer has no partner and
    /// only its triggers are attached.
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
            ProfileSynchronizers = new ProfileSynchronizerFactory(Enumerable.Empty<IFactory<IProfile, ISynchronizer<IProfile>>>(), ResolveProfileStateSynchronizerTriggers());
        }

        protected IProfileSessionManager ResolveProfileSessionManager()
        {
            return manager.ProfileSessionManager;
        }

        // For the synchronizers with the back end's copy (not part of this build).
        protected abstract IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory();

        protected abstract IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers();
    }
}
