// Stand-in for the ad networks, which are not rebuilt: plugin com.valbezo.fakeads, a network whose ads always load.
using System;

namespace Valbezo
{
	/// <summary>
	/// Each interstitial and the offer is a single cached slot. A cache call fills it at once and a
	/// show empties it, so a second show without caching again fails.
	/// </summary>
	public class FakeAdsProvider : IAdsBannerProvider, IAdsInterstialProvider, IAdsOfferProvider
	{
		private const int BANNER_HEIGHT_IN_PIXELS = 50;
		private const float BANNER_HEIGHT_IN_RATIO = 0.05f;
		private const int COINS_PER_OFFERWALL = 10;

		private bool _interstitialLoaded;
		/// <summary>
		/// Holds while an interstitial is shown; OnBackPressed acts only when it is set.
		/// </summary>
		private bool _interstitialOnScreen;
		/// <summary>
		/// Kept from ShowInterstitial until back closes the ad, then called with true.
		/// </summary>
		private Action<bool> _interstitialClosedAction;
		private bool _offerLoaded;
		/// <summary>
		/// Offerwall balance: each shown offerwall adds 10 and SpendCoins subtracts with no lower
		/// bound.
		/// </summary>
		private int _coins;

		public void Initialize()
		{
			ValbezoDebug.Log("[FakeAds] Ready");
		}

		//------------------------------------------------------------
		// INTERSTITIAL
		//------------------------------------------------------------
		public void CacheInterstitial(string sLocation, Action<bool> completionAction)
		{
			_interstitialLoaded = true;
			Report(completionAction, true);
		}

		public bool IsInterstitialCached(string sLocation)
		{
			return _interstitialLoaded;
		}

		/// <summary>
		/// The ad uses up the loaded one and stays on screen until OnBackPressed closes it.
		/// </summary>
		public void ShowInterstitial(string sLocation, Action<bool> completionAction)
		{
			// A failed show leaves the on-screen state and stored callback alone, so an ad already
			// open still closes and reports on back.
			if (!_interstitialLoaded)
			{
				Report(completionAction, false);
				return;
			}
			// The cached ad is used up here, so the next show fails unless CacheInterstitial runs
			// again.
			_interstitialLoaded = false;
			_interstitialOnScreen = true;
			_interstitialClosedAction = completionAction;
			ValbezoDebug.Log("[FakeAds] Interstitial shown at " + sLocation);
		}

		public void OnBackPressed()
		{
			if (_interstitialOnScreen)
			{
				// The flag is cleared before reporting, so a second back press reports nothing.
				_interstitialOnScreen = false;
				ValbezoDebug.Log("[FakeAds] Interstitial closed");
				Report(_interstitialClosedAction, true);
			}
		}

		//------------------------------------------------------------
		// BANNER
		//------------------------------------------------------------
		public void ShowBanner(string sLocation)
		{
			ValbezoDebug.Log("[FakeAds] Banner shown at " + sLocation);
		}

		public void HideBanner()
		{
			ValbezoDebug.Log("[FakeAds] Banner hidden");
		}

		public int GetBannerAdsHeightInPixels()
		{
			return BANNER_HEIGHT_IN_PIXELS;
		}

		public float GetBannerAdsHeightInRatio()
		{
			return BANNER_HEIGHT_IN_RATIO;
		}

		//------------------------------------------------------------
		// OFFERS
		//------------------------------------------------------------
		public ERewardedAdsType GetFeatures()
		{
			// Both bits, value 3, the same as ANY.
			return ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO | ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
		}

		public void CacheOffer(Action<bool> completionAction)
		{
			_offerLoaded = true;
			Report(completionAction, true);
		}

		public bool IsOfferAvailable()
		{
			return _offerLoaded;
		}

		public void ShowOffer(Action<bool> completionAction)
		{
			// The video and the offerwall share _offerLoaded, so showing either uses up the load
			// for both.
			Report(completionAction, UseOffer("Video"));
		}

		/// <summary>
		/// Each offerwall shown earns the player COINS_PER_OFFERWALL coins.
		/// </summary>
		public void ShowOfferwall(Action<bool> completionAction)
		{
			bool shown = UseOffer("Offerwall");
			if (shown)
			{
				// For example, CacheOffer and then ShowOfferwall takes _coins from 0 to 10.
				_coins += COINS_PER_OFFERWALL;
			}
			Report(completionAction, shown);
		}

		public void CheckOfferwallCoins(Action<OfferData> completionAction)
		{
			if (completionAction != null)
			{
				// Reports the whole balance as one OfferData, even when it is 0; a null callback
				// is skipped.
				completionAction(new OfferData(_coins, null, this, "offerwall"));
			}
		}

		public void SpendCoins(string context, int amount)
		{
			_coins -= amount;
		}

		private bool UseOffer(string kind)
		{
			if (!_offerLoaded)
			{
				return false;
			}
			_offerLoaded = false;
			ValbezoDebug.Log("[FakeAds] " + kind + " shown");
			return true;
		}

		/// <summary>
		/// Null callbacks are skipped, so callers may pass null, as the tests do.
		/// </summary>
		private static void Report(Action<bool> completionAction, bool result)
		{
			if (completionAction != null)
			{
				completionAction(result);
			}
		}
	}
}
