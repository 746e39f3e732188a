using System.Globalization;
using System.IO;
using Ralvania.Family;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App;
using TalreLin.Algebra.App.Services.RalvaniaFamily;
using TalreLin.Algebra.App.Services.TalreLinAccount;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Commands;
using TalreLin.Host;
using TalreLin.SceneFieldUtility;
using UnityEngine;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>The commands the family and account hosts run.</summary>
	public class CommandTests : GameTest
	{
		internal static DiContainer ProfileContainer => ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetSceneContextForScene(GameHost.ProfileScene).Container;

		internal static void WinLevel(string id, int stars)
		{
			var progression = ProfileContainer.Resolve<ProgressionManager>();
			var level = progression.Progression.GetOrCreateBundle().GetOrCreateChapter(0).GetOrCreateLevel(id);
			level.stars = stars;
			level.lockState = LockState.Won;
			progression.Save();
			ProjectContext.Instance.Container.Resolve<DataStorageManager>().PersistChanges();
		}

		void StartWithFreePlay()
		{
			Start("Ralvania");
			RalvaniaFamilyManager.Instance.Session.Data.accessType = SessionData.AccessType.FreePlayAfterIntroFlow;
			RalvaniaFamilyManager.Instance.Session.Save();
			Start("Ralvania");
		}

		static void Run(CommandScriptableObject command) => GameHost.Run(() => command.Execute());

		[Fact]
		public void StartGameCommandTakesAnAccountWithAccessIntoTheGame()
		{
			StartWithFreePlay();
			NoErrors();
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			Assert.Contains("\"Play\"", Screen());
			Assert.Equal(ServiceLayer.Ralvania, ProfileContext.AppContextService.Type);
			Assert.True(RalvaniaFamilyManager.Instance.ProfileSessionManager.GetCurrent().IsPlaying());
		}

		[Fact]
		public void ClearGameDataForgetsTheFreePlayChoice()
		{
			StartWithFreePlay();
			Run(ScriptableObject.CreateInstance<ClearGameDataCommandScriptableObject>());
			Start("Ralvania");
			Assert.Contains("scenes: RalvaniaFamilyGameMenu", Screen());
		}

		[Fact]
		public void ProfileSessionStartCommandStartsTheAccountProfileInItsLocale()
		{
			var culture = CultureInfo.CurrentUICulture;
			CultureInfo.CurrentUICulture = new CultureInfo("fr-FR");
			try
			{
				Start("TalreLin");
			}
			finally
			{
				CultureInfo.CurrentUICulture = culture;
			}
			NoErrors();
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			Assert.Contains("\"Jouer\"", Screen());
			Assert.Equal(ServiceLayer.TalreLin, ProfileContext.AppContextService.Type);
			Assert.Equal("auto", ProfileContext.Instance.Profile.Id);
		}

		[Fact]
		public void ResetProgressionEmptiesTheProfileFileAndReloadsIt()
		{
			Start("TalreLin");
			WinLevel("00", 3);
			// The profile file keeps the progression as a JSON string.
			string File() => System.IO.File.ReadAllText(Path.Combine(Data, "data", "profile_auto.json")).Replace("\\\"", "\"");
			Assert.Contains("\"stars\":3", File());

			var reset = ScriptableObject.CreateInstance<Algebra12ResetProgressionCommand>();
			ProfileContainer.Inject(reset);
			Run(reset);
			GameHost.Wait(0.5f);

			Assert.DoesNotContain("\"stars\":3", File());
			Assert.Contains("\"generation\":1", File());
			var reloaded = ProfileContainer.Resolve<ProgressionManager>().Progression;
			Assert.Equal(1, reloaded.generation);
			Assert.Equal(0, reloaded.GetOrCreateBundle().GetOrCreateChapter(0).Stars);
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			NoErrors();
		}

		[Fact]
		public void SceneLoaderLoadsItsSceneWhenItStarts()
		{
			Start("Ralvania");
			var loader = new GameObject("SceneLoader").AddComponent<SceneLoader>();
			var scene = new SceneField();
			typeof(SceneField).GetField("sceneName", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(scene, FamilyHost.Intro);
			typeof(SceneLoader).GetField("scene", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(loader, scene);
			GameHost.Wait(0.1f);
			Assert.Contains("scenes: " + FamilyHost.Intro, Screen());
		}

		[Fact]
		public void ModalCommandsPauseTheIntroMenuAndBringItBack()
		{
			Start();
			GameHost.Click(512, 450);
			GameHost.Wait(2f);
			Assert.Contains("scenes: ProfileContext, IntroLevel1", Screen());

			Run(ScriptableObject.CreateInstance<BeforeShowUIModalCommand>());
			GameHost.Wait(0.5f);
			Assert.Contains("scenes: ProfileContext, Intro\n", Screen().Replace("\r", ""));
			GameHost.Click(976, 726);
			Assert.DoesNotContain("Do you want to quit?", Screen());

			Run(ScriptableObject.CreateInstance<AfterCloseUIModalCommand>());
			GameHost.Click(976, 726);
			Assert.Contains("Do you want to quit?", Screen());
			NoErrors();
		}
	}
}
