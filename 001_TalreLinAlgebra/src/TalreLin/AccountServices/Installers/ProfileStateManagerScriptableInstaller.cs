using Ralvania.Profiles.Synchronization.State;
using Zenject;

namespace TalreLin.AccountServices.Installers
{
	/// <summary>
	/// Binds the game's own profile state manager type for the account services.
	/// </summary>
	public class ProfileStateManagerScriptableInstaller<T> : ScriptableObjectInstaller where T : IProfileStateManager
	{
		public override void InstallBindings()
		{
			Container.Bind<IProfileStateManager>().To<T>().AsSingle();
		}
	}
}
