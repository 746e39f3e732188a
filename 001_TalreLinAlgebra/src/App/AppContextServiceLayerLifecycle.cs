/*
 * Publishes the injected app-context service layer in the static
 * AppContextLayerHelper.implementation when Zenject calls Initialize, and sets that static back to
 * null when Zenject calls Dispose.
 */
using Zenject;

namespace TalreLin.Algebra.App
{
	public class AppContextServiceLayerLifecycle : IInitializable, System.IDisposable
	{
		private readonly IAppContextServiceLayer appContextServiceLayer;

		public AppContextServiceLayerLifecycle(IAppContextServiceLayer appContextServiceLayer)
		{
			this.appContextServiceLayer = appContextServiceLayer;
		}

		public void Initialize()
		{
			AppContextLayerHelper.implementation = appContextServiceLayer;
		}

		public void Dispose()
		{
			AppContextLayerHelper.implementation = null;
		}
	}
}
