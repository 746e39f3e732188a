/*
 * Connects a profile's local save data to the Ralvania state synchronization. Local state is
 * exposed as commits: GetState builds one from the profile's JSON file, or from an empty model,
 * and caches it. Whenever the data storage manager persists data for this profile during play, the
 * stored keys are copied into a new commit and pushed to every subscribed observer. SetState goes
 * the other way, writing an incoming commit's bytes to the profile file, or deleting the file when
 * given null. Commits carry generation and progression metadata, which CompareTo uses to rank
 * them.
 */
using Ralvania;
using Ralvania.CloudStorage.Utilities;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization.State;
using Ralvania.Profiles;
using Ralvania.Synchronization;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App.Storage;
using UnityEngine;
using VALROVIA.Persistence;
using Debug = UnityEngine.Debug;

namespace TalreLin.Algebra.App.Synchronization
{
    public class ProfileStateManager : IProfileStateManager
    {
        private readonly IProfileSession profileSession;
        private readonly IDataStorageManager dataStorageManager;
        private readonly ISerializor<string> serializer;
        /// <summary>
        /// Observers that receive new commits; Subscribe adds each observer at most once.
        /// </summary>
        private readonly List<IObserver<ICommit>> observers = new List<IObserver<ICommit>>();
        /// <summary>
        /// Cached current state; null until GetState first builds it, and null again after
        /// SetState(null) clears it.
        /// </summary>
        private Commit commit;

        public class Factory : IFactory<IProfile, IProfileStateManager>
        {
            private readonly IProfileSessionManager profileSessionManager;
            private readonly IDataStorageManager dataStorageManager;
            private readonly ISerializor<string> serializer;

            public Factory(IProfileSessionManager profileSessionManager, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
            {
                this.profileSessionManager = profileSessionManager;
                this.dataStorageManager = dataStorageManager;
                this.serializer = serializer;
            }

            public IProfileStateManager Create(IProfile profile)
            {
                // GetOrCreate supplies the session, so a manager can be made for a profile that
                // has no existing session.
                return new ProfileStateManager(profileSessionManager.GetOrCreate(profile), dataStorageManager, serializer);
            }
        }

        /// <summary>
        /// Wraps any ICommit and reads the generation and progression back out of its metadata.
        /// </summary>
        public class Commit : ICommit
        {
            public const string progressionKey = "progression";

            private readonly ICommit commit;

            public Commit(ICommit commit)
            {
                this.commit = commit;
            }

            /// <summary>
            /// Serializes the model with JsonUtility into bytes and computes the metadata from the
            /// same model.
            /// </summary>
            public Commit(DataPersistenceObjectModel state) : this(new Ralvania.Synchronization.Commit(EncodingUtility.GetBytes(JsonUtility.ToJson(state)), GetMetadata(state)))
            {
            }
            
            public byte[] Data
            {
                get => commit.Data;
            }
            
            public IDictionary<string, string> Metadata
            {
                get => commit.Metadata;
            }

            public bool Equals(ICommit other)
            {
                return commit.Equals(other);
            }
            
            /// <summary>
            /// -1 when the metadata has no data_generation entry.
            /// </summary>
            public int Generation => GetIntValueFromMetadata("data_generation", this.Metadata);

            /// <summary>
            /// Ranks newer state first. Generation 5 against 3 gives 1, which is negated to -1, so
            /// this commit sorts first; on equal generations, the progression comparison is negated
            /// the same way. The other commit is wrapped so its metadata can be read.
            /// </summary>
            public int CompareTo(ICommit other)
            {
                var o = new Commit(other);
                var result = this.Generation.CompareTo(o.Generation);

                if (result != 0)
                {
                    return result * -1;
                }
                
                return this.ProfileProgression.CompareTo(o.ProfileProgression) * -1;
            }
            
            ProfileProgression ProfileProgression
            {
                get
                {
                    // A missing entry, or one that does not start with "{", gives the default
                    // progression instead of being parsed.
                    if(!this.Metadata.TryGetValue(progressionKey, out var jsonProgression))
                    {
                        jsonProgression = string.Empty;
                    }
                    
                    if (!jsonProgression.StartsWith("{"))
                    {
                        return default;
                    }
                    
                    return JsonUtility.FromJson<ProfileProgression>(Metadata[progressionKey]);
                }
            }

            /// <summary>
            /// The generation comes from the same progression calculation that is stored as JSON,
            /// and it is written in invariant culture so GetIntValueFromMetadata can parse it back.
            /// </summary>
            private static IDictionary<string, string> GetMetadata(DataPersistenceObjectModel state)
            {
                var progression = new ProfileProgressionCalculator().Compute(state);
                return new Dictionary<string, string>
                {
                    { "app_version", Application.version },
                    { "data_generation", progression.generation.ToString(CultureInfo.InvariantCulture) },
                    { "data_format_int", 1.ToString() },
                    { progressionKey, JsonUtility.ToJson(progression) }
                };
            }

            private static int GetIntValueFromMetadata(string key, IDictionary<string, string> metadata)
            {
                if (!metadata.ContainsKey(key))
                {
                    return -1;
                }

                return int.Parse(metadata[key], CultureInfo.InvariantCulture);
            }
        }

        public ProfileStateManager(IProfileSession profileSession, IDataStorageManager dataStorageManager, ISerializor<string> serializer)
        {
            this.profileSession = profileSession;
            this.dataStorageManager = dataStorageManager;
            this.serializer = serializer;

            // Each instance listens for persisted data from construction until Dispose removes the
            // handler.
            Initialize();
        }

        public void Initialize()
        {
            dataStorageManager.onDataModelPersisted += OnStateChanged;
        }

        public void Dispose()
        {
            dataStorageManager.onDataModelPersisted -= OnStateChanged;
        }

        public IDisposable Subscribe(IObserver<ICommit> observer)
        {
            if (!observers.Contains(observer))
            {
                observers.Add(observer);
            }

            return new Unsubscriber<ICommit>(observers, observer);
        }

        public ICommit GetState()
        {
            // The file is read only on the first call; later calls return the cached commit until
            // UpdateState or SetState replaces it or a reset clears it.
            commit = commit ?? new Commit(this.GenerateStorageData());
            return commit;
        }

        DataPersistenceObjectModel GenerateStorageData()
        {
            var path = StorageUtility.GetProfileSavePath(profileSession.Profile.Id);

            // A missing save file yields an empty model.
            var storageObject = File.Exists(path) ? new ObjectFileStorer(serializer, path, false).LoadObject<DataPersistenceObjectModel>() : new DataPersistenceObjectModel();
            storageObject.GetData(); // Make sure the inner Dictionary is initialized
            return storageObject;
        }

        /// <summary>
        /// The wrapped commit is cached, while observers receive the commit exactly as it was
        /// passed in.
        /// </summary>
        public void UpdateState(ICommit commit)
        {
            this.commit = new Commit(commit);
            foreach (var observer in observers)
            {
                observer.OnNext(commit);
            }
        }

        public void SetState(ICommit state)
        {
            var profile = profileSession.Profile;
            var path = StorageUtility.GetProfileSavePath(profileSession.Profile.Id);

            // A null state is a reset: the cache is cleared and the save file removed, so the next
            // GetState starts from an empty model.
            if (state == null)
            {
                Debug.Log(string.Format("===> Profile {0} State reset", profile));
                commit = null;

                if (File.Exists(path))
                {
                    File.Delete(path);
                }

                return;
            }

            // Restoring is refused while the profile is being played.
            if (profileSession.IsPlaying())
            {
                throw new ProfileStateSynchronizationException(profile, "unable to restore commit during profile play session");
            }

            if (profileSession.PlaySession != null && profileSession.IsPlaying())
            {
                dataStorageManager.SetEnabled(profileSession.Profile.Id, false);
            }

            commit = new Commit(state);
            // Creates the data folder if it is absent, so the write succeeds on a first save.
            new FileInfo(path).Directory.Create();

            File.WriteAllText(path, EncodingUtility.GetString(state.Data));
            Debug.Log(string.Format("===> Profile {0} State set from cloud", profile));
        }

        /// <summary>
        /// Only data persisted for this session's profile during play becomes a commit. Every key
        /// in the storage is copied into a fresh model, and its metadata is computed when the model
        /// is wrapped.
        /// </summary>
        private void OnStateChanged(string id, IFullDataStorage storage)
        {
            if (profileSession.Profile.Id != id)
            {
                return;
            }

            if (!profileSession.IsPlaying())
            {
                return;
            }

            var storageObject = new DataPersistenceObjectModel();
            var data = storageObject.GetData();
            foreach (var key in storage.GetAllKeys())
            {
                data[key] = storage.Get(key);
            }
            this.UpdateState(new Commit(storageObject));
        }
    }
}
