using TalreLin.AccountServices.Installers;
using TalreLin.Algebra.App.Synchronization;
using UnityEngine;

namespace TalreLin.Algebra.App.Services.TalreLinAccount
{
    /// <summary>
    /// Registers this game's ProfileStateManager as the profile state manager for the TalreLin
    /// account setup.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Algebra/Create ProfileStateManagerInstaller", fileName = "ProfileStateManagerInstaller")]
    public class ProfileStateManagerInstaller : ProfileStateManagerScriptableInstaller<ProfileStateManager>
    {
    }
}
