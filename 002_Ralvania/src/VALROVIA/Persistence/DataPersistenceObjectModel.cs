using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// The content of one save file: a key to object map. JsonUtility cannot write a dictionary of
    /// objects, so each value is kept as an entry with its type name and its own JSON, and the map
    /// is rebuilt from the entries on first use.
    /// </summary>
    [Serializable]
    public class DataPersistenceObjectModel : ISerializationCallbackReceiver
    {
        [Serializable]
        public class Entry
        {
            public string key;
            public string type;
            public string json;
        }

        public List<Entry> entries = new List<Entry>();

        [NonSerialized]
        private Dictionary<string, object> data;

        public Dictionary<string, object> GetData()
        {
            if (data == null)
            {
                data = new Dictionary<string, object>();
                foreach (var entry in entries)
                {
                    // An entry that cannot be read any more is left out, and so dropped on the next write.
                    try
                    {
                        data[entry.key] = JsonUtility.FromJson(entry.json, Type.GetType(entry.type, true));
                    }
                    catch (Exception e)
                    {
                        Debug.LogWarning("Cannot read saved " + entry.key + ": " + e.Message);
                    }
                }
            }
            return data;
        }

        public void OnBeforeSerialize()
        {
            // While the map was never built, the entries still hold what was read.
            if (data == null)
            {
                return;
            }
            entries = data.Select(pair => new Entry
            {
                key = pair.Key,
                type = pair.Value.GetType().FullName + ", " + pair.Value.GetType().Assembly.GetName().Name,
                json = JsonUtility.ToJson(pair.Value)
            }).ToList();
        }

        public void OnAfterDeserialize()
        {
            data = null;
        }
    }
}
