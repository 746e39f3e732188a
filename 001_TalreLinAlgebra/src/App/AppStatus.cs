/*
 * Serializable settings record that AppStatusManager stores, with defaults used when no stored
 * copy exists.
 */
using UnityEngine;

namespace TalreLin.Algebra.App
{
    [System.Serializable]
    public class AppStatus
    {
        public string language;
        public string levelDesign = "Practice";
        public bool showTutorials = true;

        public float musicVol = 0.51f;
        public float soundEffectVol = 0.51f;
    }
}
