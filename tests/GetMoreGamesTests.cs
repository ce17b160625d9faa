/*
 * Tests that GetMoreGames follows com.valbezo.getmoregames. The setting is read from
 * BuildConfig.txt on every call, so rewriting it in the middle of a test takes effect at once.
 */
using Xunit;

namespace Valbezo.Tests
{
	public class GetMoreGamesTests
	{
		[Fact]
		public void IsEnabledFollowsThePluginSetting()
		{
			Config.Write("com.valbezo.getmoregames=true");
			Assert.True(GetMoreGames.instance.IsEnabled());
			Config.Write("com.valbezo.getmoregames=false");
			Assert.False(GetMoreGames.instance.IsEnabled());
		}

		[Fact]
		public void DisplayGMGShowsTheListedGamesOnlyWithThePlugin()
		{
			int clicks = 0;
			// The static hook runs once for a DisplayGMG that shows games and not at all when the
			// plugin is off. It is reset to null at the end so other tests never see it.
			GetMoreGames.OnGetMoreGamesClicked = () => clicks++;
			Config.Write("com.valbezo.getmoregames=true");
			Assert.True(GetMoreGames.instance.DisplayGMG());
			Assert.Equal(1, clicks);

			Config.Write("com.valbezo.getmoregames=false");
			Assert.False(GetMoreGames.instance.DisplayGMG());
			Assert.Equal(1, clicks);
			GetMoreGames.OnGetMoreGamesClicked = null;
		}
	}
}
