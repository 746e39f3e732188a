/*
 * Sets up the app-wide Zenject bindings each time the installer runs. It first migrates player
 * prefs to file storage, then binds an app-level JSON file store and the DataStorageManager. Next
 * it picks one IAppContextServiceLayer implementation and binds its dependencies, and then binds
 * the shared banks and managers as singletons. InstallStatisticsService handles statistics wiring
 * and scopes the composite and dummy services so that only GamingStatsManager receives them. As
 * its last step, the installer switches preference storage to the DB game.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.App.Services;
using TalreLin.Algebra.App.Services.TalreLinAccount;
using TalreLin.Algebra.App.Services.RalvaniaFamily;
using TalreLin.Algebra.App.Storage;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Localization;
using TalreLin.Algebra.Storage;
using TalreLin.Algebra.Utilities;
using TalreLin.Analytics;
using TalreLin.SceneFieldUtility;
using Ralvania.Family;
using Ralvania.Profiles.Session;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Persistence;
using Zenject;
using TalreLin.Algebra.Core.Progression;
using TalreLin.AccountServices.Installers;

namespace TalreLin.Algebra.App.Installers
{
    /// <summary>
    /// Binds app-wide services and chooses which service layer applies: the inspector value, then
    /// Ralvania when its manager is found in the scene, and last any scene-based selection, which
    /// overrides both.
    /// </summary>
    [CreateAssetMenu(menuName = "TalreLin/Algebra/Create AppContextScriptableInstaller", fileName = "AppContextScriptableInstaller")]
    public class AppContextScriptableInstaller : ScriptableObjectInstaller
    {
        /// <summary>
        /// Marked for optional injection, so when no ServiceLayer binding is found the serialized
        /// inspector value is kept as the starting choice.
        /// </summary>
        [InjectOptional]
        [SerializeField]
        private ServiceLayer serviceLayer;
        /// <summary>
        /// Scanned in list order; only the first entry whose scenes include the active scene takes
        /// effect.
        /// </summary>
        [SerializeField]
        private List<ServiceLayerSelection> serviceLayerSelections;
        [SerializeField]
        private DataStorageManager.Settings settings;
        [SerializeField]
        private DataStorageManagerScriptableProxy dataStorageManagerScriptableProxy;
        [SerializeField]
        private bool gameTrackingEnabled;
        [SerializeField]
        private bool showDummyAnalytics;

        [Serializable]
        public class ServiceLayerSelection
        {
            public List<SceneField> scenes;
            public ServiceLayer serviceLayer;

            public bool IsSelected(Scene activeScene)
            {
                // Matches by scene name only, so an entry with an empty scenes list never matches.
                return scenes.Any(scene => scene.SceneName == activeScene.name);
            }
        }

        public override void InstallBindings()
        {
            // Runs before any binding or scene lookup in this method.
            var prefsMigrator = new PlayerPrefToFileMigrator();
            prefsMigrator.TryMigrate();

            // Null when no manager exists in the loaded scenes; the Unity object test below treats
            // that as false.
            var ralvaniaRoot = FindObjectOfType<RalvaniaFamilyManager>();
            var activeServiceLayer = serviceLayer;
            // The Ralvania layer is used whenever its manager is present, unless a scene selection
            // below overrides it.
            if (ralvaniaRoot)
            {
                activeServiceLayer = ServiceLayer.Ralvania;
            }

            // Case-insensitive check: any product id containing "dev", such as "Algebra-DEV",
            // marks the backend settings as dev.
            if (BuildEnv.instance.GetBuildProductId().ToLower().Contains("dev"))
            {
                Container.BindInstance(new BackendScriptableInstaller.Settings { isDev = true });
            }

            // App-wide data lives in one JSON file, persistentDataPath/data/app.json, wrapped
            // under the id "app"; the same serializer instance is also bound for its interfaces.
            var statsFilePath = StorageUtility.GetAppSavePath();
            var jsonUtilitySerializer = new JsonUtilitySerializor();
            var appStorage = new ObjectFileStorer(jsonUtilitySerializer, statsFilePath, false);
            var fileStorage = new FileBaseStorageWithId(appStorage, "app");
            Container.BindInterfacesTo<FileBaseStorageWithId>().FromInstance(fileStorage);
            Container.BindInterfacesTo<JsonUtilitySerializor>().FromInstance(jsonUtilitySerializer);

            // The inspector settings are passed as an extra constructor argument to the single
            // DataStorageManager.
            Container.BindInterfacesAndSelfTo<DataStorageManager>().AsSingle().WithArguments(settings);

            var activeScene = SceneManager.GetActiveScene();
            var selection = serviceLayerSelections.FirstOrDefault(selection => selection.IsSelected(activeScene));
            // Worked order: the inspector says Default, and a manager is found, so the layer
            // becomes Ralvania; if the active scene is listed under a TalreLin selection, the
            // result is TalreLin.
            activeServiceLayer = selection != null ? selection.serviceLayer : activeServiceLayer;
            switch (activeServiceLayer)
            {
                case ServiceLayer.TalreLin:
                {
                    Container.BindInterfacesTo<TalreLinAccountServiceLayer>().AsSingle();
                    break;
                }

                case ServiceLayer.Ralvania:
                {
                    // Needs ralvaniaRoot. If a scene selection picks Ralvania while no manager is
                    // in the scene, this fails.
                    Container.Bind<IAnalytics>().FromInstance(ralvaniaRoot.Analytics);
                    Container.BindInstance(ralvaniaRoot);
                    Container.BindInterfacesTo<ProfileSessionManager>().FromInstance(ralvaniaRoot.ProfileSessionManager);
                    Container.BindInterfacesTo<RalvaniaFamilyServiceLayer>().AsSingle();
                    break;
                }

                case ServiceLayer.Default:
                {
                    Container.BindInterfacesTo<DefaultServiceLayer>().AsSingle();
                    break;
                }

                default:
                {
                    // Any ServiceLayer value other than the three handled ones stops installation
                    // here.
                    throw new ArgumentOutOfRangeException();
                }
            }

            Container.BindInterfacesTo<AppContextServiceLayerLifecycle>().AsSingle();

            // The proxy asset is not created by the container; it is queued so that its injected
            // members are filled once installation finishes.
            Container.QueueForInject(dataStorageManagerScriptableProxy);
       
            Container.Bind<MouseController>().AsSingle();
            Container.BindInterfacesAndSelfTo<TextManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<AppStatusManager>().AsSingle();
            Container.Bind<LevelBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<CardPrototypeBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<EquationCardBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<ChapterBank>().AsSingle();
            Container.BindInterfacesAndSelfTo<DebugManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<ChapterManager>().AsSingle();
            Container.BindInterfacesTo<LevelBundleManager2>().AsSingle();
            Container.BindInterfacesAndSelfTo<ScreenManager>().AsSingle();

            InstallStatisticsService();

            PrefMgr.SetGame(PrefMgr.Game.DB);
        }

        /// <summary>
        /// The dummy service is bound only in the editor with showDummyAnalytics set, and only for
        /// injection into CompositeStatisticsService. The composite itself is offered as
        /// IStatisticService only to GamingStatsManager, so other types get neither through these
        /// bindings.
        /// </summary>
        private void InstallStatisticsService()
        {
            if (Application.isEditor && showDummyAnalytics)
            {
                Container
                    .BindInterfacesTo<DummyStatisticsService>()
                    .AsSingle()
                    .WhenInjectedInto<CompositeStatisticsService>();
            }

            Container
                .Bind<IStatisticService>()
                .To<CompositeStatisticsService>()
                .AsSingle()
                .WhenInjectedInto<GamingStatsManager>();

            Container.BindInterfacesAndSelfTo<GamingStatsManager>().AsSingle();
            Container.BindInterfacesAndSelfTo<AnalyticsManager>().AsSingle();
        }
    }
}
