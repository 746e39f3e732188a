/*
 * Two triggers that a CompositeSynchronizer attaches to a profile: one fires when the profile's
 * play session starts or ends, the other when the app resumes while that profile is played. Both
 * cast the item to IProfile, and both start the synchronization without Attach's caller awaiting
 * it.
 */
using System;
using Cysharp.Threading.Tasks;
using Ralvania.Family;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using UniRx;

namespace Ralvania.Synchronization
{
    /// <summary>
    /// Synchronizes a profile's storage when its play session starts or ends.
    /// </summary>
    public class ProfileSyncStorageOnStateChanged : ISynchronizationTrigger
    {
        readonly IProfileSessionManager sessions;

        public ProfileSyncStorageOnStateChanged(IProfileSessionManager sessions)
        {
            this.sessions = sessions;
        }

        public IDisposable Attach(object item, Func<UniTask> synchronize)
        {
            var session = sessions.GetOrCreate((IProfile)item);
            // Disposing flips this flag; Watch checks it each time its wait ends, and then stops.
            var attached = true;
            Watch(session, synchronize, () => attached).Forget();
            return Disposable.Create(() => attached = false);
        }

        static async UniTask Watch(IProfileSession session, Func<UniTask> synchronize, Func<bool> attached)
        {
            // playing holds the state last acted on and flips after each detected change, e.g. not
            // playing at Attach: it waits for Play, synchronizes, then waits for Quit and
            // synchronizes again.
            for (var playing = session.IsPlaying(); ; playing = !playing)
            {
                await UniTask.WaitUntil(() => !attached() || session.IsPlaying() != playing);
                if (!attached())
                    return;
                await synchronize();
            }
        }
    }

    /// <summary>
    /// Synchronizes the played profile's storage when the app comes back from the background, with the spinner up
    /// meanwhile (unless the settings say otherwise).
    /// </summary>
    public class ProfileSyncStorageOnResume : ISynchronizationTrigger
    {
        [Serializable]
        public class Settings
        {
            public bool showSpinner = true;
        }

        readonly Spinner spinner;
        readonly IProfileSessionManager sessions;
        readonly Settings settings;

        public ProfileSyncStorageOnResume(Spinner spinner, IProfileSessionManager sessions, Settings settings)
        {
            this.spinner = spinner;
            this.sessions = sessions;
            // No settings means the defaults, with the spinner shown.
            this.settings = settings ?? new Settings();
        }

        public IDisposable Attach(object item, Func<UniTask> synchronize)
        {
            var profile = (IProfile)item;
            return Observable.EveryApplicationPause().Subscribe(paused =>
            {
                // paused is false on resume; only the currently played profile is synchronized.
                if (!paused && sessions.GetCurrent()?.Profile.Id == profile.Id)
                    Synchronize(synchronize).Forget();
            });
        }

        async UniTask Synchronize(Func<UniTask> synchronize)
        {
            // A null resource is allowed in using; when the spinner is shown, its handle is
            // disposed once synchronize ends, even by an exception.
            using (settings.showSpinner ? spinner.Show() : null)
            {
                await synchronize();
            }
        }
    }
}
