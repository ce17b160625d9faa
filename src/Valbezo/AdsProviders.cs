/*
 * Declares the rewarded-ad kinds as combinable bit flags and the three contracts an ad network
 * fills: interstitials, banners and rewarded offers. Caching and showing report success through
 * Action<bool> callbacks. Offerwall coins come back as OfferData and are taken away with
 * SpendCoins. FakeAdsProvider implements all three on one object.
 */
using System;

namespace Valbezo
{
	/// <summary>
	/// Bit flags: a provider's features may hold several types.
	/// </summary>
	[Flags]
	public enum ERewardedAdsType
	{
		E_REWARDED_ADS_TYPE_NONE = 0,
		E_REWARDED_ADS_TYPE_OFFER_VIDEO = 1,
		E_REWARDED_ADS_TYPE_WALL = 2,
		/// <summary>
		/// ANY is 1 | 2 = 3, so a provider whose GetFeatures holds both bits covers it.
		/// </summary>
		E_REWARDED_ADS_TYPE_ANY = E_REWARDED_ADS_TYPE_OFFER_VIDEO | E_REWARDED_ADS_TYPE_WALL,
	}

	public interface IAdsInterstialProvider
	{
		void Initialize();
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
		bool IsInterstitialCached(string sLocation);
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
		/// <summary>
		/// Implementations use this to close an interstitial that is still on screen.
		/// </summary>
		void OnBackPressed();
	}

	public interface IAdsBannerProvider
	{
		void Initialize();
		void ShowBanner(string sLocation);
		void HideBanner();
		int GetBannerAdsHeightInPixels();
		float GetBannerAdsHeightInRatio();
	}

	public interface IAdsOfferProvider
	{
		void Initialize();
		ERewardedAdsType GetFeatures();
		void CacheOffer(Action<bool> completionAction);
		bool IsOfferAvailable();
		void ShowOffer(Action<bool> completionAction);
		void ShowOfferwall(Action<bool> completionAction);
		void CheckOfferwallCoins(Action<OfferData> completionAction);
		void SpendCoins(string context, int amount);
	}
}
