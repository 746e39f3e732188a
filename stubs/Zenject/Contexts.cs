// Stand-in for Zenject's installers, contexts and SceneContextRegistry (Zenject dependency-injection
// library, not served here). Host-facing:
//   ProjectContext.DefaultInstallers (static List<IInstaller>) run, in list order, when ProjectContext.Instance is
//   first read; the instance lives on a "ProjectContext" GameObject kept across scene loads.
//   SceneContext: a component; fill Installers / ScriptableObjectInstallers / NormalInstallers, ContractNames and
//   ParentContractNames before its Awake (in a scene builder: add it to the first root object, so it awakes before
//   the scene's other objects), and it runs on Awake. Run: parent = the running SceneContexts whose ContractNames
//   meet ParentContractNames, else the containers SceneContext.ParentContainers names for the next scene, else
//   ProjectContext; installs (each installer is injected first); injects every MonoBehaviour of its scene; initializes.
// Every context calls Initialize on its IInitializable bindings in binding order, Tick on its ITickable ones from
// EngineHost.Updating, and Dispose on its IDisposable ones in reverse order when its GameObject is destroyed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
	public interface IInstaller { void InstallBindings(); }

	public abstract class InstallerBase : IInstaller
	{
		[Inject] DiContainer m_Container;
		protected DiContainer Container => m_Container;
		public abstract void InstallBindings();
	}


	public abstract class MonoInstallerBase : MonoBehaviour, IInstaller
	{
		[Inject] protected DiContainer Container { get; set; }
		public virtual void InstallBindings() { }
	}

	public class MonoInstaller : MonoInstallerBase { }

	public abstract class ScriptableObjectInstallerBase : ScriptableObject, IInstaller
	{
		[Inject] DiContainer m_Container;
		protected DiContainer Container => m_Container;
		public virtual void InstallBindings() { }
	}

	public class ScriptableObjectInstaller : ScriptableObjectInstallerBase { }

	public abstract class Context : MonoBehaviour
	{
		List<ITickable> m_Tickables;
		List<IDisposable> m_Disposables;

		public abstract DiContainer Container { get; }

		protected void InstallInstallers(IEnumerable<IInstaller> installers)
		{
			foreach (var installer in installers.ToList())
			{
				Container.Inject(installer);
				installer.InstallBindings();
			}
		}

		protected void StartKernel()
		{
			Container.ResolveRoots();
			var initializables = Container.ResolveAllLocal<IInitializable>();
			m_Tickables = Container.ResolveAllLocal<ITickable>();
			m_Disposables = Container.ResolveAllLocal<IDisposable>();
			EngineHost.Updating += Tick;
			foreach (var i in initializables) i.Initialize();
		}

		void Tick()
		{
			if (!this) { EngineHost.Updating -= Tick; return; }
			foreach (var t in m_Tickables) t.Tick();
		}

		void OnDestroy()
		{
			EngineHost.Updating -= Tick;
			OnContextDestroyed();
			var disposables = m_Disposables;
			m_Disposables = null;
			for (int i = (disposables?.Count ?? 0) - 1; i >= 0; i--) disposables[i].Dispose();
		}

		protected virtual void OnContextDestroyed() { }

		internal static Scene SceneOf(Component c) => new Scene(EngineHost.SceneOf(c.gameObject));
	}

	public abstract class RunnableContext : Context
	{
		public bool Initialized { get; private set; }

		void Awake()
		{
			Run();
		}

		public void Run()
		{
			if (Initialized) return;
			Initialized = true;
			RunInternal();
		}

		protected abstract void RunInternal();
	}

	public class ProjectContext : Context
	{
		public static readonly List<IInstaller> DefaultInstallers = new List<IInstaller>();
		static ProjectContext s_Instance;
		DiContainer m_Container;

		public override DiContainer Container => m_Container;
		public static bool HasInstance => s_Instance != null;

		public static ProjectContext Instance
		{
			get
			{
				if (s_Instance == null)
				{
					var go = new GameObject("ProjectContext");
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<ProjectContext>();
					s_Instance.Install();
				}
				return s_Instance;
			}
		}

		void Install()
		{
			m_Container = new DiContainer();
			Container.Bind(typeof(Context), typeof(ProjectContext)).FromInstance(this);
			Container.Bind<SceneContextRegistry>().AsSingle();
			InstallInstallers(DefaultInstallers);
			StartKernel();
		}
	}

	public class SceneContext : RunnableContext
	{
		/// <summary>Left by ZenjectSceneLoader for the next SceneContext that runs.</summary>
		public static IEnumerable<DiContainer> ParentContainers;
		public static Action<DiContainer> ExtraBindingsInstallMethod;

		public List<MonoInstaller> Installers = new List<MonoInstaller>();
		public List<ScriptableObjectInstaller> ScriptableObjectInstallers = new List<ScriptableObjectInstaller>();
		public List<InstallerBase> NormalInstallers = new List<InstallerBase>();
		public List<string> ContractNames = new List<string>();
		public List<string> ParentContractNames = new List<string>();
		DiContainer m_Container;
		SceneContextRegistry m_Registry;

		public override DiContainer Container => m_Container;

		protected override void RunInternal()
		{
			var given = ParentContainers;
			var extraBindings = ExtraBindingsInstallMethod;
			ParentContainers = null;
			ExtraBindingsInstallMethod = null;
			m_Registry = ProjectContext.Instance.Container.Resolve<SceneContextRegistry>();
			var parents = m_Registry.SceneContexts
				.Where(c => c != this && c.Container != null && c.ContractNames.Intersect(ParentContractNames).Any())
				.Select(c => c.Container).ToList();
			if (parents.Count == 0) parents = (given ?? new[] { ProjectContext.Instance.Container }).ToList();
			m_Container = new DiContainer(parents);
			Container.Bind(typeof(Context), typeof(SceneContext)).FromInstance(this);
			m_Registry.Add(this);
			foreach (var root in SceneOf(this).GetRootGameObjects())
				foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
					Container.QueueForInject(behaviour);
			InstallInstallers(NormalInstallers.Concat<IInstaller>(ScriptableObjectInstallers).Concat(Installers));
			extraBindings?.Invoke(Container);
			StartKernel();
		}

		protected override void OnContextDestroyed() => m_Registry?.Remove(this);
	}

	public class SceneContextRegistry
	{
		readonly List<SceneContext> m_Contexts = new List<SceneContext>();

		public IEnumerable<SceneContext> SceneContexts => m_Contexts.Where(c => c);

		public void Add(SceneContext context) => m_Contexts.Add(context);
		public void Remove(SceneContext context) => m_Contexts.RemoveAll(c => ReferenceEquals(c, context));

		public SceneContext TryGetSceneContextForScene(Scene scene) => SceneContexts.FirstOrDefault(c => Context.SceneOf(c) == scene);
		public SceneContext GetSceneContextForScene(string name) => GetSceneContextForScene(SceneManager.GetSceneByName(name));
		public SceneContext GetSceneContextForScene(Scene scene) =>
			TryGetSceneContextForScene(scene) ?? throw new ZenjectException("Unable to find SceneContext for scene '" + scene.name + "'");

		public DiContainer GetContainerForScene(Scene scene) =>
			ProjectContext.HasInstance && Context.SceneOf(ProjectContext.Instance) == scene ? ProjectContext.Instance.Container : GetSceneContextForScene(scene).Container;
	}

	public enum LoadSceneRelationship { None, Child, Sibling }
}
