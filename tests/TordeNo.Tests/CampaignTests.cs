/*
 * Checks that a new GameProgress opens only world 1 level 1, that beating it opens level 2 and
 * nothing further, and that a second levelBeated for the same level returns false.
 */
using TordeNo;
using Xunit;

namespace TordeNo.Tests
{
	public class CampaignTests
	{
		[Fact]
		public void aFreshSaveOpensOnlyTheFirstLevelAndBeatingOneOpensTheNext()
		{
			GameProgress progress = new GameProgress();
			Assert.False(progress.isLevelLocked(0, 0));
			Assert.True(progress.isLevelLocked(0, 1));
			Assert.True(progress.isLevelLocked(1, 0));

			Assert.True(progress.levelBeated(0, 0));
			Assert.False(progress.isLevelLocked(0, 1));
			Assert.True(progress.isLevelLocked(0, 2));
			Assert.False(progress.levelBeated(0, 0));
		}
	}
}
