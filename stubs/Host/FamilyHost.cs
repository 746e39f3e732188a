// The start of the "Ralvania" (family host) and "TalreLin" (account) layers (stand-in for those host apps and their
// scenes, not in this repository). Family: a first scene's SceneLoader loads "RalvaniaFamilyIntro", holding the RalvaniaFamilyManager with the
// assets the family app gives it (commands, this app's plans, the profile system installer); after its intro the
// family host goes to the game for an account with access to it, else to the subscription menu
// ("RalvaniaFamilyGameMenu": the subscription controller and its screen). Account: the played profile is started
// through the game's ProfileSessionStartCommand. Both give the profile context the played profile's session.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Ralvania.Family;
using Ralvania.Family.Service;
using Ralvania.Family.Subscription;
using Ralvania.Profiles;
using Ralvania.Profiles.Session;
using TalreLin.Algebra.App.Services.RalvaniaFamily;
using TalreLin.Algebra.App.Services.RalvaniaFamily.Commands;
using TalreLin.Algebra.App.Services.TalreLinAccount;
using TalreLin.AccountServices.Profiles.Views;
using TalreLin.Algebra.Localization;
using TalreLin.Commands;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using UnityEngine.SceneManagement;
using VALROVIA.Glocalization;
using Zenject;
using FamilyProfileSystemInstaller = TalreLin.Algebra.App.Services.RalvaniaFamily.Synchronization.ProfileSystemInstaller;

namespace TalreLin.Host
{
	public static class FamilyHost
	{
		public const string Bootstrap = "RalvaniaFamilyBootstrap", Intro = "RalvaniaFamilyIntro", GameMenu = "RalvaniaFamilyGameMenu";

		/// <summary>The profile every start plays (the hosts' profile menus are not in this repository).</summary>
		public static IProfile Profile => new Profile("auto", "auto");

		public static void Start(string layer, ScriptableObjectInstaller appInstaller)
		{
			if (layer == "Ralvania")
			{
				SceneManager.Builders[Bootstrap] = () => Set(new GameObject("SceneLoader").AddComponent<SceneLoader>(), "scene", Scene(Intro));
				SceneManager.Builders[Intro] = () => BuildManager(Get(appInstaller, "dataStorageManagerScriptableProxy"));
				SceneManager.Builders[GameMenu] = BuildGameMenu;
				SceneManager.LoadScene(Bootstrap);
				GameHost.Wait(0.1f);
				var manager = RalvaniaFamilyManager.Instance;
				_ = ProjectContext.Instance;
				// As after the family's intro (and after a skipped login): the game with access, else the subscription menu.
				if (manager.AccessService.HasAccessToGame)
					manager.GoToGame();
				else
					manager.GoToSubscriptionMenu();
				GameHost.Wait(0.1f);
				return;
			}
			var command = Asset<ProfileSessionStartCommand>(("profileContext", Scene(GameHost.ProfileScene)), ("scene", Scene("Intro")));
			var sessions = new ProfileSessionManager(profile => command.Execute());
			ProjectContext.DefaultInstallers.Insert(0, new Bindings(container =>
			{
				container.BindInterfacesTo<ProfileSessionManager>().FromInstance(sessions);
				container.BindInstance(new LocaleManager());
				container.QueueForInject(command);
			}));
			// The account app's own screens come first: they have made the game's text manager, and the device has a
			// user-interface language.
			ProjectContext.Instance.Container.Resolve<TextManager>();
			if (CultureInfo.CurrentUICulture.Name == "")
				CultureInfo.CurrentUICulture = new CultureInfo("en-US");
			GameHost.Run(() => sessions.Play(Profile));
		}

		/// <summary>Runs a command asset of the family app (named as its asset menu names it) in the running game.</summary>
		public static void Command(string name)
		{
			var type = new[] { typeof(Algebra12ResetProgressionCommand), typeof(ClearGameDataCommandScriptableObject), typeof(BeforeShowUIModalCommand), typeof(AfterCloseUIModalCommand) }
				.Single(t => t.GetCustomAttribute<CreateAssetMenuAttribute>().fileName == name + "Command");
			var command = (CommandScriptableObject)ScriptableObject.CreateInstance(type);
			// Injected in the played profile's context, when there is one.
			ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().TryGetSceneContextForScene(SceneManager.GetSceneByName(GameHost.ProfileScene))?.Container.Inject(command);
			GameHost.Run(() => command.Execute());
		}

		static void BuildManager(object dataStorageProxy)
		{
			var go = new GameObject("RalvaniaFamilyManager");
			var manager = go.AddComponent<RalvaniaFamilyManager>();
			GameHost.Fill(manager);
			Set(manager, "startGameCommand", Asset<StartGameCommand>(("profileContext", Scene(GameHost.ProfileScene)), ("landing", Scene("Intro"))));
			Set(manager, "subscriptionMenuCommand", Asset<LoadGameSettingsMenuCommand>());
			// The family's profile menu is part of its own scenes.
			Set(manager, "profileMenuCommand", Asset<LoadGameSettingsMenuCommand>(("sceneName", Intro)));
			var installer = Asset<FamilyProfileSystemInstaller>(("dataStorageManagerScriptableProxy", dataStorageProxy));
			Set(manager, "profileSystemInstaller", installer);
			manager.Settings.Plans.AddRange(new[]
			{
				new IapProduct { planCode = SubscriptionUtility.PrependPrefixToPlanName("monthly"), productType = IAPProductType.Subscription, planIntervalUnit = "MONTHS", planIntervalLength = 1 },
				new IapProduct { planCode = SubscriptionUtility.PrependPrefixToPlanName("yearly"), productType = IAPProductType.Subscription, planIntervalUnit = "YEARS", planIntervalLength = 1 },
				new IapProduct { planCode = SubscriptionUtility.PrependPrefixToPlanName("one_time_app_purchase"), productType = IAPProductType.NonConsumable }
			});
			// Owners of the older stand-alone app are told how to get it back when nothing is restored.
			var legacy = manager.Settings.LegacyAppsInstallInstructions;
			(legacy.ShowInstructionsOnRestorePurchases, legacy.LegacyAppName, legacy.LegacyCompanyName, legacy.LegacyAppIconResourcePath) = (true, "TalreLin Algebra", "TalreLin", "RalvaniaFamily/LegacyAppIcon");
		}

		static void BuildGameMenu()
		{
			var controller = new GameObject("RalvaniaFamilySubscriptionController").AddComponent<RalvaniaFamilySubscriptionController>();
			var screen = new GameObject("SubscriptionScreen").AddComponent<SubscriptionScreenViewController>();
			GameHost.Fill(screen);
			FamilyScreens.Build((SubscriptionScreenView)Get(screen, "screen"));
			Set(controller, "subscriptionScreen", screen);
		}

		// An asset of the given type with its serialized fields as the family app sets them.
		static T Asset<T>(params (string field, object value)[] fields) where T : ScriptableObject
		{
			var asset = ScriptableObject.CreateInstance<T>();
			GameHost.Fill(asset);
			foreach (var (field, value) in fields)
				Set(asset, field, value);
			return asset;
		}

		static SceneField Scene(string name)
		{
			var scene = new SceneField();
			Set(scene, "sceneName", name);
			return scene;
		}

		static FieldInfo Field(object target, string name)
		{
			for (var type = target.GetType(); type != null; type = type.BaseType)
				if (type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo field)
					return field;
			throw new MissingFieldException(target.GetType().Name, name);
		}

		internal static object Get(object target, string field) => Field(target, field).GetValue(target);

		static void Set(object target, string field, object value) => Field(target, field).SetValue(target, value);

		/// <summary>
		/// In the profile context: the played profile's session, profile and view data (the hosts' profiles have no
		/// avatar here), when the layer has sessions.
		/// </summary>
		public class PlayedProfileInstaller : InstallerBase
		{
			public override void InstallBindings()
			{
				var session = Container.TryResolve<IProfileSessionManager>()?.GetCurrent();
				if (session == null)
					return;
				Container.BindInstance(session);
				Container.BindInstance(session.Profile);
				Container.BindInstance(new ProfileViewData());
			}
		}

		internal class Bindings : InstallerBase
		{
			readonly Action<DiContainer> install;

			public Bindings(Action<DiContainer> install) => this.install = install;

			public override void InstallBindings() => install(Container);
		}
	}
}
