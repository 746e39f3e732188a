using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.Core.Progression;
using JetBrains.Annotations;
using Ralvania.Profiles;
using System;
using System.Data;
using UnityEngine;
using Zenject;
using VALROVIA.Persistence;
using UnityEngine.SceneManagement;
using System.Linq;

namespace TalreLin.Algebra.App
{
    /// <summary>
    /// The platform/technology dependant main entry-point for LGE.
    /// </summary>
    [UsedImplicitly]
    public class ProfileContext : global::Zenject.MonoInstaller
    {
        public static ProfileContext Instance { get; private set; }
        [Inject] private IProfile profile;
        [Inject] private ISerializor<string> dataSerializer;

        public static IAppContextServiceLayer AppContextService { get => AppContextLayerHelper.implementation; }
        public IProfile Profile { get => profile; }


        /// <summary>
        /// Stores level to load when changing scene. Not stored as PlayerPref because was too slow.
        /// No need to "reset" it as it is always given a value, except when load LGE app the 1rst time.
        /// </summary>
        /// <value>The saved last level identifier.</value>
        public string LevelToLoad { get; set; }

        public override void InstallBindings()
        {
            // Instance is set before bindings so other code can reach the context during install.
            Instance = this;
            var profileDataPath = TalreLin.Algebra.App.Storage.StorageUtility.GetProfileSavePath(Profile.Id);
            var objectStorer = new ObjectFileStorer(dataSerializer, profileDataPath, false);
            var fileBaseStorageWithId = new FileBaseStorageWithId(objectStorer, Profile.Id);
            // The same storage instance is bound only for these two consumers, so both read and
            // write one profile file.
            Container.Bind<IFullDataStorage>().FromInstance(fileBaseStorageWithId).WhenInjectedInto<DataStorageManagerAdderAndRemover>();
            Container.Bind<IFullDataStorage>().FromInstance(fileBaseStorageWithId).WhenInjectedInto<ProgressionManager>();

            Container.BindInterfacesTo<DataStorageManagerAdderAndRemover>().AsSingle();
            Container.BindInterfacesAndSelfTo<ProgressionManager>().AsSingle();
            Container.BindInterfacesTo<ProgressionLevelBundleUpdater>().AsSingle();

            // Unsubscribed in OnDestroy; without that the static scene event would keep calling a
            // destroyed installer.
            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        // Set the scene as active so that when we instantiate scene bound GameObjects into it ,cross scene references work
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            var firstFoundSceneContext = scene.GetRootGameObjects()
                .Select(go => go.GetComponent<SceneContext>())
                .FirstOrDefault(context => context);

            // Only scenes whose context declares the "Profile" parent contract become active, so
            // objects they instantiate land in that scene.
            if (firstFoundSceneContext != null && firstFoundSceneContext.ParentContractNames.Contains("Profile"))
            {
                SceneManager.SetActiveScene(scene);
            }
        }

        void OnDestroy()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            ProfileContext.Instance = null;
        }
    }
}
