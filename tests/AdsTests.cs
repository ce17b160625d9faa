/*
 * xUnit tests that drive Ads with the fake ads plugin through the settings and save files beside
 * the library. Prepare rewrites BuildConfig.txt with the plugin on plus each test's lines, passes
 * the age gate and deletes the save, so no earlier setting or stored flag carries over. Start
 * builds a fresh Ads, while StartsEnabled reuses the singleton. Interstitials are closed through
 * KeyboardNavigation, as a player's back key would close them.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;

namespace Valbezo.Tests
{
	public class AdsTests
	{
		const ERewardedAdsType ANY = ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY;
		const ERewardedAdsType VIDEO = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
		const ERewardedAdsType WALL = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;

		/// <summary>
		/// Writes the fake ads plugin and these settings, passes the age gate and clears the save.
		/// </summary>
		static void Prepare(params string[] settings)
		{
			List<string> lines = new List<string> { "com.valbezo.fakeads=true" };
			lines.AddRange(settings);
			Config.Write(lines.ToArray());
			LegalTermsSystem.Instance.AgeCriteriaMet = true;
			// Without this, a removed-ads choice stored by an earlier test would keep later
			// start-ups disabled.
			File.Delete(Config.PathBesideLibrary("UserSettings.txt"));
		}

		static Ads Start(params string[] settings)
		{
			Prepare(settings);
			// A fresh object keeps banner, interstitial and offer state apart from other tests.
			Ads ads = new Ads();
			ads.InitAllAds();
			return ads;
		}

		static bool StartsEnabled(params string[] settings)
		{
			Prepare(settings);
			// Uses the singleton, so the first assert runs on its first start-up.
			Ads.Instance.InitAllAds();
			return Ads.IsEnable;
		}

		[Fact]
		public void StartUpEnablesAdsUnlessSomethingDisablesThem()
		{
			// First, while the singleton has no provider yet: nothing else hands it one.
			Assert.False(StartsEnabled("com.valbezo.fakeads=false"));
			Assert.True(StartsEnabled());
			// Each of these settings keeps ads off even with the plugin on.
			Assert.False(StartsEnabled("valbezo.ads.disable=true"));
			Assert.False(StartsEnabled("valbezo.application.type=premium"));

			Prepare();
			LegalTermsSystem.Instance.AgeCriteriaMet = false;
			Ads.Instance.InitAllAds();
			Assert.False(Ads.IsEnable);

			Prepare();
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, "adsDisabled", true);
			Ads.Instance.InitAllAds();
			Assert.False(Ads.IsEnable);
		}

		[Fact]
		public void RemovedAdsHideTheBannerAndStayRemovedAfterRestart()
		{
			Ads ads = Start();
			ads.ShowBanner("home");
			ads.DisableAds();
			Assert.False(ads.DisplayingBanner);

			// The singleton is a different object from ads and still starts disabled, so the
			// removal was kept in the save.
			Ads.Instance.InitAllAds();
			Assert.False(Ads.IsEnable);
		}

		[Fact]
		public void InterstitialLocksInputUntilBackClosesIt()
		{
			Ads ads = Start();
			bool? result = null;
			ads.ShowInterstitial("level", r => result = r);
			Assert.True(NotificationsManager.InputDisabled);
			// Showing alone reports nothing; the callback waits for back.
			Assert.Null(result);

			KeyboardNavigation.OnBackPressed();
			Assert.True(result);
			Assert.False(NotificationsManager.InputDisabled);
		}

		[Fact]
		public void SecondInterstitialIsRefusedAndBackStillClosesTheFirst()
		{
			Ads ads = Start();
			bool? first = null;
			bool? second = null;
			ads.ShowInterstitial("level", r => first = r);
			ads.ShowInterstitial("level", r => second = r);
			// The first show used the only cached ad, so the second is refused at once while input
			// stays locked for the first.
			Assert.False(second);
			Assert.True(NotificationsManager.InputDisabled);

			KeyboardNavigation.OnBackPressed();
			Assert.True(first);
			Assert.False(NotificationsManager.InputDisabled);
		}

		/// <summary>
		/// Shows and closes one interstitial, then tries a second. Returns what the second callback
		/// got, or null if it never ran.
		/// </summary>
		static bool? ShowSecondInterstitial(params string[] settings)
		{
			Ads ads = Start(settings);
			ads.ShowInterstitial("level", null);
			KeyboardNavigation.OnBackPressed();
			bool? result = null;
			ads.ShowInterstitial("level", r => result = r);
			KeyboardNavigation.OnBackPressed();
			return result;
		}

		[Fact]
		public void InterstitialNotLoadedIsRefusedAndAutocacheLoadsItAgain()
		{
			// With only doNotDisplayAdIfNotCached, the second show is refused and leaves input
			// unlocked; adding autocache reloads the ad so it succeeds.
			Assert.False(ShowSecondInterstitial("valbezo.ads.doNotDisplayAdIfNotCached=true"));
			Assert.False(NotificationsManager.InputDisabled);
			Assert.True(ShowSecondInterstitial("valbezo.ads.doNotDisplayAdIfNotCached=true", "valbezo.ads.autocache=true"));
		}

		[Fact]
		public void BannerShowsHidesAndHasNoHeightOnceAdsAreDisabled()
		{
			Ads ads = Start();
			ads.ShowBanner("home");
			Assert.True(ads.DisplayingBanner);
			Assert.True(ads.GetBannerAdsHeightInPixels() > 0);

			ads.HideBanner();
			Assert.False(ads.DisplayingBanner);

			ads.DisableAds();
			// With ads disabled the banner height is 0 and ShowBanner no longer displays.
			Assert.Equal(0, ads.GetBannerAdsHeightInPixels());
			ads.ShowBanner("home");
			Assert.False(ads.DisplayingBanner);
		}

		[Fact]
		public void RewardedAdsShowWhileAnOfferIsLoadedAndEndWhenNoTypeHasOne()
		{
			Ads ads = Start();
			Assert.True(ads.HasFeature(WALL));
			Assert.False(ads.HasFeature(ERewardedAdsType.E_REWARDED_ADS_TYPE_NONE));
			Assert.True(ads.IsRewardedAdsAvailable(ANY));
			bool? result = null;
			ads.ShowRewardedAds(ANY, false, r => result = r);
			Assert.True(result);

			// The one offer is used up: the video and its fallback both fail, and the next show
			// is no longer blocked.
			Assert.False(ads.IsRewardedAdsAvailable(ANY));
			ads.ShowRewardedAds(VIDEO, true, r => result = r);
			Assert.False(result);
			// Caching again refills the shared offer slot, so the wall can show.
			ads.CacheOffer(WALL, null);
			ads.ShowRewardedAds(WALL, true, r => result = r);
			Assert.True(result);
		}

		[Fact]
		public void OfferwallCoinsAreReportedUntilSpent()
		{
			Ads ads = Start();
			List<OfferData> coins = null;
			ads.ShowRewardedAds(ANY, false, null);
			ads.CheckRewardedCoinsOnAds(ANY, list => coins = new List<OfferData>(list));
			// The ANY show earned no offerwall coins, and the empty list shows that a zero balance
			// is not passed on.
			Assert.Empty(coins);
			ads.SpendRewardCoins(coins);

			ads.CacheOffer(WALL, null);
			ads.ShowRewardedAds(WALL, false, null);
			ads.CheckRewardedCoinsOnAds(ANY, list => coins = new List<OfferData>(list));
			// The wall earned a single OfferData of coins; spending it brings the balance back to
			// 0, so the next check is empty.
			Assert.True(Assert.Single(coins).Amount > 0);
			ads.SpendRewardCoins(coins);

			ads.CheckRewardedCoinsOnAds(ANY, list => coins = new List<OfferData>(list));
			Assert.Empty(coins);
		}
	}
}
