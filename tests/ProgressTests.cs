/*
 * Checks that progress survives a restart of the game and that level statistics reach the
 * statistics services. The first test plays a practice level through the Extras menus and restarts
 * in the same data folder. It then reads the stars back from the profile's ProgressionManager and
 * checks that Play still opens the intro cut-scene. The second test reaches the
 * GamingStatsManager's composite service by reflection, adds a recording service to its empty
 * component list and checks that a level start is reported.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TalreLin.Algebra.Analytics;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Core.Progression;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Algebra.Utilities;
using TalreLin.Host;
using UnityEngine;
using Xunit;
using Zenject;

namespace TalreLin.Tests
{
	/// <summary>Progress kept from one start to the next; statistics of play.</summary>
	public class ProgressTests : GameTest
	{
		// A practice win is kept under the practice bundle, the main chapters keep their own stars.
		[Fact]
		public void APracticeWinLeavesTheMainChaptersUntouched()
		{
			Start();
			// The clicks walk the Intro's Extras and Practice menus down to the first level line
			// of the first practice chapter.
			GameHost.Click(920, 77);   // Extras
			GameHost.Wait(0.5f);
			GameHost.Click(512, 384);  // Practice
			GameHost.Wait(1);
			GameHost.Click(300, 170);  // Practice 1
			GameHost.Wait(1);
			GameHost.Click(500, 270);  // level line 1: x + -2 = 5
			GameHost.Wait(3);
			GameHost.Drag(422, 313, 598, 309);
			GameHost.Wait(6);
			Assert.Contains("\"Yum!\"", Screen());
			GameHost.Key(KeyCode.Escape);   // the practice level menu, with the practice stars
			GameHost.Wait(3);
			Assert.Contains("Stars [3Etoiles]", Screen());
			// Start again on the same Data folder, so the profile written by the win is the one
			// read back.
			Start();
			var progression = CommandTests.ProfileContainer.Resolve<ProgressionManager>().Progression;
			Assert.Equal(3, progression.GetOrCreateBundle("Practice").GetOrCreateChapter(0).GetOrCreateLevel("00").stars);
			// Chapter 0 of the main bundle still has zero stars, so the practice win was not
			// counted there.
			Assert.Equal(0, progression.GetOrCreateBundle("AppDB2").GetOrCreateChapter(0).Stars);
			// Play still opens the cut-scene as on a first start, since no main level counts as
			// won.
			GameHost.Click(512, 450);   // Play
			GameHost.Wait(1);
			Assert.Contains("scenes: ProfileContext, IntroLevel1", Screen());
			NoErrors();
		}

		[Fact]
		public void LevelStatisticsGoThroughTheCompositeServiceOnly()
		{
			Start();
			var stats = ProjectContext.Instance.Container.Resolve<GamingStatsManager>();
			// Field reads private instance fields by name; if a name does not match, GetField
			// returns null and GetValue throws.
			var composite = (CompositeStatisticsService)Field(stats, "service");
			var components = (IList)Field(composite, "components");
			// Outside the editor no statistics service is bound: the composite passes the events to nobody.
			Assert.Empty(components);
			var recorder = new Recorder();
			// The recorder is added to the composite's own list, so every event it forwards from
			// here on reaches Calls.
			components.Add(recorder);

			PlayLevel(0, "00", 2);
			// Calls is a list, so this needs one entry equal to the whole text; with the trailing
			// space, that means the start metric was sent with an empty group.
			Assert.Contains("custom Level:AppDB2/" + LevelController.instance.levelPrototype.FullLevelName() + ":Start ", recorder.Calls);
		}

		static object Field(object target, string name) => target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

		/// <summary>
		/// Each method appends one tagged line to Calls, so a test can see which events arrived and
		/// in what order; Initialize records nothing.
		/// </summary>
		class Recorder : IStatisticService
		{
			public readonly List<string> Calls = new List<string>();
			public void Initialize() { }
			public void NotifyGamePlay() => Calls.Add("play");
			public void NotifyGameQuit() => Calls.Add("quit");
			public void NotifyCustomMetric(string metric, string group, bool unique) => Calls.Add("custom " + metric + " " + group);
			/// <summary>
			/// Both NotifyCustomMetric overloads write the same text, so the unique flag cannot be
			/// told apart in Calls.
			/// </summary>
			public void NotifyCustomMetric(string metric, string group) => Calls.Add("custom " + metric + " " + group);
			public void NotifyCustomMetricValue(string metric, string group, float value) => Calls.Add("value " + metric + " " + group + " " + value);
			public void NotifyBuyEvent(string currency, int amount, string itemId) => Calls.Add("buy " + itemId);
			public void NotifyLevelCounterMetric(string metric, string levelId, bool unique) => Calls.Add("counter " + metric + " " + levelId);
			public void NotifyLevelAverageMetric(string metric, string levelId, int value, bool unique) => Calls.Add("average " + metric + " " + levelId + " " + value);
			public void NotifyLevelRangedMetric(string metric, string levelId, int value, bool unique) => Calls.Add("range " + metric + " " + levelId + " " + value);
			public void NotifyLevelAverageAndRangedMetric(string metric, string levelId, int value, bool unique) => Calls.Add("avg+range " + metric + " " + levelId + " " + value);
		}
	}
}
