using UnityEngine.SceneManagement;

namespace Ralvania.Family
{
    public static class SceneExtensions
    {
        /// <summary>
        /// The family host's own scenes (RalvaniaFamilyIntro, RalvaniaFamilyGameMenu, ...) share this name prefix.
        /// </summary>
        public static bool IsRalvaniaFamilyScene(this Scene scene)
        {
            return scene.name != null && scene.name.StartsWith("RalvaniaFamily");
        }
    }
}
