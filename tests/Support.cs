using System;
using System.IO;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalreLin.Tests
{
	/// <summary>Starts the game through the host in a fresh data folder.</summary>
	public abstract class GameTest : IDisposable
	{
		protected readonly string Data = Path.Combine(Path.GetTempPath(), "talrelin-tests", Guid.NewGuid().ToString("N"));

		protected void Start(string layer = "Default")
		{
			GameHost.Start(Data, layer);
			GameHost.Wait(0.5f);
		}

		protected static string Screen() => GameHost.ScreenText();

		protected static CardLine Line => LevelController.instance.GetEqtLine();

		// Centre of a board card (the standard space is the screen at 1024x768); i = term of the side, as written.
		protected static Vector2 Card(bool left, int i) => (left ? Line.m_LeftSide : Line.m_RightSide).Get(i).m_WG2.center;

		// First Play: the intro cut-scene runs (its skip button shows after ~9 s), then the first level of chapter 1 loads.
		protected void PlayFirstTime()
		{
			Start();
			GameHost.Click(512, 450);
			GameHost.Wait(2);
			Assert.Contains("scenes: ProfileContext, IntroLevel1", Screen());
			GameHost.Wait(8);
			Assert.Contains("[BtnSuivant]", Screen());
			GameHost.Click(870, 614);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, MathPlay", Screen());
			Assert.Equal("00", LevelController.instance.levelPrototype.m_LevelId);
		}

		// In a level: restart, which offers the solution button, then show the solution and OK on its popup.
		protected static void AskForTheSolution()
		{
			GameHost.Click(992, 32);
			GameHost.Wait(2);
			GameHost.Click(832, 20);
			GameHost.Wait(1);
			GameHost.Click(512, 394);
		}

		/// <summary>Loads a level of a chapter into MathPlay as the level menus do.</summary>
		protected static void PlayLevel(int chapter, string level, float seconds = 3)
		{
			ScMenuChap.StartChapter_LL(chapter);
			ProfileContext.Instance.LevelToLoad = level;
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Game;
			IntroMenu.instance.LoadScene("MathPlay");
			GameHost.Wait(seconds);
		}

		/// <summary>Engine-caught exceptions (Unity logs them and goes on); a job must end without one.</summary>
		protected static void NoErrors() => Assert.Equal("", string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())));

		public void Dispose()
		{
			EngineHost.Reset();
			try { Directory.Delete(Data, true); } catch (IOException) { }
		}
	}
}
