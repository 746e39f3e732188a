using System;
using Ralvania.Synchronization;

namespace Ralvania.Profiles.Synchronization.State
{
    /// <summary>
    /// The saved state of one profile as a commit, which synchronizers read, replace and watch.
    /// </summary>
    public interface IProfileStateManager : IObservable<ICommit>, IDisposable
    {
        void Initialize();
        ICommit GetState();
        void SetState(ICommit state);
        void UpdateState(ICommit commit);
    }

    public class ProfileStateSynchronizationException : Exception
    {
        public ProfileStateSynchronizationException(IProfile profile, string message) : base("Profile " + profile + ": " + message)
        {
        }
    }
}
