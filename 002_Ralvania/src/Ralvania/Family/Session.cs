using System;
using UnityEngine;

namespace Ralvania.Family
{
    /// <summary>
    /// What the host remembers about this device's family account between runs, kept in the player prefs.
    /// </summary>
    public class Session
    {
        const string PrefsKey = "RalvaniaFamilySession";

        public SessionData Data { get; private set; }

        public Session()
        {
            var json = PlayerPrefs.GetString(PrefsKey, null);
            Data = string.IsNullOrEmpty(json) ? new SessionData() : JsonUtility.FromJson<SessionData>(json);
        }

        public void Save()
        {
            PlayerPrefs.SetString(PrefsKey, JsonUtility.ToJson(Data));
        }
    }

    [Serializable]
    public class SessionData
    {
        public enum AccessType
        {
            None,
            Subscription,
            OneTimePurchase,
            FreePlayAfterIntroFlow
        }

        public AccessType accessType;
        public bool hadAccessToGameLastTimeOnline;
        public string iapProduct;
        // Set for accounts of the back end's test stub, which are not real family accounts.
        public bool IsStubUser;
    }
}
