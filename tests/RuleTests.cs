/*
 * Builds levels from short card strings, writes them as chapter 1 of a copied resources folder and
 * starts the game on it. RuleTests then checks the card decoder, the verification of a player's
 * line, the win rule and single rules by tapping and dragging cards. LevelTest turns each level's
 * sides, deck and rules into the level JSON and points EngineHost.ResourcesRoot at the copy until
 * Dispose puts it back. Cards are named by paths such as "L0.1" and found on screen from their
 * drawn rectangles, so moves do not rest on fixed coordinates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Actions.ActionMisc;
using TalreLin.Algebra.Core.EquationDecoder;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Equations.Verification;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Rules;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Host;
using UnityEngine;
using Xunit;

namespace TalreLin.Tests
{
	/// <summary>Plays levels of its own: chapter 1 of a copy of the game data is made of the levels given.</summary>
	public abstract class LevelTest : GameTest, IDisposable
	{
		/// <summary>
		/// Read at construction, so Dispose can restore it and every copy is taken from the shipped
		/// tree, not from a test's copy.
		/// </summary>
		readonly string savedRoot = EngineHost.ResourcesRoot;

		/// <summary>A level in the game's format: sides and deck are card strings separated by spaces, rules "Name" or "Name:config".</summary>
		protected static string Level(string id, string left, string right, string rules = "", string deck = "", string extra = "")
		{
			// Splitting drops empty entries, so "" gives [] and repeated spaces add no item; item
			// gets each part with its index.
			string List(string s, Func<string, int, string> item) => "[" + string.Join(",", s.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(item)) + "]";
			// Left terms sit at x = 100 + 110·i and right terms from 600, all at y 280; "Key N3"
			// puts Key at 100 and N3 at 210. A rule without ':' gets config "auto". extra goes
			// straight before the closing braces, so it must begin with a comma.
			return "{\"levelId\":\"" + id + "\",\"config\":{\"expressionLeft\":" + List(left, (e, i) => "{\"elt\":\"" + e + "\",\"position\":[" + (100 + 110 * i) + ",280]}")
				+ ",\"expressionRight\":" + List(right, (e, i) => "{\"elt\":\"" + e + "\",\"position\":[" + (600 + 110 * i) + ",280]}")
				+ ",\"deck\":" + List(deck, (d, i) => "\"" + d + "\"")
				+ ",\"rules\":" + List(rules, (r, i) => "{\"name\":\"" + r.Split(':')[0] + "\",\"config\":\"" + (r.Contains(':') ? r.Split(':')[1] : "auto") + "\"}")
				+ ",\"preferedCardType\":\"pokemon\",\"displayRemainingMoves\":false,\"formatInLine\":true,\"drawXParticles\":false,\"drawFxBox\":false,\"radar\":false"
				+ ",\"bestCount\":1,\"bestSolution\":[\"N1\"],\"backgroundImage\":\"\"" + extra + "}}";
		}

		/// <summary>Starts the game with chapter 1 made of these levels.</summary>
		protected void StartWithChapter(params string[] levels)
		{
			var root = Path.Combine(Data, "Resources");
			// File.Copy is called without overwrite and throws on an existing file, so this runs
			// once per test instance.
			foreach (var file in Directory.GetFiles(savedRoot, "*", SearchOption.AllDirectories))
			{
				var to = Path.Combine(root, Path.GetRelativePath(savedRoot, file));
				Directory.CreateDirectory(Path.GetDirectoryName(to));
				File.Copy(file, to);
			}
			// Overwrites the copied chapter 1 with the given levels in their given order; each
			// level's id comes from its own text.
			File.WriteAllText(Path.Combine(root, "LevelDB2", "Chapter01.json"), "{\"levels\":[" + string.Join(",", levels) + "]}");
			// The root has to change before Start so the game's loaders read the copy.
			EngineHost.ResourcesRoot = root;
			Start();
			ScMenuChap.StartChapter_LL(0);
		}

		/// <summary>Starts one level and plays it as the level menu does.</summary>
		protected void Play(string left, string right, string rules = "", string deck = "")
		{
			StartWithChapter(Level("00", left, right, rules, deck));
			PlayLevel(0, "00", 2);
		}

		protected static string Board() => LevelController.instance.GetEqtLine().Print();

		/// <summary>A card by path: D (deck), L or R (side), then term indexes, e.g. "L1", "R0.1", "D0".</summary>
		protected static Card CardAt(string path)
		{
			var line = LevelController.instance.GetEqtLine();
			// The first letter chooses the deck, the left side, or otherwise the right side.
			Card card = path[0] == 'D' ? LevelController.instance.m_CardGroupDeck : path[0] == 'L' ? line.m_LeftSide : line.m_RightSide;
			// Each dot-separated index steps into the current card's group, so every card but the
			// last on the path must be a CardGroup. A bare "L" fails on int.Parse of the empty
			// index; Spot handles "L" and "R" itself.
			foreach (var i in path.Substring(1).Split('.'))
				card = ((CardGroup)card).m_LEqtGroupElt[int.Parse(i)].m_Value;
			return card;
		}

		/// <summary>A card's centre, or an empty spot of a side for "L"/"R".</summary>
		protected static Vector2 Spot(string where) => where == "L" ? new Vector2(200, 450) : where == "R" ? new Vector2(800, 450) : CardAt(where).GetVisibleCardRect().center;

		protected static void Tap(string where)
		{
			var p = Spot(where);
			GameHost.Click(p.x, p.y);
			GameHost.Wait(2);
		}

		/// <summary>Drags, e.g. "L1>R" or "D0>L".</summary>
		protected static void Drag(string move)
		{
			// "D0>L" drags deck card 0 to the left side's empty spot at (200, 450).
			Vector2 a = Spot(move.Split('>')[0]), b = Spot(move.Split('>')[1]);
			GameHost.Drag(a.x, a.y, b.x, b.y);
			GameHost.Wait(2);
		}

		/// <summary>
		/// Because LevelTest lists IDisposable again, the interface call reaches this method, which
		/// restores the root before the base deletes the data folder.
		/// </summary>
		public new void Dispose()
		{
			EngineHost.ResourcesRoot = savedRoot;
			base.Dispose();
		}
	}

	public class RuleTests : LevelTest
	{
		[Theory]
		[InlineData("N5", "5", true)]
		[InlineData("-N5", "-5", true)]
		[InlineData("-add(N1;Key)", "(1+x)", false)]
		[InlineData("div(N6;N2)", "(6/2)", true)]
		[InlineData("C11L", "", true)]
		[InlineData("add(N1;Key", "", true)]
		public void DecoderReadsLevelCardStrings(string text, string card, bool positive)
		{
			Start();
			// The flag starts as the opposite of the expected sign, so the check proves Decode set
			// it. For "-add(N1;Key)" the card prints "(1+x)" and the flag comes back false. Text
			// that does not decode, such as "C11L", prints "".
			bool isPositive = !positive;
			Assert.Equal(card, CardDecoder.Decode(ref isPositive, text).Print());
			Assert.Equal(positive, isPositive);
		}

		static CardLine Line(string equation)
		{
			// "Key N3=N5" gives the sides "Key N3" and "N5". The line is built by the game's own
			// loader from Level's JSON and then cloned.
			var sides = equation.Split('=');
			var level = (IDictionary<string, object>)Json.Deserialize(Level("00", sides[0], sides[1]));
			return (CardLine)LevelPrototype.BuildFromJson((IDictionary<string, object>)level["config"], "Chapter01", "00", true).m_EqtLine.Clone();
		}

		[Theory]
		[InlineData("Key N3=N5", "Key=N2", true, 0, 0)]
		[InlineData("Key N3=N5", "Key=N8", false, 0, 0)]
		[InlineData("Key N3=N5", "Key N3=N5 N1", false, 1, 0)]
		[InlineData("Key N3=N5", "Key=N5", false, 0, 1)]
		[InlineData("Key N3=N5", "Key -N3=N5", false, 1, 0)]
		[InlineData("Key N3=N5", "Key=N5 N3", false, 1, 0)]
		[InlineData("Key N3 N4=N5", "Key -N3 -N4=N5", false, 0, 0)]
		[InlineData("mult(N3;add(mult(N2;Key);Key;N1))=N10", "mult(N3;add(mult(N3;Key);N1))=N10", true, 0, 0)]
		public void VerificationMarksASingleMistake(string source, string player, bool same, int marked, int markedInHistory)
		{
			Start();
			var verification = new VerificationManager();
			// For "Key N3=N5" against "Key=N5", the values differ and the one mark falls in the
			// history list, not on the line.
			Assert.Equal(same, verification.ProcessVerif(Line(source), Line(player)) == TalreLin.Algebra.Core.Equations.Card.ComparedAbsoluteValue.SameValue);
			Assert.Equal(marked, verification.m_LErrorRect.Count);
			Assert.Equal(markedInHistory, verification.m_LErrorRectInHist.Count);
		}

		[Theory]
		[InlineData("Key", "N5", true)]
		[InlineData("N5", "Key", true)]
		[InlineData("-Key", "N5", false)]
		[InlineData("mult(N1;Key)", "N5", false)]
		[InlineData("Key", "Key N5", false)]
		public void WinNeedsOnePositiveXAloneOnASide(string left, string right, bool won)
		{
			Play(left, right);
			// A level counts as won once the scene's state has left Play right after loading, with
			// no move made.
			Assert.Equal(won, ((ScPlayHelp)ScPlayBase.m_CurrentScene).m_State != ScPlayHelp.State.Play);
			NoErrors();
		}

		[Theory]
		[InlineData("mult(N2;Key) N3", "L0.0>R", "3=5+(-2*x)")]
		[InlineData("Key N0", "L1>R", "x+0=5")]
		public void ChangeSideMovesAWholeTermButNeverAZero(string left, string move, string after)
		{
			Play(left, "N5", "ChangeSide");
			// In the first case, the 2 is dragged out of 2·x and the whole product crosses as
			// -2·x. In the second, the 0 stays where it is.
			Drag(move);
			Assert.Equal(after, Board());
			NoErrors();
		}

		[Theory]
		[InlineData("Key N3 -N5", "NAddN", "x+-2=1")]
		[InlineData("Key N60 N50", "NAddN", "x+60+50=1")]
		[InlineData("Key N3 N4", "NaddNToN", "x+7=1")]
		public void NAddNAddsTwoNumbersOfOneSumUnder100(string left, string rule, string after)
		{
			Play(left, "N1", rule);
			// "L1>L2" drops the second left term on the third: 3 + -5 gives -2, but 60 + 50 = 110
			// is refused.
			Drag("L1>L2");
			Assert.Equal(after, Board());
		}

		[Theory]
		[InlineData("mult(N0;N2) Key N1", "N5", "Kill0", "L0.0", "x+1=5")]
		[InlineData("mult(N0;Key) N1", "N5", "Kill0", "L0.0", "(0*x)+1=5")]
		[InlineData("Key N1", "N0", "Kill0", "R0", "x+1=0")]
		[InlineData("Key N0", "N5", "", "L1", "x+0=5")]
		public void Kill0RemovesAZeroUnlessItTakesTheLastXOrEmptiesASide(string left, string right, string rules, string tap, string after)
		{
			Play(left, right, rules);
			// The last case has no rule, so the tapped 0 stays. A product's 0 goes only when the
			// other factor is not the x.
			Tap(tap);
			Assert.Equal(after, Board());
			NoErrors();
		}

		[Theory]
		[InlineData("mult(Key;N1) N2", "L0.1", "x+2=5")]
		[InlineData("div(Key;N1) N2", "L0.1", "x+2=5")]
		[InlineData("div(N1;Key) N2", "L0.0", "(1/x)+2=5")]
		public void Kill1RemovesAOneThatIsNotTheOnlyNumerator(string left, string tap, string after)
		{
			Play(left, "N5", "Kill1");
			// A 1 in a product or under the bar goes; the 1 over x stays.
			Tap(tap);
			Assert.Equal(after, Board());
		}

		[Theory]
		[InlineData("L0.2>L0.0", "(1*x)=5")]
		[InlineData("L0.0>L0.2", "((3*x)/3)=5")]
		public void XDivXCancelsAFactorDraggedFromBelowTheBar(string move, string after)
		{
			Play("div(mult(N3;Key);N3)", "N5", "XDivX");
			// Dragging the lower 3 onto the upper one cancels it, leaving 1·x; dragging the other
			// way changes nothing.
			Drag(move);
			Assert.Equal(after, Board());
		}

		[Theory]
		[InlineData("DeckToAdd", "D0>L", "x+1+3=6+3")]
		[InlineData("DeckToAdd:notauto", "D0>L D0>L", "x+1+3=6")]
		[InlineData("DeckToAdd:notauto", "D0>L D0>R", "x+1+3=6+3")]
		public void DeckToAddMirrorsOnTheOtherSideOnlyWhenGuided(string rule, string moves, string after)
		{
			Play("Key N1", "N6", rule, "N3");
			// Moves are run in order; "auto" mirrors the deck 3 on the right, while "notauto"
			// leaves the player to place it.
			foreach (var move in moves.Split(' '))
				Drag(move);
			Assert.Equal(after, Board());
			NoErrors();
		}

		[Theory]
		[InlineData(0.5f, "x+1=(2*3)")]
		[InlineData(1.5f, "x+1=6")]
		public void TwoMissedTapsWithinASecondMakeADoubleTap(float pause, string after)
		{
			Play("Key N1", "N6", "SplitN");
			// Both clicks hit the 6 on the right. Within 0.5 s it splits into (2*3); 1.5 s apart
			// it stays 6.
			var p = Spot("R0");
			GameHost.Click(p.x, p.y);
			GameHost.Wait(pause);
			GameHost.Click(p.x, p.y);
			GameHost.Wait(2);
			Assert.Equal(after, Board());
		}
	}
}
