/*
 * Builds save paths under persistentDataPath/data: profile "7" maps to profile_7.json, and
 * app-wide data maps to app.json.
 */
using System.IO;
using UnityEngine;

namespace TalreLin.Algebra.App.Storage
{
    public class StorageUtility
    {
        public static string GetProfileSavePath(string profileId)
        {
            return Path.Combine(Application.persistentDataPath, "data", "profile_" + profileId + ".json");
        }

        public static string GetAppSavePath()
        {
            return Path.Combine(Application.persistentDataPath, "data", "app.json");
        }
    }
}
