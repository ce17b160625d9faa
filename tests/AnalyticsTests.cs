/*
 * Checks that, with analytics and internal analytics on, each logged event is kept as one string
 * in call order. The string is the name, then ", key=value" for each pair; an empty dictionary
 * leaves only the name.
 */
using System.Collections.Generic;
using Xunit;

namespace Valbezo.Tests
{
	public class AnalyticsTests
	{
		[Fact]
		public void InternalEventsAreKeptInCallOrder()
		{
			Config.Write("com.valbezo.analytics=true", "com.valbezo.internalanalytics=true");
			Analytics.instance.LogEvent("levelEnd", new Dictionary<string, string> { { "score", "10" }, { "time", "42" } });
			Analytics.instance.LogEvent("shop", new Dictionary<string, string>());
			Assert.Equal(new[] { "levelEnd, score=10, time=42", "shop" },
				Analytics.instance.InternalEvents.ConvertAll(e => e.Value));
		}
	}
}
