using System;
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// A store kept in one file: read on first use, held in memory, written by Persist.
    /// </summary>
    public class FileBaseStorageWithId : IFullDataStorage
    {
        private readonly ObjectFileStorer storer;
        private DataPersistenceObjectModel model;

        public FileBaseStorageWithId(ObjectFileStorer storer, string id)
        {
            this.storer = storer;
            Id = id;
        }

        public string Id { get; }
        public bool IsDirty { get; set; }

        private Dictionary<string, object> Data
        {
            get { return (model = model ?? storer.LoadObject<DataPersistenceObjectModel>()).GetData(); }
        }

        public bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public object Get(string key)
        {
            return Data[key];
        }

        public T Get<T>(string key)
        {
            return (T)Data[key];
        }

        public IEnumerable<string> GetAllKeys()
        {
            return Data.Keys;
        }

        /// <summary>
        /// A value that is missing, unreadable or of another type is replaced by a created one (by
        /// create, or a new T when create is null), which is stored.
        /// </summary>
        public T GetOrCreateSafe<T>(string key, Func<T> create) where T : new()
        {
            if (Data.TryGetValue(key, out var value) && value is T result)
            {
                return result;
            }
            var created = create != null ? create() : new T();
            Set(key, created);
            return created;
        }

        public void Set(string key, object value)
        {
            Data[key] = value;
            IsDirty = true;
        }

        public void Persist()
        {
            storer.SaveObject(model = model ?? storer.LoadObject<DataPersistenceObjectModel>());
            IsDirty = false;
        }
    }
}
