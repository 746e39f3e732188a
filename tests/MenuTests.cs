using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Zenject.SceneContextHierarchy;
using TalreLin.Host;
using UnityEngine;
using VALROVIA.Persistence;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>Menus reached from the intro: extras popup, practice menus, options, age gate and about.</summary>
	public class MenuTests : GameTest
	{
		void OpenPracticeLevels()
		{
			GameHost.Click(920, 77); // extras button
			GameHost.Wait(0.5f);
			GameHost.Click(512, 384); // practice in the popup
			GameHost.Wait(1);
			Assert.Contains("scenes: ProfileContext, ScMenuChapPractice", Screen());
			Assert.Contains("Box (x:132.00, y:130.00, width:360.00, height:80.00) \"Practice 1\"", Screen());
			GameHost.Click(300, 170); // first chapter
			GameHost.Wait(1);
		}

		void OpenAbout()
		{
			GameHost.Click(896, 720); // web button
			GameHost.Hold(500, 400, 3.2f); // on the age gate
			GameHost.Wait(1);
		}

		[Fact]
		public void ExtrasPopupLeadsToThePracticeLevels()
		{
			Start();
			OpenPracticeLevels();
			var screen = Screen();
			Assert.Contains("scenes: ProfileContext, ScMenuLevelPractice", screen);
			Assert.Contains("\"1.\"", screen);
			Assert.Contains("\"2.\"", screen);
			NoErrors();
		}

		// A scene loaded without the fade, as the developer tools load them, keeps the Back button: it leads to the new
		// menu's own target.
		[Fact]
		public void BackButtonOfAMenuLoadedWithoutFadingLeadsToItsOwnTarget()
		{
			Start();
			OpenPracticeLevels();
			ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetSceneContextForScene("ScMenuLevelPractice")
				.Container.Resolve<ISceneContextLoader>().LoadSceneAsync("ScAbout");
			GameHost.Wait(1);
			Assert.Contains("scenes: ProfileContext, ScAbout", Screen());
			GameHost.Click(32, 32); // back: About's target is the intro
			GameHost.Wait(2);
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			NoErrors();
		}

		[Fact]
		public void PracticeButtonOnSideBOpensThePracticeChapters()
		{
			Start();
			OpenPracticeLevels();
			GameHost.Click(32, 32); // back to the chapters
			GameHost.Wait(1);
			GameHost.Click(32, 32); // back to the intro, now on side B
			GameHost.Wait(1);
			Assert.Contains("UIButton (x:412.00, y:420.00, width:200.00, height:60.00) \"practiceButton\"", Screen());
			GameHost.Click(500, 450);
			GameHost.Wait(1);
			Assert.Contains("scenes: ProfileContext, ScMenuChapPractice", Screen());
			NoErrors();
		}

		[Fact]
		public void OptionsChangesAreSavedOnLeaving()
		{
			Start();
			GameHost.Click(47, 721); // options button
			GameHost.Wait(1);
			GameHost.Click(370, 165); // French flag
			GameHost.Click(404, 560); // music -
			GameHost.Click(584, 677); // sound +
			Assert.Contains("\"Français\"", Screen());
			GameHost.Click(32, 32); // back
			GameHost.Wait(1);
			Assert.Contains("UIText \"Jouer\"", Screen());
			var saved = new FileBaseStorageWithId(new ObjectFileStorer(new JsonUtilitySerializor(), Path.Combine(Data, "data", "app.json"), false), "app").Get<AppStatus>(AppStatusManager.StorageKey);
			Assert.Equal("French", saved.language);
			Assert.Equal(0.41, saved.musicVol, 3);
			Assert.Equal(0.61, saved.soundEffectVol, 3);
			NoErrors();
		}

		[Fact]
		public void AgeGateOpensAboutOnlyAfterAThreeSecondHold()
		{
			Start();
			GameHost.Click(896, 720); // web button
			GameHost.Hold(500, 400, 1);
			GameHost.Wait(1);
			Assert.Contains("scenes: ProfileContext, Intro", Screen());
			OpenAbout();
			Assert.Contains("scenes: ProfileContext, ScAbout", Screen());
			NoErrors();
		}

		[Fact]
		public void AboutOpensItsLinksAndRollsTheCredits()
		{
			Start();
			OpenAbout();
			foreach (var y in new[] { 178, 378, 478, 578 }) // privacy, licence, website, studio
				GameHost.Click(180, y);
			Assert.Equal(new[] { "http://studio.example/privacy", "http://studio.example/eula", "http://www.app.example/", "http://www.studio.example/" }, EngineHost.OpenedUrls);
			GameHost.Click(180, 278); // credits
			Assert.Contains("\"created by\"", Screen());
			NoErrors();
		}
	}
}
