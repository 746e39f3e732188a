/*
 * Turns objects into a serialized form T and back; the JSON implementation hands both directions
 * straight to Unity's JsonUtility.
 */
using UnityEngine;

namespace VALROVIA.Persistence
{
    public interface ISerializor<T>
    {
        T Serialize(object value, bool prettyPrint);
        TValue Deserialize<TValue>(T data);
    }

    /// <summary>
    /// Text serialization through Unity's JsonUtility.
    /// </summary>
    public class JsonUtilitySerializor : ISerializor<string>
    {
        public string Serialize(object value, bool prettyPrint)
        {
            // prettyPrint only adds indentation, so pretty and compact text read back alike.
            return JsonUtility.ToJson(value, prettyPrint);
        }

        public TValue Deserialize<TValue>(string data)
        {
            return JsonUtility.FromJson<TValue>(data);
        }
    }
}
