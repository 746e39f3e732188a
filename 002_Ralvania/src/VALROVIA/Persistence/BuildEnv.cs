using UnityEngine;

namespace VALROVIA.Persistence
{
    /// <summary>
    /// What the running build is: its product id and its version.
    /// </summary>
    public class BuildEnv
    {
        public static readonly BuildEnv instance = new BuildEnv();

        public string GetBuildProductId()
        {
            return Application.identifier;
        }

        public string GetFullVersionNumber()
        {
            return TalreLin.Algebra.Version.version + " (" + TalreLin.Algebra.Version.buildNumber + ")";
        }
    }
}
