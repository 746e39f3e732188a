using TalreLin.Host;
using Xunit;

namespace TalreLin.Tests
{
	public class StartTests : GameTest
	{
		[Fact]
		public void StartReachesIntroWithPlayButton()
		{
			Start();
			NoErrors();
			var screen = Screen();
			Assert.Contains("scenes: ProfileContext, Intro", screen);
			Assert.Contains("\"Play\"", screen);
		}
	}
}
