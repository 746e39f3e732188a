/*
 * Extends the Ralvania family profile installer with this game's storage hooks. Install forwards
 * every argument to the base installer unchanged. The two overrides supply the pieces the base
 * asks for: a profile state manager factory that reads and writes profile data through the data
 * storage proxy asset, and the triggers that start profile state synchronization.
 */
using System.Collections.Generic;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App.Synchronization;
using Ralvania.Family;
using Ralvania.Family.Backend;
using Ralvania.Family.Login;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using RalvaniaFamily.Profiles;
using UnityEngine;
using VALROVIA.Persistence;

namespace TalreLin.Algebra.App.Services.RalvaniaFamily.Synchronization
{
    [CreateAssetMenu(fileName = "ProfileSystemInstaller", menuName = "Ralvania/MultProfileSystemInstaller")]
    public class ProfileSystemInstaller : global::RalvaniaFamily.Profiles.ProfileSystemInstaller
    {
        [SerializeField]
        private ProfileSyncStorageOnResume.Settings syncStorageOnResumeTriggerSettings;
        [SerializeField]
        private DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;

        public override void Install(RalvaniaFamilyManager manager, IDataStorage storage,
            IUserIdProvider userIdProvider, IAuthenticatorProvider authenticatorProvider,
            RalvaniaFamilyProductSettings productSettings, BackendSettings backendSettings)
        {
            base.Install(manager, storage, userIdProvider, authenticatorProvider, productSettings, backendSettings);
        }

        private ProfileStateManager.Factory factory;
        protected override IFactory<IProfile, IProfileStateManager> ResolveProfileStateManagerFactory()
        {
            // Built on the first call and reused after that, so every later resolution returns the
            // same factory with the same serializer instance.
            return factory = factory ?? new ProfileStateManager.Factory(ResolveProfileSessionManager(), dataStorageManagerScriptableProxy, new JsonUtilitySerializor());
        }

        protected override IEnumerable<ISynchronizationTrigger> ResolveProfileStateSynchronizerTriggers()
        {
            // A new list is built on each call: one trigger fires on profile state changes, and
            // the other fires on app resume using the spinner and the resume settings.
            var triggers = new List<ISynchronizationTrigger>
            {
                new ProfileSyncStorageOnStateChanged(ResolveProfileSessionManager()),
                new ProfileSyncStorageOnResume(manager.Spinner, ResolveProfileSessionManager(), syncStorageOnResumeTriggerSettings)
            };

            return triggers;
        }
    }
}
