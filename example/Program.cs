// A game's side: it calls the library with the shipped BuildConfig.txt and prints each result.
using System;
using System.Collections.Generic;
using Valbezo;

// The age gate is set before InitAllAds because the start-up test shows ads stay disabled when
// AgeCriteriaMet is false at that point.
LegalTermsSystem.Instance.AgeCriteriaMet = true;
Ads.Instance.InitAllAds();
Console.WriteLine("Ads enabled: " + Ads.IsEnable);

Ads.Instance.ShowBanner("menu");
Console.WriteLine("Banner height: " + Ads.Instance.GetBannerAdsHeightInPixels() + " px");

Ads.Instance.ShowInterstitial("levelEnd", result => Console.WriteLine("Interstitial closed with back: " + result));
// The interstitial stays open until back is pressed; the tests show that pressing back through
// KeyboardNavigation closes it and passes true to the callback above.
KeyboardNavigation.OnBackPressed();

Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO, true, result => Console.WriteLine("Rewarded ad: " + result));
// The video above used up the single loaded offer, so this offerwall is reported false unless an
// offer is cached again first.
Ads.Instance.ShowRewardedAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL, false, result => Console.WriteLine("Offerwall: " + result));
Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY, coins =>
{
	foreach (OfferData offer in coins)
	{
		Console.WriteLine("Coins earned: " + offer.Amount);
	}
	// Spending what was reported brings the balance back down, so the next check reports an empty
	// list.
	Ads.Instance.SpendRewardCoins(coins);
	Console.WriteLine("Coins spent");
});

Analytics.instance.LogEvent("levelEnd", new Dictionary<string, string> { { "score", "10" } });
// Each entry's Value is one string: the event name, then ", key=value" for each pair, as in
// "levelEnd, score=10".
Console.WriteLine("Internal events: " + string.Join(" | ", Analytics.instance.InternalEvents.ConvertAll(e => e.Value)));

FabZat.Instance.Initialize(() => Console.WriteLine("FabZat initialized, enabled: " + FabZat.Instance.IsEnable));
FabZat.Instance.ShowStore("Print your hero", () => Console.WriteLine("Store closed"));

// IsEnabled and DisplayGMG both follow the com.valbezo.getmoregames setting, which is read again
// on every call.
if (GetMoreGames.instance.IsEnabled())
{
	Console.WriteLine("Get More Games displayed: " + GetMoreGames.instance.DisplayGMG());
}
