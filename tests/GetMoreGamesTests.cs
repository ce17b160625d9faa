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
	}
}
