using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;

namespace Ralvania.Profiles.Session
{
    public interface IProfileSession
    {
        IProfile Profile { get; }

        /// <summary>
        /// When the current play of this profile began; null while it is not played.
        /// </summary>
        DateTime? PlaySession { get; }

        bool IsPlaying();

        /// <summary>
        /// Starts the profile again, so everything it shows is read anew from its saved data.
        /// </summary>
        UniTask Reload();
    }

    public interface IProfileSessionManager
    {
        IProfileSession GetOrCreate(IProfile profile);
        IProfileSession GetCurrent();
        void Quit(IProfile profile);
    }

    /// <summary>
    /// Keeps one session per profile and which one is played. Playing a profile runs the start
    /// given at construction (loading the profile's context and landing scene).
    /// </summary>
    public class ProfileSessionManager : IProfileSessionManager
    {
        private readonly Func<IProfile, UniTask> start;
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private Session current;

        public ProfileSessionManager(Func<IProfile, UniTask> start)
        {
            this.start = start;
        }

        public IProfileSession GetOrCreate(IProfile profile)
        {
            if (!sessions.TryGetValue(profile.Id, out var session))
            {
                sessions[profile.Id] = session = new Session(this, profile);
            }
            return session;
        }

        public IProfileSession GetCurrent()
        {
            return current;
        }

        /// <summary>
        /// Ends the play of the profile played before, if any.
        /// </summary>
        public UniTask Play(IProfile profile)
        {
            if (current != null)
            {
                Quit(current.Profile);
            }
            current = (Session)GetOrCreate(profile);
            current.PlaySession = DateTime.UtcNow;
            return start(profile);
        }

        public void Quit(IProfile profile)
        {
            var session = (Session)GetOrCreate(profile);
            session.PlaySession = null;
            if (current == session)
            {
                current = null;
            }
        }

        private class Session : IProfileSession
        {
            private readonly ProfileSessionManager manager;

            public Session(ProfileSessionManager manager, IProfile profile)
            {
                this.manager = manager;
                Profile = profile;
            }

            public IProfile Profile { get; }
            public DateTime? PlaySession { get; set; }

            public bool IsPlaying()
            {
                return PlaySession != null;
            }

            public UniTask Reload()
            {
                return manager.Play(Profile);
            }
        }
    }
}
