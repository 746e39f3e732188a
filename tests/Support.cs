using System;
using System.IO;
using System.Linq;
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

		/// <summary>Engine-caught exceptions (Unity logs them and goes on); a job must end without one.</summary>
		protected static void NoErrors() => Assert.Equal("", string.Join("\n", EngineHost.Exceptions.Select(e => e.ToString())));

		public void Dispose()
		{
			EngineHost.Reset();
			try { Directory.Delete(Data, true); } catch (IOException) { }
		}
	}
}
