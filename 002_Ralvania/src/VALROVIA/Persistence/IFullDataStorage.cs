using System;
using System.Collections.Generic;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// A key/value store of serializable objects.
    /// </summary>
    public interface IDataStorage
    {
        bool HasKey(string key);
        object Get(string key);
        T Get<T>(string key);
        void Set(string key, object value);
    }

    /// <summary>
    /// A store with an id that can list its keys and be written out; IsDirty is set by every Set
    /// and cleared by Persist.
    /// </summary>
    public interface IFullDataStorage : IDataStorage
    {
        string Id { get; }
        bool IsDirty { get; set; }
        IEnumerable<string> GetAllKeys();
        T GetOrCreateSafe<T>(string key, Func<T> create) where T : new();
        void Persist();
    }
}
