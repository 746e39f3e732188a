using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.History;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Host;
using UnityEngine;
using Xunit;

namespace TalreLin.Tests
{
	/// <summary>The level tools of MathPlay: undo, restart, back, the intro tutorial and the equation history.</summary>
	public class PlayToolTests : GameTest
	{
		// Chapter 2, level 02 (x + 0 + 2 = 9, history on), loaded as the level menu does; then the 2 is dragged to the right.
		void PlayHistoryLevelAndMoveTheTwo()
		{
			Start();
			PlayLevel(1, "02");
			Assert.Equal("x+0+2=9", Line.Print());
			GameHost.Drag(Card(true, 2).x, Card(true, 2).y, 800, 450);
			GameHost.Wait(3);
			Assert.Equal("x+0=9+-2", Line.Print());
		}

		[Fact]
		public void UndoButtonBringsBackThePreviousEquation()
		{
			PlayHistoryLevelAndMoveTheTwo();
			Assert.Contains("[UndoBtnU]", Screen());
			GameHost.Click(928, 32);
			GameHost.Wait(3);
			Assert.Equal("x+0+2=9", Line.Print());
			Assert.Equal(0, LevelController.GetNbMove());
			Assert.DoesNotContain("[UndoBtnU]", Screen());
			NoErrors();
		}

		[Fact]
		public void RestartButtonGoesBackToTheFirstEquation()
		{
			PlayHistoryLevelAndMoveTheTwo();
			GameHost.Click(Card(true, 1).x, Card(true, 1).y);   // a second move: tap the 0
			GameHost.Wait(3);
			Assert.Equal("x=9+-2", Line.Print());
			GameHost.Click(992, 32);
			GameHost.Wait(3);
			Assert.Equal("x+0+2=9", Line.Print());
			Assert.Equal(0, LevelController.GetNbMove());
			NoErrors();
		}

		[Fact]
		public void HistoryKeepsThePreviousLine()
		{
			PlayHistoryLevelAndMoveTheTwo();
			Assert.Equal(new[] { "x+0+2=9", "x+0=9+-2" }, CardLineHistory.m_LEqtTile.Where(t => t.m_Eqt != null).Select(t => t.m_Eqt.Print()));
			Assert.Contains("[Tick64]", Screen());   // the new line checked against the previous one
			NoErrors();
		}

		// The back button of a history line (EquationTile.Draw) does these four steps; the drawer that shows it is not opened here.
		[Fact]
		public void PlayGoesOnAfterGoingBackToAHistoryLine()
		{
			PlayHistoryLevelAndMoveTheTwo();
			var tile = CardLineHistory.m_LEqtTile.First(t => t.m_Eqt != null);   // x+0+2=9
			var lines = LevelController.instance.m_EqtLineList.m_LEqtLine;
			lines[lines.Count - 1] = (CardLine)tile.m_Eqt.Clone();
			EquationTile.m_EqtIndex = tile.m_MyIndex + 1;
			CardLineHistory.ApplyUndo();
			CardLineHistory.m_ActuEqList = true;
			GameHost.Wait(1);
			GameHost.Click(Card(true, 1).x, Card(true, 1).y);   // tap the 0
			GameHost.Wait(3);
			GameHost.Drag(Card(true, 1).x, Card(true, 1).y, 800, 450);   // the 2 to the right
			GameHost.Wait(3);
			Assert.Equal("x=9+-2", Line.Print());
			NoErrors();
		}

		[Theory]
		[InlineData(false)]
		[InlineData(true)]
		public void BackButtonOrEscapeLeavesTheLevelForTheLevelMenu(bool escape)
		{
			PlayFirstTime();
			if (escape)
				GameHost.Key(KeyCode.Escape);
			else
				GameHost.Click(32, 32);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, ScMenuLevel", Screen());
			NoErrors();
		}

		// Chapter 10's level of the shipped bank (x + 0 = 5, tap the 0) won, then the win screen's play-next and the chapter win's next button.
		[Fact]
		public void WinningChapter10ShowsTheFinalVictoryAndUnlocksPractice()
		{
			Start();
			PlayLevel(9, "00");
			Assert.Equal("x+0=5", Line.Print());
			GameHost.Click(Card(true, 1).x, Card(true, 1).y);
			GameHost.Wait(6);
			GameHost.Click(512, 578);
			GameHost.Wait(3);
			Assert.Contains("\"Chapter 10 finished!\"", Screen());
			GameHost.Click(870, 576);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, ScVictoryAll", Screen());
			Assert.Contains("\"practiceUnlocked\":true", File.ReadAllText(Path.Combine(Data, "data", "profile_auto.json")).Replace("\\", ""));
			NoErrors();
		}

		// Level 00 has introTuto MthTutoChangeSide: a hand shows the 4 and drags it across; the player's move ends it.
		[Fact]
		public void TutorialHandShowsTheMoveUntilThePlayerMakesIt()
		{
			PlayFirstTime();
			string seen = "";
			for (int i = 0; i < 6; i++)
			{
				GameHost.Wait(0.5f);
				seen += Screen();
			}
			Assert.Contains("DrawTexture (x:690.00, y:274.64, width:64.00, height:64.00) [HandPoint]", seen);   // on the 4 (x 680)
			Assert.Contains("[HandDrag]", seen);
			GameHost.Drag(Card(false, 1).x, Card(false, 1).y, 200, 312);
			seen = "";
			for (int i = 0; i < 6; i++)
			{
				GameHost.Wait(0.5f);
				seen += Screen();
			}
			Assert.Equal("7+-4=x", Line.Print());
			Assert.DoesNotContain("[Hand", seen);
			NoErrors();
		}
	}

	/// <summary>Play jobs on levels of their own: the create-card tool.</summary>
	public class PlayLevelToolTests : LevelTest
	{
		// The tool bar shows when the level has a rule of the normal tool too (with CreateCard alone it is the only tool and no bar is drawn).
		[Fact]
		public void CreateCardToolMakesOneCardOfTheSelectedTerms()
		{
			Play("Key N2 N3", "N9", "ChangeSide CreateCard");
			Assert.Contains("[ToolCreateCardOff]", Screen());
			GameHost.Click(56, 651);   // the tool button
			GameHost.Wait(2);
			Tap("L1");
			Tap("L2");
			GameHost.Click(56, 651);   // the button again validates the selection
			GameHost.Wait(3);
			Assert.Equal("x+(2+3)=9", Board());
			Assert.IsType<CardElementComplex>(Assert.Single(LevelController.instance.m_CardGroupDeck.GetLCardDeck()));
			NoErrors();
		}

		// A tutorial with no hint to show gives back the rules it turned off (MthTutoNAAddNA on x + 3 = 5); one whose
		// deck is empty lets the level play (MthTutoDeckToBubble on 2x + 3x = 5).
		[Theory]
		[InlineData("Key N3", "ChangeSide", "MthTutoNAAddNA", "L1>R", "x=5+-3")]
		[InlineData("mult(N2;Key) mult(N3;Key)", "NXAddNX", "MthTutoDeckToBubble", "L0>L1", "(5*x)=5")]
		public void TutorialWithNothingToShowLetsTheLevelPlay(string left, string rules, string tutorial, string move, string after)
		{
			StartWithChapter(Level("00", left, "N5", rules, "", ",\"introTuto\":\"" + tutorial + "\""));
			PlayLevel(0, "00", 2);
			GameHost.Wait(3);
			Drag(move);
			Assert.Equal(after, Board());
			NoErrors();
		}

		// MthTutoDeckToDiv's marker shows under the 1·x; tapping the 1 away leaves no x in a product to mark.
		[Fact]
		public void DeckToDivTutorialMarkerGoesWhenTheXLeavesItsProduct()
		{
			StartWithChapter(Level("00", "mult(N1;Key) N2", "N5", "DeckToDiv Kill1", "N1", ",\"introTuto\":\"MthTutoDeckToDiv\""));
			PlayLevel(0, "00", 6);
			Assert.Contains("[gauffre]", Screen());
			Tap("L0.0");
			GameHost.Wait(3);
			Assert.Equal("x+2=5", Board());
			NoErrors();
			Assert.DoesNotContain("[gauffre]", Screen());
		}

		// The fourth level has no recording: show solution stops at once and the level stays as a restart leaves it.
		[Fact]
		public void ShowSolutionWithoutARecordingLeavesTheLevelPlayable()
		{
			StartWithChapter(Level("00", "Key N1", "N5"), Level("01", "Key N1", "N5"), Level("02", "Key N1", "N5"), Level("03", "Key N1", "N5"));
			PlayLevel(0, "03", 2);
			AskForTheSolution();
			GameHost.Wait(3);
			Assert.False(LevelController.instance.m_ReadMode);
			Assert.Contains("[RestartBtnU]", Screen());
			NoErrors();
		}

		// The editor's deck picker closed with no card picked hands ActionChangeDeck an empty deck.
		[Theory]
		[InlineData("N3")]
		[InlineData("")]
		public void ChangingToAnEmptyDeckEnds(string deck)
		{
			Play("Key N1", "N5", "ChangeSide", deck);
			ScPlayBase.m_CurrentScene.actionManager.Add(new ActionChangeDeck(new List<Card>()));
			GameHost.Wait(2);
			Assert.Empty(LevelController.instance.m_CardGroupDeck.GetLCardDeck());
			Assert.DoesNotContain(ScPlayBase.m_CurrentScene.actionManager.actions, a => a is ActionChangeDeck);
			NoErrors();
		}
	}
}
