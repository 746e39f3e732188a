using UnityEngine;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
	/// <summary>
	/// Installed in the project context: binds the root scene context loader.
	/// </summary>
	[CreateAssetMenu(menuName = "TalreLin/Zenject/SceneContextLoaderInstaller", fileName = "SceneContextLoaderInstaller")]
	public class SceneContextLoaderInstaller : ScriptableObjectInstaller
	{
		public override void InstallBindings()
		{
			SceneContextLoader.Bind(Container);
		}
	}
}
