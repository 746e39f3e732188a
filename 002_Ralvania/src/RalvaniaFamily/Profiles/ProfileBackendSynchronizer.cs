using Cysharp.Threading.Tasks;
using FamilyBackend;
using Ralvania.Profiles;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Synchronization;
using UnityEngine;

namespace RalvaniaFamily.Profiles
{
    /// <summary>
    /// Synchronizes one profile's saved state, kept by its state manager, with the family back end's copy of it: the
    /// more advanced commit wins. A more advanced local state replaces the back end's copy; a more advanced copy is
    /// written into the profile, which the state manager refuses during a play session, so the next trigger tries
    /// again.
    /// </summary>
    public class ProfileBackendSynchronizer : ISynchronizer<IProfile>
    {
        public class Factory : IFactory<IProfile, ISynchronizer<IProfile>>
        {
            readonly IFactory<IProfile, IProfileStateManager> stateManagers;

            public Factory(IFactory<IProfile, IProfileStateManager> stateManagers)
            {
                this.stateManagers = stateManagers;
            }

            public ISynchronizer<IProfile> Create(IProfile profile)
            {
                return new ProfileBackendSynchronizer(profile, stateManagers.Create(profile));
            }
        }

        readonly IProfile profile;
        readonly IProfileStateManager stateManager;

        public ProfileBackendSynchronizer(IProfile profile, IProfileStateManager stateManager)
        {
            this.profile = profile;
            this.stateManager = stateManager;
        }

        public UniTask Synchronize()
        {
            var state = stateManager.GetState();
            var copy = ProfileStorage.TryGet(profile.Id, out var data, out var metadata) ? new Commit(data, metadata) : null;
            var order = copy == null ? -1 : state.CompareTo(copy);
            if (order < 0)
            {
                ProfileStorage.Put(profile.Id, state.Data, state.Metadata);
            }
            else if (order > 0)
            {
                try
                {
                    stateManager.SetState(copy);
                }
                catch (ProfileStateSynchronizationException e)
                {
                    Debug.Log(e.Message + "; the next synchronization tries again");
                }
            }
            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            stateManager.Dispose();
        }
    }
}
