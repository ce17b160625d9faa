/*
 * Tests FabZat with the store plugin on and off. Initialize runs its callback either way, and
 * IsEnable follows com.valbezo.fabzat. With the plugin on, ShowStore's callback has already run by
 * the time it returns.
 */
using Xunit;

namespace Valbezo.Tests
{
	public class FabZatTests
	{
		[Fact]
		public void StoreOpensAndReportsBackWithThePlugin()
		{
			Config.Write("com.valbezo.fabzat=true");
			FabZat fabZat = new FabZat();
			bool initialized = false;
			bool closed = false;
			fabZat.Initialize(() => initialized = true);
			fabZat.ShowStore("Print your hero", () => closed = true);
			Assert.True(fabZat.IsEnable);
			Assert.True(initialized);
			Assert.True(closed);
		}

		[Fact]
		public void WithoutThePluginInitializeStillCallsBack()
		{
			Config.Write("com.valbezo.fabzat=false");
			FabZat fabZat = new FabZat();
			bool initialized = false;
			fabZat.Initialize(() => initialized = true);
			Assert.False(fabZat.IsEnable);
			Assert.True(initialized);
		}
	}
}
