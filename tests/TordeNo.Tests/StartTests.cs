/*
 * Checks that start-up ends on the main menu and counts exactly one session.
 */
using Xunit;

namespace TordeNo.Tests
{
	public partial class GameJobs
	{
		[Fact]
		public void J01_startLoadsToTheMainMenuAndCountsTheSession()
		{
			Assert.Equal(1, game.onGame(() => g.cfg.sessions));
			Assert.IsType<Menu.MenuMain>(game.onGame(() => g.menuManager.getCurrentMenu()));
		}
	}
}
