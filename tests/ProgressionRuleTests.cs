/*
 * Tests the progression lock rules: a chapter opens on a previous win or with cheats; a level
 * starts from the level menu only when it is open and enough stars are held; and "next" after a
 * win falls back to the level menu when the next level's stars are lacking.
 */
using System.IO;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	public class ProgressionRuleTests : LevelTest
	{
		/// <summary>
		/// Cheats open chapter 1 even when chapter 0's last level was not won; without them it
		/// stays locked.
		/// </summary>
		[Theory]
		[InlineData(true, false, LockState.Opened)]
		[InlineData(false, false, LockState.Locked)]
		[InlineData(false, true, LockState.Opened)]
		public void AChapterOpensOnceThePreviousOneIsWon(bool previousWon, bool cheats, LockState after)
		{
			var bundle = new Progression().GetOrCreateBundle("AppDB2");
			bundle.GetOrCreateChapter(0).lastLevelWon = previousWon;
			bundle.VerifyChapterUnlock(1, cheats);
			Assert.Equal(after, bundle.GetOrCreateChapter(1).lockState);
		}

		/// <summary>
		/// Level "02" needs three stars, counted here from level "00": with 3 it loads MathPlay,
		/// with 2 the menu stays, and a locked "01" never starts.
		/// </summary>
		[Theory]
		[InlineData("Won Won Opened", 3, 2, "MathPlay")]
		[InlineData("Won Won Opened", 2, 2, "ScMenuLevel")]
		[InlineData("Opened Locked Locked", 0, 1, "ScMenuLevel")]
		public void ALevelPlaysWhenThePreviousIsWonAndTheChapterHasItsStars(string states, int stars, int tapped, string scene)
		{
			StartWithChapter(Level("00", "Key N1", "N2"), Level("01", "Key N1", "N2"), Level("02", "Key N1", "N2", extra: ",\"NbrStarsRequired\":3"));
			var progression = Object.FindObjectsOfType<SceneContext>().First(c => c.ContractNames.Contains("Profile")).Container.Resolve<ProgressionManager>().Progression;
			var chapter = progression.GetOrCreateBundle().GetOrCreateChapter(0);
			var state = states.Split(' ');
			// The state words map in order onto levels "00", "01" and "02".
			for (int i = 0; i < state.Length; i++)
				chapter.GetOrCreateLevel("0" + i).lockState = System.Enum.Parse<LockState>(state[i]);
			chapter.GetOrCreateLevel("00").stars = stars;
			IntroMenu.instance.LoadScene("ScMenuLevel");
			GameHost.Wait(2);
			// For tapped = 2, x = 390, the centre of the icon spanning 350 to 430, and y = 140 is
			// its vertical centre.
			GameHost.Click(170 + 110 * tapped, 140);   // the dragon icons: 110 apart from (130, 100), 80 wide
			GameHost.Wait(6);
			Assert.Contains("scenes: ProfileContext, " + scene, Screen());
			if (scene == "MathPlay")
				Assert.Equal("0" + tapped, ProfileContext.Instance.LevelToLoad);
			NoErrors();
		}

		// After a win, "next" on a level that needs stars opens the level menu, and the level does not start under the fade.
		[Fact]
		public void NextOnALevelThatNeedsStarsOpensTheLevelMenu()
		{
			StartWithChapter(Level("00", "Key N0", "N1", "Kill0"), Level("01", "Key N1", "N2", extra: ",\"NbrStarsRequired\":1"));
			PlayLevel(0, "00", 2);
			GameHost.Click(Card(true, 1).x, Card(true, 1).y);   // tap the 0: three stars
			GameHost.Wait(6);
			GameHost.Click(512, 578);   // next, on the win screen
			// Checked straight after the click, so a level id still "00" means level "01" did not
			// start under the fade.
			Assert.Equal("00", LevelController.instance.levelPrototype.m_LevelId);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, ScMenuLevel", Screen());
			NoErrors();
		}
	}
}
