using System.IO;
using TalreLin.Algebra.App;
using TalreLin.Algebra.Core.Equations;
using TalreLin.Algebra.Core.Levels;
using TalreLin.Algebra.Menus.Intro;
using TalreLin.Algebra.Menus.Levels;
using TalreLin.Host;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace TalreLin.Tests
{
	public class PlayToolTests : GameTest
	{
		readonly ITestOutputHelper o;
		public PlayToolTests(ITestOutputHelper o) { this.o = o; }
		static CardLine Line => LevelController.instance.GetEqtLine();
		static Vector2 Card(bool left, int i) => (left ? Line.m_LeftSide : Line.m_RightSide).Get(i).m_WG2.center;

		void PlayFirstTime()
		{
			Start();
			GameHost.Click(512, 450);
			GameHost.Wait(10);
			GameHost.Click(870, 614);
			GameHost.Wait(3);
			Assert.Contains("scenes: ProfileContext, MathPlay", Screen());
		}

		[Fact]
		public void Probe()
		{
			PlayFirstTime();
			o.WriteLine(Screen());
			o.WriteLine(Line.Print());
			GameHost.Drag(Card(false, 1).x, Card(false, 1).y, 200, 312);
			GameHost.Wait(3);
			o.WriteLine(Line.Print());
			o.WriteLine(Screen());
		}
	}
}
