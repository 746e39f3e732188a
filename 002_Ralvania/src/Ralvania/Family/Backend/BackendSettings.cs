using System;

namespace Ralvania.Family.Backend
{
    /// <summary>
    /// How the family back end is reached. The back end is not part of this build; the settings are only passed on.
    /// </summary>
    [Serializable]
    public class BackendSettings
    {
    }
}
