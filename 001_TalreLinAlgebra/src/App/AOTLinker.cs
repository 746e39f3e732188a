/*
 * Holds one method whose body constructs and discards instances of many account, profile,
 * synchronization, cloud storage, login, analytics and diagnostics types, with stubs and test
 * doubles beside the real services. Nothing is stored or used; what counts is that each new
 * expression is a static reference to a constructor that Unity's managed code stripping and
 * ahead-of-time compilation can see. Zenject creates bound types through reflection, which that
 * analysis cannot follow, so these references keep the constructors in the build. Nested arguments
 * extend the same reference to the argument types.
 */
using TalreLin.AccountServices.AppVersion.Releases;
using TalreLin.AccountServices.Backend;
using TalreLin.AccountServices.Diagnostics;
using TalreLin.AccountServices.Installers;
using TalreLin.AccountServices.Login;
using TalreLin.AccountServices.Profiles;
using TalreLin.AccountServices.Profiles.Synchronization;
using TalreLin.AccountServices.Profiles.Synchronization.CloudStorage;
using TalreLin.AccountServices.Profiles.Synchronization.Triggers;
using TalreLin.AccountServices.Storage;
using TalreLin.AccountServices.TeacherAccess;
using TalreLin.AccountServices.UserSession;
using TalreLin.Analytics;
using TalreLin.AppBuild;
using TalreLin.ApplicationEvents;
using TalreLin.Persistence;
using TalreLin.Transitions;
using TalreLin.Zenject.SceneContextHierarchy;
using Ralvania.CloudStorage.SasProvider;
using Ralvania.CloudStorage.Stubs;
using Ralvania.Profiles;
using Ralvania.Profiles.Service;
using Ralvania.Profiles.Session;
using Ralvania.Profiles.Synchronization;
using Ralvania.Synchronization;
using UnityEngine.Scripting;
using UniRx;
using VALROVIA.Backend.Authenticator;
using VALROVIA.Backend.OAuth;
using VALROVIA.Backend.UserBackend;
using VALROVIA.Backend.UserBackend.Stubs;
using VALROVIA.Backend.UserBackend.Testing;
using VALROVIA.Glocalization;
using VALROVIA.LoginAccess;
using VALROVIA.Persistence;
using Zenject;

namespace TalreLin.Algebra.App {
    /*
     * This class will paint a virtual path to include in the code all the classes
       that implements an interface that use Zenject but famework today has not overridden.
       Besides, this include all in the same assembly.
     */
    public static class AOTLinker{
        /// <summary>
        /// Preserve from UnityEngine.Scripting keeps this method from being stripped, which in turn
        /// keeps every constructor it references; it needs no caller for that.
        /// </summary>
        [Preserve]
        static void AOTPatch()
        {
            // Arguments are null, empty strings or literals because only the constructor reference
            // matters here; each created object is dropped at once.
            new SceneContextLoader(null, new SceneContextRegistry(), new SceneContextLoader.Settings());
            // One nested statement references the whole chain: profile manager, profile user
            // service over the student service, and synchronizer manager over the stub factory.
            new SyncProfileManager(
                new ProfileManager(10),
                new ProfileUserService(
                    new UserStudentService("", null)
                ),
                new ProfileSynchronizerManager(
                    new ProfileSynchronizerFactoryStub()
                )
            );

            // Each backend service here is listed together with its stub, so both implementations
            // stay in the build.
            new ActivityReportService(string.Empty, null);
            // Fully qualified names here and below pick one type where the imported namespaces
            // hold two of the same name, such as the two NetworkStub classes and the two
            // DiagnosticsFolderReportBuilder classes.
            new ActivityReportServiceStub(new BackendStub(), new AuthenticatorStub(true), new VALROVIA.Backend.UserBackend.Testing.NetworkStub());

            new LoginAccessController(null, new TalreLin.AccountServices.Login.UserServiceAdapter(
                new UserTypeManager(null, null, TalreLin.AccountServices.Login.Controllers.UserType.Student), new UserStudentService(string.Empty, null),
                new UserTeacherService(string.Empty, null)),
                null, new LoginAccessController.Settings());

            new GroupService(string.Empty, null);
            new GroupServiceStub(new BackendStub(), new AuthenticatorStub(true), new VALROVIA.Backend.UserBackend.Testing.NetworkStub());

            new ExternalAuthorizationProviderService(string.Empty, null);
            new ExternalAuthorizationProviderStub();
            new ProfileUserService(new UserStudentService(string.Empty, null));

            new AppReleaseService();
            new AppReleaseServiceStub();

            new CloudStorageSasService(new SasProviderWithAuthTokenService(string.Empty, string.Empty, 20), new BlobStorageService(20));

            new AuthenticableCloudStorageServiceStub(string.Empty, new Ralvania.CloudStorage.Stubs.NetworkStub(0.05f), new CloudStorageStub());

            new ProfileCloudStorageService(new Ralvania.Profiles.Profile(), null, new VALROVIA.Backend.OAuth.OAuthenticator(null), new ExternalAuthorizationProviderService(null, null));
            new AuthenticableCloudStorageFrontEndProxyService(null, 20);

            // Listed again with the real ProfileSynchronizerFactory, since the earlier
            // SyncProfileManager chain only referenced the stub factory.
            new ProfileSynchronizerManager(
                new ProfileSynchronizerFactory(null, null) 
            );

            new SynchronizeOnResumeTrigger(new ApplicationEventManager(null), new SynchronizeOnResumeTrigger.Settings());

            new ProfileSessionCommandManager(null, null);
            new ProfileSyncStorageOnStateChanged(new ProfileSessionCommandManager(new ProfileManager(), null));
            new ProfileUserBackendSynchronizer(null, null, null, null, null, null, null);
            new ProfileStateCloudSynchronizer(new ApplicationBundleIdentifierCloudResourcePathProvider(), new Ralvania.Profiles.Profile(), null, null, null, null, null);
            new TalreLin.Algebra.App.Synchronization.ProfileStateManager(new ProfileSessionCommandManager.Session(new Ralvania.Profiles.Profile(), null, null), new DataStorageManager(null, null), new VALROVIA.Persistence.JsonUtilitySerializor());
            new ProfileSyncStorageOnResume(null, null, null, null);
            new TalreLin.AccountServices.Backend.ConnectionChecker(null);
            new JsonSerializor();
            new AuthenticatorBinder(null, null);
            new UserPlaySessionManager(null, new UserStudentPlaySessionManager(null, null, null), new UserTeacherPlaySessionManager(null));
            // One statement covers the multiplexer and each type it takes: file storage over an
            // object file storer, a connection checker with its Settings, and the student, teacher
            // and generic login controllers.
            new LoginAccessControllerMultiplexer(new FileBaseDataStorage(new ObjectFileStorer(null, null, false)), null, null, new ConnectionChecker(new ConnectionChecker.Settings()), new StudentLoginAccessController(null, null, null, null, null, null), new TeacherLoginAccessController(null, null, null, null, null),
                new LoginAccessController(null, null, null, null),
                null, null);

            // The web request handler and both analytics classes are referenced through their
            // parameterless constructors.
            new ObservableWebRequestHandler();

            new DebugLogAnalytics();
            new AmplitudeAnalytics();
            new ClaimService(null, null);
            new ClaimServiceStub(new BackendStub(), new AuthenticatorStub(true), new VALROVIA.Backend.UserBackend.Testing.NetworkStub());
            new TalreLin.Diagnostics.Reports.DiagnosticsReporter(new TalreLin.Diagnostics.Reports.DiagnosticsReporter.Settings(), new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder(new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder.Settings()));

            // This is the AccountServices builder, not the Diagnostics.Reports one above; it takes
            // that one's Settings plus a user type manager and a profile session stub.
            new TalreLin.AccountServices.Diagnostics.DiagnosticsFolderReportBuilder(
                new TalreLin.Diagnostics.Reports.DiagnosticsFolderReportBuilder.Settings(),
                null,
                new UserTypeManager(null, null, TalreLin.AccountServices.Login.Controllers.UserType.Visitor),
                new ProfileSessionManagerStub(null));

            // Logger types and their Zenject installers are referenced alike, so the installer
            // classes are kept as well.
            new TalreLin.Diagnostics.Logs.Zenject.FileLogger(null);
            new TalreLin.Diagnostics.Logs.Zenject.FileLoggerInstaller(null);
            new TalreLin.Diagnostics.Logs.Zenject.ApplicationLogger(null, null);
            new TalreLin.Diagnostics.Logs.Zenject.ApplicationLogger(null, null);
            new TalreLin.Diagnostics.Logs.Zenject.ApplicationLoggerInstaller(null);
        }
    }
}
