/*
 * Drives the game through the test host and checks app-wide behaviour on the intro: screen ratio
 * detection at start and after a resize, the system language and the L key choosing the texts, the
 * D key cycling the debug overlay, and the quit confirmation. Each test sends input, waits some
 * frames, asserts on the screen dump and ends with NoErrors.
 */
using System;
using TalreLin.Algebra.App;
using TalreLin.Host;
using UnityEngine;
using Xunit;

namespace TalreLin.Tests
{
	/// <summary>App-wide jobs on the intro: screen ratio, language, debug overlay, quit.</summary>
	public class AppTests : GameTest, IDisposable
	{
		/// <summary>
		/// Sets the static system language back to English before the base cleanup, since one test
		/// sets French and later tests would otherwise start in it.
		/// </summary>
		void IDisposable.Dispose()
		{
			EngineHost.SystemLanguage = SystemLanguage.English;
			Dispose();
		}

		[Fact]
		public void ScreenRatioIsDetectedAtStartAndOnEveryFrame()
		{
			GameHost.Start(Data, "Default", 1280, 720);
			GameHost.Wait(0.5f);
			Assert.Equal(ScreenManager.Ratio.W16H9, ScreenManager.ratio);
			Assert.Contains("(x:18.75, y:621.25, width:80.00, height:80.00) [btnOptions]", Screen());
			EngineHost.SetScreen(1024, 768);
			GameHost.Wait(0.1f);
			Assert.Equal(ScreenManager.Ratio.W4H3, ScreenManager.ratio);
			// At 1024x768 the same button shrinks from 80 to 64 pixels, so the layout follows a
			// ratio that changed after start.
			Assert.Contains("(x:15.00, y:689.00, width:64.00, height:64.00) [btnOptions]", Screen());
			NoErrors();
		}

		[Fact]
		public void SystemLanguageChoosesTheTexts()
		{
			EngineHost.SystemLanguage = SystemLanguage.French;
			Start();
			Assert.Contains("UIText \"Jouer\"", Screen());
			NoErrors();
		}

		[Fact]
		public void LKeySwitchesToTheNextLanguage()
		{
			Start();
			Assert.Contains("TextMesh \"Extras\"", Screen());
			GameHost.Key(KeyCode.L);
			GameHost.Wait(0.1f);
			Assert.Contains("TextMesh \"Bonus\"", Screen());
			NoErrors();
		}

		[Fact]
		public void DKeyCyclesTheDebugOverlay()
		{
			Start();
			GameHost.Key(KeyCode.D);
			Assert.Contains("\"Last Mouse events:\"", Screen());
			GameHost.Key(KeyCode.D);
			GameHost.Key(KeyCode.D);
			Assert.DoesNotContain("Last Mouse events:", Screen());
			Assert.Equal(DebugManager.ShowDebugStatus.Nothing, DebugManager.m_ShowDebug);
			NoErrors();
		}

		[Fact]
		public void QuitAsksFirstThenQuits()
		{
			Start();
			GameHost.Click(976, 720); // quit button
			Assert.Contains("\"Do you want to quit?\"", Screen());
			GameHost.Wait(0.3f);
			GameHost.Key(KeyCode.Escape); // no
			Assert.DoesNotContain("quit?", Screen());
			// A second Escape on the intro asks again; QuitRequested stays false until Return
			// answers yes.
			GameHost.Key(KeyCode.Escape); // back on the intro asks again
			GameHost.Wait(0.3f);
			Assert.False(EngineHost.QuitRequested);
			GameHost.Key(KeyCode.Return); // yes
			Assert.True(EngineHost.QuitRequested);
			NoErrors();
		}
	}
}
