using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Cysharp.Threading.Tasks;
using UnityEngine.SceneManagement;
using Zenject;

namespace TalreLin.Zenject.SceneContextHierarchy
{
	public interface ISceneContextLoader
	{
		bool IsLoaded(string sceneName);

		UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single,
			LoadSceneRelationship sceneRelationship = LoadSceneRelationship.Sibling, Action<DiContainer> extraBindings = null,
			Action<DiContainer> extraBindingsLate = null);
	}

	/// <summary>
	/// Loads scenes into a hierarchy of scene contexts. Each loader belongs to one scene context (or
	/// to the project context, then it loads roots): None makes the new context a root, Child a
	/// child of this one, Sibling a child of this one's parent. Single replaces only what sits under
	/// that parent (with None, every scene); the parent scenes stay. Each scene loaded here gets its
	/// own loader, returned once the scene is there (null when the scene has no context); so does any
	/// other scene context once its scene is loaded. SceneContextLoaderInstaller gives the project
	/// context the root loader.
	/// </summary>
	public class SceneContextLoader : ISceneContextLoader
	{
		// The loaded scenes, to find the scene of a context: the active one when this class is
		// first used, and every scene loaded after.
		private static readonly List<Scene> loadedScenes = new List<Scene> { SceneManager.GetActiveScene() };
		private static readonly ConditionalWeakTable<DiContainer, object> containersWithLoader = new ConditionalWeakTable<DiContainer, object>();

		static SceneContextLoader()
		{
			SceneManager.sceneLoaded += (scene, mode) =>
			{
				loadedScenes.Add(scene);
				// A scene loaded other than through a loader gets its own loader once it is there.
				var context = ProjectContext.HasInstance ? ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().TryGetSceneContextForScene(scene) : null;
				if (context != null)
					Bind(context.Container);
			};
			SceneManager.sceneUnloaded += scene => loadedScenes.Remove(scene);
		}

		private readonly SceneContext sceneContext;
		private readonly SceneContextRegistry registry;

		public SceneContextLoader([InjectOptional] SceneContext sceneContext, SceneContextRegistry registry)
		{
			this.sceneContext = sceneContext;
			this.registry = registry;
		}

		/// <summary>
		/// Gives the container its own loader, once.
		/// </summary>
		public static void Bind(DiContainer container)
		{
			if (containersWithLoader.TryGetValue(container, out _))
				return;
			containersWithLoader.Add(container, null);
			container.Bind(typeof(ISceneContextLoader), typeof(SceneContextLoader)).To<SceneContextLoader>().AsSingle();
		}

		public bool IsLoaded(string sceneName)
		{
			return SceneManager.GetSceneByName(sceneName).isLoaded;
		}

		public async UniTask<ISceneContextLoader> LoadSceneAsync(string sceneName, LoadSceneMode loadMode = LoadSceneMode.Single,
			LoadSceneRelationship sceneRelationship = LoadSceneRelationship.Sibling, Action<DiContainer> extraBindings = null,
			Action<DiContainer> extraBindingsLate = null)
		{
			// "is null": a loader whose scene has been unloaded since keeps its place (a driver kept across loads).
			var parent = sceneContext is null || sceneRelationship == LoadSceneRelationship.None ? null
				: sceneRelationship == LoadSceneRelationship.Child ? sceneContext.Container
				: sceneContext.Container.ParentContainers.FirstOrDefault(container => container != ProjectContext.Instance.Container);

			if (loadMode == LoadSceneMode.Single && parent != null)
			{
				var replaced = registry.SceneContexts.Where(context => IsUnder(context.Container, parent)).ToList();
				foreach (var scene in loadedScenes.Where(scene => replaced.Contains(registry.TryGetSceneContextForScene(scene))).ToList())
				{
					await SceneManager.UnloadSceneAsync(scene);
				}
				loadMode = LoadSceneMode.Additive;
			}

			SceneContext.ParentContainers = parent == null ? null : new[] { parent };
			SceneContext.ExtraBindingsInstallMethod = container =>
			{
				Bind(container);
				extraBindings?.Invoke(container);
				extraBindingsLate?.Invoke(container);
			};
			await SceneManager.LoadSceneAsync(sceneName, loadMode);
			// Left unused when the scene has no context; the next scene must not take them.
			SceneContext.ParentContainers = null;
			SceneContext.ExtraBindingsInstallMethod = null;

			var loaded = registry.TryGetSceneContextForScene(SceneManager.GetSceneByName(sceneName));
			return loaded == null ? null : loaded.Container.Resolve<ISceneContextLoader>();
		}

		private static bool IsUnder(DiContainer container, DiContainer ancestor)
		{
			return container.ParentContainers.Any(parent => parent == ancestor || IsUnder(parent, ancestor));
		}
	}
}
