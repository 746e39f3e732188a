using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>Plays the shipped levels from the start: Intro, cut-scene, menus, drags on the board, win screen, chapter win.</summary>
	public class PlayTests : GameTest
	{
		static void Drag(Vector2 from, Vector2 to)
		{
			GameHost.Drag(from.x, from.y, to.x, to.y);
			GameHost.Wait(3);
		}

		string Saved => File.ReadAllText(Path.Combine(Data, "data", "profile_auto.json"));

		// The win screen's play-next button (ButPlay of the win menu).
		static void Next()
		{
			GameHost.Wait(3);
			GameHost.Click(512, 578);
			GameHost.Wait(3);
		}

		[Fact]
		public void PlayFromIntroAndMenusWinsLevelsByDragsAndSavesProgress()
		{
			PlayFirstTime();
			Drag(Card(false, 1), Card(true, 0));   // 7 = x + 4: the 4 onto the 7
			GameHost.Wait(3);
			Assert.Contains("Medal3", Screen());
			Assert.Contains("{\\\"name\\\":\\\"00\\\",\\\"stars\\\":3,\\\"lockState\\\":0}", Saved);

			// Started again: Play now opens the chapter menu, then the level menu of chapter 1.
			GameHost.Start(Data);
			GameHost.Wait(0.5f);
			GameHost.Click(512, 450);
			GameHost.Wait(2);
			Assert.Contains("scenes: ProfileContext, ScMenuChap", Screen());
			GameHost.Click(312, 170);
			GameHost.Wait(2);
			Assert.Contains("scenes: ProfileContext, ScMenuLevel", Screen());
			GameHost.Click(280, 140);
			GameHost.Wait(2);
			Assert.Equal("01", LevelController.instance.levelPrototype.m_LevelId);
			Drag(Card(true, 1), Card(false, 0));   // x + 3 = 5: the 3 onto the 5
			GameHost.Wait(3);
			Assert.Contains("Medal3", Screen());
			Assert.Contains("{\\\"name\\\":\\\"01\\\",\\\"stars\\\":3,\\\"lockState\\\":0}", Saved);
			Next();
			GameHost.Click(Card(true, 1).x, Card(true, 1).y);   // x + 0 = 4: tap the 0
			GameHost.Wait(3);
			Next();
			var screen = Screen();
			Assert.Contains("scenes: ProfileContext, ScVictory", screen);
			Assert.Contains("\"Chapter 1 finished!\"", screen);
			Assert.Contains("\"9\"", screen);   // stars of the bundle
			Assert.Contains("\"lastLevelWon\":true", Saved.Replace("\\", ""));   // chapter 2 opens on the next start
			NoErrors();
		}
	}

	/// <summary>The shipped level data, read by the game's own loaders.</summary>
	public class LevelDataTests : GameTest
	{
		// Switches the level bundle as the Intro's Practice button does.
		static void UseBundle(string bundle)
		{
			if (bundle != "Practice")
				return;
			ProjectContext.Instance.Container.Resolve<ILevelBundleManager>().SwitchToPractice();
			var chapters = ProjectContext.Instance.Container.Resolve<ChapterBank>();
			chapters.Clear();
			chapters.Initialize();
		}

		[Theory]
		[InlineData("AppDB2", "LevelDB2")]
		[InlineData("Practice", "LevelPractice")]
		public void EveryLevelOfTheBundleDecodesAndHasItsRecordedSolution(string bundle, string folder)
		{
			Start();
			UseBundle(bundle);
			int chapters = ProjectContext.Instance.Container.Resolve<ChapterBank>().GetNbChapter();
			Assert.NotEqual(0, chapters);
			for (int c = 0; c < chapters; c++)
			{
				ScMenuChap.StartChapter_LL(c);
				Assert.NotEqual(0, LevelBank.Instance.NbLevels());
				for (int l = 0; l < LevelBank.Instance.NbLevels(); l++)
				{
					string equation = LevelBank.Instance.LoadLevelById(LevelBank.Instance.FindLevelId(l)).m_EqtLine.Print();
					Assert.Matches("^[^=]+=[^=]+$", equation);
					Assert.Contains("x", equation);
					Assert.NotNull(Resources.Load<TextAsset>(folder + "/Records/Ch" + (c + 1).ToString("00") + "-Lvl" + l));
				}
			}
			NoErrors();
		}

		// One level's recording (every one is replayed by ScPlayAllHelp's default run, EditorTests).
		[Fact]
		public void ShowSolutionReplaysTheRecordingToAWin()
		{
			Start();
			PlayLevel(1, "01");
			Assert.False(LevelFunc.IsWon());
			AskForTheSolution();
			GameHost.Wait(20);
			bool won = LevelFunc.IsWon();
			string line = LevelController.instance.GetEqtLine().Print();
			GameHost.Click(581, 506);  // "No" on the replay popup ends the showing
			Assert.True(won, line);
			NoErrors();
		}
	}
}
