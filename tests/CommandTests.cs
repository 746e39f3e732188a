/*
 * Sends the family and account hosts' commands and checks where they lead: the loaded scenes, the
 * service layer and profile the profile context holds, and what the profile file and the
 * progression contain. WinLevel and ProfileContainer reach into the profile scene's Zenject
 * container to change progression directly, so a test can set up a won level without playing it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Ralvania.Family;
using TalreLin.AccountServices.Storage;
using TalreLin.Algebra.App;
using TalreLin.Algebra.App.Services.RalvaniaFamily;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Host;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>The commands the family and account hosts run.</summary>
	public class CommandTests : GameTest
	{
		/// <summary>
		/// Looked up on each use, so it follows the profile scene of the latest start.
		/// </summary>
		internal static DiContainer ProfileContainer => ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetSceneContextForScene(GameHost.ProfileScene).Container;

		internal static void WinLevel(string id, int stars)
		{
			var progression = ProfileContainer.Resolve<ProgressionManager>();
			var level = progression.Progression.GetOrCreateBundle().GetOrCreateChapter(0).GetOrCreateLevel(id);
			level.stars = stars;
			level.lockState = LockState.Won;
			// Save and then PersistChanges, so the won level reaches the profile file on disk that
			// the reset test reads.
			progression.Save();
			ProjectContext.Instance.Container.Resolve<DataStorageManager>().PersistChanges();
		}

		void StartWithFreePlay()
		{
			// The first start creates the family session; the free-play choice is saved into it,
			// and the second start reads it back and goes past the family menu.
			Start("Ralvania");
			RalvaniaFamilyManager.Instance.Session.Data.accessType = SessionData.AccessType.FreePlayAfterIntroFlow;
			RalvaniaFamilyManager.Instance.Session.Save();
			Start("Ralvania");
		}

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
			// Clearing game data drops the saved choice, so the next start stops at the family
			// menu again.
			FamilyHost.Command("ClearGameData");
			Start("Ralvania");
			Assert.Contains("scenes: RalvaniaFamilyGameMenu", Screen());
		}

		[Fact]
		public void ProfileSessionStartCommandStartsTheAccountProfileInItsLocale()
		{
			var culture = CultureInfo.CurrentUICulture;
			// The culture changes only around the start and is restored in finally, so fr-FR never
			// reaches later tests; the French Play label shows the profile took it.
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
			Start();
			WinLevel("00", 3);
			// The profile file keeps the progression as a JSON string.
			string File() => System.IO.File.ReadAllText(Path.Combine(Data, "data", "profile_auto.json")).Replace("\\\"", "\"");
			Assert.Contains("\"stars\":3", File());

			FamilyHost.Command("ResetProgression");
			GameHost.Wait(0.5f);

			Assert.DoesNotContain("\"stars\":3", File());
			// The reset drops the won stars and raises the generation to 1, both on disk and in
			// the reloaded manager.
			Assert.Contains("\"generation\":1", File());
			var reloaded = ProfileContainer.Resolve<ProgressionManager>().Progression;
			Assert.Equal(1, reloaded.generation);
			Assert.Equal(0, reloaded.GetOrCreateBundle().GetOrCreateChapter(0).Stars);
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			NoErrors();
		}

		[Fact]
		public void FamilyStartGoesThroughTheSceneLoaderOfItsFirstScene()
		{
			Start("Ralvania");
			Assert.Equal(new[] { FamilyHost.Bootstrap, FamilyHost.Intro, FamilyHost.GameMenu }, GameHost.SceneLoads);
			NoErrors();
		}

		[Fact]
		public void ModalCommandsPauseTheIntroMenuAndBringItBack()
		{
			Start();
			GameHost.Click(512, 450);
			GameHost.Wait(2f);
			Assert.Contains("scenes: ProfileContext, IntroLevel1", Screen());

			// BeforeShowUIModal returns to the intro with its menu paused: the quit click brings
			// no question until AfterCloseUIModal.
			FamilyHost.Command("BeforeShowUIModal");
			GameHost.Wait(0.5f);
			// Carriage returns are dropped so the match holds on either line ending; the newline
			// keeps IntroLevel1 from matching, so Intro must be the last scene listed.
			Assert.Contains("scenes: ProfileContext, Intro\n", Screen().Replace("\r", ""));
			GameHost.Click(976, 726);
			Assert.DoesNotContain("Do you want to quit?", Screen());

			FamilyHost.Command("AfterCloseUIModal");
			GameHost.Click(976, 726);
			Assert.Contains("Do you want to quit?", Screen());
			NoErrors();
		}
	}
}
