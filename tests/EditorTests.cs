using System;
using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Audio;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Player;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Menus.Tests;
using TalreLin.Algebra.Utilities;
using TalreLin.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>
	/// The level editor and the developer tools. Application.dataPath is put in the test's data folder, with
	/// the developer's folders beside it (Target, Target/Records, Data/Target), since their outputs go there. Before and
	/// after, the statics these tools change are as a fresh start of the program has them.
	/// </summary>
	public class EditorTests : GameTest, IDisposable
	{
		readonly string dataPath = EngineHost.DataPath;
		static string Dev(string path) => Path.GetFullPath(Path.Combine(FileUtility.GetExternDataPath(), path));
		static string Chapter => Dev("../Target/ChaptersData/Chapter01");

		public EditorTests()
		{
			EngineHost.DataPath = Path.Combine(Data, "Assets");
			Directory.CreateDirectory(Dev("../Target/Records"));
			Directory.CreateDirectory(Dev("Target"));
		}

		void IDisposable.Dispose()
		{
			Dispose();
			EngineHost.DataPath = dataPath;
		}

		// Runs the frames of the given seconds and returns what the game logged meanwhile.
		static string Log(float seconds)
		{
			var log = new StringWriter();
			var console = Console.Out;
			Console.SetOut(log);
			try { GameHost.Wait(seconds); }
			finally { Console.SetOut(console); }
			return log.ToString();
		}

		// A developer driver as it is placed in the start scene (the Intro) and kept across loads.
		static T AddToIntro<T>() where T : Component =>
			ProjectContext.Instance.Container.Resolve<SceneContextRegistry>().GetSceneContextForScene("Intro").Container.InstantiateComponentOnNewGameObject<T>();

		// Clicks the IMGUI control drawn with this text (or texture) in the last frame.
		static void Press(string what)
		{
			var control = GUI.Drawn.FindLast(d => d.Text == what || d.TextureName == what);
			Assert.True(control != null, what + " is not on the screen:\n" + GameHost.ScreenText());
			GameHost.Click(control.Rect.center.x, control.Rect.center.y);
			GameHost.Wait(0.5f);
		}

		static void Drag(Vector2 from, float x, float y)
		{
			GameHost.Drag(from.x, from.y, x, y);
			GameHost.Wait(3);
		}

		// The editor as the chapter scene (ScCreateChapter, no class in the checkout) opens it: editor level type,
		// the chapter folder being edited; a new level (0 + x = 0), a d from the full deck, every rule on.
		void OpenEditorAndBuild()
		{
			Start();
			LevelTypeUtility.levelType = LevelTypeUtility.LevelType.Editor;
			ScPlayEditor2.m_CurrentChapter = ScCreateLvl.m_DataChapterPath = Directory.CreateDirectory(Chapter).FullName;
			IntroMenu.instance.LoadScene("MathPlay");
			GameHost.Wait(3);
			Press("Nouveau");
			Press("0+x=0");
			Press("btnCartes");
			Press("Toute");
			GameHost.Click(500, 300);   // closes the deck panel
			Drag(GUI.Drawn.FindLast(d => d.TextureName == "C4").Rect.center, 100, 300);
			Press("btnRegle");
			var all = GUI.Drawn[GUI.Drawn.FindIndex(d => d.Text == "AllRules") - 1].Rect.center;   // its tick box
			GameHost.Click(all.x, all.y);
			GameHost.Click(900, 300);   // closes the rules panel
			Assert.Equal("0+x+d=0", Line.Print());
		}

		// Plays the edited level in the test mode: the d to the right side, then a tap on the 0 beside the x.
		static void PlayTest()
		{
			Press("Tester");
			Assert.Equal(ScPlayEditor2.EditorMode.PlayTest, ScPlayEditor2.m_EditorMode);
			Drag(Line.m_LeftSide.Get(2).m_WG2.center, 700, 300);
			GameHost.Click(Line.m_LeftSide.Get(0).m_WG2.center.x, Line.m_LeftSide.Get(0).m_WG2.center.y);
			GameHost.Wait(3);
			Assert.Equal("x=0+-d", Line.Print());
			Assert.True(LevelFunc.IsWon());
		}

		[Fact]
		public void EditorBuildsAnEquationPlaysItAndSavesTheChapter()
		{
			OpenEditorAndBuild();
			PlayTest();
			Press("Retour Editor");
			Press("Sauvegarder");
			string levels = File.ReadAllText(Path.Combine(Chapter, "Levels.txt"));
			Assert.Contains("\"elt\": \"C4\"", levels);
			Assert.Contains("\"bestCount\": 2", levels);   // the moves of the test play
			Assert.Contains("\"-C4\"", levels);            // its solution: x = -d
			Assert.True(File.Exists(Path.Combine(Chapter, "MenuLevel.txt")));
			NoErrors();
		}

		[Fact]
		public void RecordedTestPlayIsSavedAndReplaysToTheSameEquation()
		{
			OpenEditorAndBuild();
			Press("Record Test");
			PlayTest();
			Press("Retour Editor");   // stops and saves the recording
			Assert.True(File.Exists(Dev("../Target/Records/ChChapter01-Lvl0.txt")));
			Press("Tester");
			Assert.Equal("0+x+d=0", Line.Print());
			Press("Play Solution");
			GameHost.Wait(10);
			Assert.Equal("x=0+-d", Line.Print());
			Assert.True(LevelFunc.IsWon());
			NoErrors();
		}

		// ScTest, in a developer scene no code names (the host names it after the class): the solver on every level.
		[Fact]
		public void ScTestSolvesEveryLevelAndWritesTheReport()
		{
			Start();
			IntroMenu.instance.LoadScene("ScTest");
			GameHost.Wait(3);
			Assert.Contains("Chapitre 1 Resultat -> 100% TRUE", Screen());
			string csv = File.ReadAllText(Dev("Target/Test.csv"));
			Assert.Contains("ID-> 00;7=x+4;(3);(3);TRUE;", csv);
			Assert.Contains("Result;--;--;--;100% TRUE", csv);
			NoErrors();
		}

		[Fact]
		public void ScTest2PlaysTheRecordedSolutionsOfAChapterAndExportsTheResults()
		{
			Start();
			IntroMenu.instance.LoadScene("ScTest2");
			GameHost.Wait(2);
			Press("Chapter 1");
			Press("Start");
			GameHost.Wait(40);
			Assert.Contains("scenes: ProfileContext, ScTest2", Screen());
			Assert.Contains("\"Chapter 1 - lvl 1 :TRUE\"", Screen());
			Press("Export");
			string xml = File.ReadAllText(Dev("../Target/SolutionTest.xml"));
			Assert.Contains("<string>Chapter 1 - lvl 0 :TRUE</string>", xml);
			Assert.Contains("<string>Chapter 1 - lvl 1 :TRUE</string>", xml);
			NoErrors();
		}

		// The default sequence (its ScProfile3 has no class, so that step loads nothing): every chapter's recorded
		// solutions replayed in a row, each replay releasing the input; it ends with its report.
		[Fact]
		public void PlayAllHelpPlaysEveryLevelsRecordedSolution()
		{
			Start();
			AddToIntro<ScPlayAllHelp>();
			string log = "";
			for (int minute = 0; minute < 30 && !log.Contains("PlayHelp: no error") && !log.Contains("PlayHelp: please"); minute++)
				log += Log(60);
			Assert.Contains("PlayHelp: no error found", log);
			Assert.DoesNotContain("ERROR", log);
			Assert.Equal(9, ChapterManager.instance.currentChapterId);   // through the last of the ten chapters
			NoErrors();
		}

		// The practice sequence (m_PlayPracticeLevel).
		[Fact]
		public void PlayAllHelpPlaysEveryPracticeLevelsRecordedSolution()
		{
			Start();
			AddToIntro<ScPlayAllHelp>().m_PlayPracticeLevel = true;
			string log = Log(40);
			Assert.Contains("PlayHelp: no error found", log);
			Assert.DoesNotContain("ERROR", log);
			NoErrors();
		}

		// Its files go under target/Screenshots of the working folder, here the test's data folder.
		[Fact]
		public void ScreenShotManagerToursTheScreensAndEveryLevel()
		{
			Start();
			var working = Environment.CurrentDirectory;
			Environment.CurrentDirectory = Data;
			string log;
			try
			{
				AddToIntro<ScreenShotManager>();
				log = Log(40);
			}
			finally { Environment.CurrentDirectory = working; }
			foreach (var shot in new[] { "Intro", "ScOption", "ScMenuChap", "C01L01", "C01L03", "C02L03", "ScAbout" })
				Assert.Contains("target/Screenshots/English/" + shot + ".png", log);
			Assert.True(Directory.Exists(Path.Combine(Data, "target/Screenshots/English")));
			Assert.Contains("scenes: ProfileContext, ScAbout", Screen());
			NoErrors();
		}
	}
}
