/*
 * Routes the game's ad requests to provider objects: one banner provider plus lists of
 * interstitial and rewarded-offer providers. InitAllAds fills and initializes these, and must run
 * before anything can be shown. Interstitial and offer requests walk their list round-robin. Each
 * kind keeps a current index and a start index, so one pass tries every provider at most once, and
 * a busy flag turns away a second request of that kind until the first one's callback arrives.
 * Results come back through callbacks. The same file holds a lazily created Analytics singleton
 * that forwards events to an optional driver and can keep them in memory.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
	/// <summary>
	/// Ads.
	/// </summary>
	/// 
	public class Ads
	{
		/// <summary>
		/// False until InitAllAds passes all of its checks, and cleared again by DisableAds; the
		/// interstitial, banner-show and banner-height calls test it, the rewarded-offer calls do
		/// not.
		/// </summary>
		bool _bAdsEnabled;
		bool _bDisplayingBanner;
		/// <summary>
		/// When set, each successful interstitial or offer show is followed by a new cache request
		/// for that kind of ad.
		/// </summary>
		bool _bAutoCache;
		/// <summary>
		/// When set, ShowInterstitialPrivate only picks a provider whose IsInterstitialCached is
		/// true; when clear, it takes the provider at the current index without asking.
		/// </summary>
		bool _bDoNotDisplayedAdIfNotCached;

		List<IAdsInterstialProvider> _interstitialProviders;
		IAdsBannerProvider    _bannerProvider;
		List<IAdsOfferProvider> _offerProviders;

		// Ensure Interstitial Ads are only cached (and shown) sequentially
		bool _isAlreadyCachingInterstitial = false;
		/// <summary>
		/// Advanced before each cache attempt; a pass stops when it comes back to the start index,
		/// and the start index moves to whichever provider last cached successfully.
		/// </summary>
		int _currentCacheInterstitialIndice;
		int _startCacheInterstitialIndice;
		bool _isAlreadyShowingInterstitial = false;
		/// <summary>
		/// Index of the next provider to show from; InitAllAds sets it and its start to 1 when
		/// there are two or more providers, so the first show goes to the second provider.
		/// </summary>
		int _currentShowInterstitialIndice;
		int _startShowInterstitialIndice;
		// Ensure offers are only shown sequentially
		bool _isAlreadyShowingOffer = false;
		/// <summary>
		/// Same round-robin scheme as the interstitial show indices, used by CallProviderShowReward
		/// for every offer type.
		/// </summary>
		int _currentShowOfferIndice;
		int _startShowOfferIndice;
		bool _isAlreadyCachingOffer = false;
		int _currentCacheOfferIndice;
		int _startCacheOfferIndice;
		// Ensure check coins are performed sequentially
		bool _isAlreadyCheckingCoinsOnAds = false;
		/// <summary>
		/// Advanced before each provider is checked; a coin check ends when it wraps to 0, so a
		/// check covers the providers after the last index through index 0.
		/// </summary>
		int _currentCheckCoinsIndice;
		/// <summary>
		/// Collects the non-zero results of one coin check; the same object is handed to the caller
		/// and cleared right after, so the caller must use or copy it inside its callback.
		/// </summary>
		List<OfferData> serverCoinsAvailableForPlayerList = new List<OfferData>();

		private static Ads _instance = null;

		/// <summary>
		/// Reads the instance without creating it, so this is false until Instance has been
		/// touched.
		/// </summary>
		public static bool IsEnable
		{
			get { return _instance != null && _instance._bAdsEnabled; }
		}
		
		/// <summary>
		/// Created on first access, with no locking.
		/// </summary>
		public static Ads Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Ads();
				}
				return _instance;
			}
		}

		//-----------------------------------------------------------------------


		public Ads()
		{
			_bAdsEnabled = false;
		}

		//-----------------------------------------------------------------------
		public void DisableAds()
		{
			_bAdsEnabled = false;
			// InitAllAds reads this stored flag, so ads stay off on later runs; offer providers
			// already registered stay usable because the rewarded calls ignore _bAdsEnabled.
			UserSettingsSystem.CurrentSave.SetStoredValue(EEnvDict.Player, "adsDisabled", true);
			HideBanner();
		}
		
		public void InitAllAds()
		{
			// The lists are recreated on every call, so a second InitAllAds drops earlier
			// providers; when the checks below turn ads off they are left empty, not null.
			_interstitialProviders = new List<IAdsInterstialProvider>();
			_offerProviders = new List<IAdsOfferProvider>();

			// Disable Ads if forced by meta
			if (PlatformBridge.Instance.GetBuildConfigVariable("valbezo.ads.disable") == "true")
			{
				_bAdsEnabled = false;
			}
			// Disable Ads if age criteria not reached
			else if (!LegalTermsSystem.Instance.AgeCriteriaMet)
			{
				_bAdsEnabled = false;
			}
			// Check if app type is premium (full version), then disable if ads if set as only totally free
			else if (BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
			{
				_bAdsEnabled = false;
			}
			else
			{
				// Only this branch can leave ads on, and only if the player has not removed them
				// through DisableAds.
				bool isAdsRemoved = false;
				UserSettingsSystem.CurrentSave.GetStoredValue(EEnvDict.Player, "adsDisabled", out isAdsRemoved);
				_bAdsEnabled = !isAdsRemoved;
			}

			if (_bAdsEnabled == false)
			{
				UnityEngine.Debug.Log("[Ads] Ads are disabled");
				return;
			}

			// The fake provider is the only one registered here, and one object fills all three
			// roles.
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.fakeads"))
			{
				FakeAdsProvider l_fakeAds = new FakeAdsProvider();
				_bannerProvider = l_fakeAds;
				_interstitialProviders.Add(l_fakeAds);
				_offerProviders.Add(l_fakeAds);
			}

			// should automatically cache Ad after display it?
			if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.ads.autocache") == true)
			{
				_bAutoCache = true;
			}

			// should not displayed Ad if it is not cached?
			if (BuildConfigVariables.Instance.GetVariableAsBool("valbezo.ads.doNotDisplayAdIfNotCached") == true)
			{
				_bDoNotDisplayedAdIfNotCached = true;
			}

			ValbezoDebug.Log("[Ads] Autocache is " + ((_bAutoCache == true)?"enabled":"disabled"));			
			ValbezoDebug.Log("[Ads] doNotDisplayAdIfNotCached is " + ((_bDoNotDisplayedAdIfNotCached == true)?"true":"false"));			


			// A provider in several roles, as the fake one is, is initialized and counted once per
			// role; the count only tells whether any provider exists.
			int l_AdProvidersCount = 0;
			if (_bannerProvider != null)
			{
				_bannerProvider.Initialize();
				++l_AdProvidersCount;
			}
			foreach (IAdsOfferProvider l_offerProvider in _offerProviders)
			{
			    l_offerProvider.Initialize();
				++l_AdProvidersCount;
			}
			foreach (IAdsInterstialProvider l_interstitialProvider in _interstitialProviders)
            {
                l_interstitialProvider.Initialize();
				++l_AdProvidersCount;
            }

			if (l_AdProvidersCount == 0)
			{
				ValbezoDebug.Log("[Ads] Disabling ads because no provider defined.");
				_bAdsEnabled = false;
				return;
			}

			if (_bAdsEnabled == true && _interstitialProviders != null)
			{
				// With one provider both show indices stay at 0.
				if (_interstitialProviders.Count >= 2)
				{
					_startShowInterstitialIndice = _currentShowInterstitialIndice = 1;
				}
				foreach (IAdsInterstialProvider l_provider in _interstitialProviders)
				{
					// Warm-up: each provider caches with an empty location and no callback,
					// outside the round-robin and busy flags.
					l_provider.CacheInterstitial("", null);
				}
			}
			if (_offerProviders != null)
			{
				foreach (IAdsOfferProvider l_provider in _offerProviders)
				{
					l_provider.CacheOffer(null);
				}
			}
		}

		public void CacheInterstitial(string sLocation, System.Action<bool> completionAction)
		{
			// Checked first, so a disabled system answers false without touching any provider.
			if (!_bAdsEnabled)
			{
				ValbezoDebug.LogWarning("[Ads] Ads is disabled.");
				if (completionAction != null)
				{
					completionAction(false);
				}
				return;
			}

			// check if ads has been added and are enabled
			if (_interstitialProviders != null && _interstitialProviders.Count > 0)
			{
				// Only one cache pass at a time; the wrapper below clears the flag when the pass
				// reports back.
				if (_isAlreadyCachingInterstitial)
				{
					ValbezoDebug.LogError("[Ads] We are already caching an interstistial provider! Skipping.");
					if (completionAction != null)
					{
						completionAction(false);
					}
					return;
				}

				_isAlreadyCachingInterstitial = true;
				CacheInterstitialPrivate(sLocation, (bool res)=>
				{
					_isAlreadyCachingInterstitial = false;
					if (completionAction != null)
					{
						completionAction(res);
					}
				});
			}
			else
			{
				ValbezoDebug.Log("[Ads] No interstitial provider defined, ignoring cache interstitial request.");
				if (completionAction != null)
				{
					completionAction(false);
				}
			}
		}

		private void ManageBackNavigation()
		{
			// Installed as the back-key handler while an interstitial is up; every interstitial
			// provider gets the event, not only the one showing.
			foreach (IAdsInterstialProvider l_interstitialProvider in _interstitialProviders)
			{
				l_interstitialProvider.OnBackPressed();
			}
		}

		public void ShowInterstitial(string sLocation, System.Action<bool> onCompletionAction)
		{
			// The input lock and back handler are set before any check, so every path below but
			// the refusal of a second show ends in completionAction, which restores them.
			NotificationsManager.InputDisabled = true;
			KeyboardNavigation.backNavigationHandler = ManageBackNavigation;

			// Wraps the caller's callback so that each ending path undoes the input lock and back
			// handler before reporting.
			Action<bool> completionAction = delegate(bool result)
			{
				KeyboardNavigation.backNavigationHandler = null;
				NotificationsManager.InputDisabled = false;
				if (onCompletionAction != null)
				{
					onCompletionAction(result);
				}
			};

			if (!_bAdsEnabled)
			{
				ValbezoDebug.LogWarning("[Ads] Ads are disabled. Not showing interstitials.");
				if (completionAction != null)
				{
					completionAction(false);
				}
				return;
			}

			if (_interstitialProviders != null && _interstitialProviders.Count > 0)
			{
				if (_isAlreadyShowingInterstitial)
				{
					ValbezoDebug.LogError("[Ads] We are already showing an interstistial provider! Skipping.");
					// Refused past the wrapper: the ad on screen keeps the input lock and back handler.
					if (onCompletionAction != null)
					{
						onCompletionAction(false);
					}
					return;
				}
				_isAlreadyShowingInterstitial = true;
				ShowInterstitialPrivate(sLocation, (bool res)=>
				{
					// Cleared before completionAction runs, so the caller's callback can start
					// another show without being refused.
					_isAlreadyShowingInterstitial = false;
					if (completionAction != null)
					{
						completionAction(res);
					}
				});
			}
			else
			{
				ValbezoDebug.Log("[Ads] No interstitial provider defined, ignoring interstitial request.");
				if (completionAction != null)
				{
					completionAction(false);
				}
			}
		}

		//------------------------------------------------------------
		// BANNER
		//------------------------------------------------------------
		public bool DisplayingBanner
		{
			get { return _bDisplayingBanner; }
		}

		public void ShowBanner(string sLocation)
		{
			// The displaying flag is set only when a request actually went to a provider.
			if (_bannerProvider != null && _bAdsEnabled)
			{
				_bannerProvider.ShowBanner(sLocation);
				_bDisplayingBanner = true;
			}
		}

		public void HideBanner()
		{
			if (_bannerProvider != null)
			{
				_bannerProvider.HideBanner();
			}
			// Cleared even without a provider, so DisplayingBanner is false after HideBanner in
			// every case.
			_bDisplayingBanner = false;
		}
		
		public int GetBannerAdsHeightInPixels()
		{
			if (_bannerProvider != null && _bAdsEnabled)
			{
				return _bannerProvider.GetBannerAdsHeightInPixels();
			}
			// Zero lets layout reserve no space when ads are off or there is no banner provider.
			return 0;
		}

		public float GetBannerAdsHeightInRatio()
		{
			if (_bannerProvider != null && _bAdsEnabled)
			{
				return _bannerProvider.GetBannerAdsHeightInRatio();
			}
			return 0;
		}

		//------------------------------------------------------------
		// OFFERS
		//------------------------------------------------------------
		public bool IsRewardedAdsAvailable(ERewardedAdsType type)
		{
			// Each flag becomes true once any provider has the feature bit and reports an offer
			// available; IsOfferAvailable takes no type, so a provider with both bits counts for
			// both.
			bool loffer = false;
			bool lvideo = false;
			if (_offerProviders != null)
			{
				foreach (IAdsOfferProvider l_provider in _offerProviders)
				{
					lvideo = lvideo || (((l_provider.GetFeatures() & ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO) != 0) && l_provider.IsOfferAvailable());
					loffer = loffer || (((l_provider.GetFeatures() & ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL) != 0) && l_provider.IsOfferAvailable());
				}
			}
			
			switch(type)
			{
			case ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY:
				return (loffer || lvideo);
			case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
				return (loffer);
			case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
				return (lvideo);
			default:
				ValbezoDebug.LogError("[Ads] IsRewardedAdsAvailable should not be here! - wrong type: " + type);
				return false;
			}
		}

		public bool HasFeature(ERewardedAdsType type)
		{
			// A mask with several bits matches a provider that has any one of them.
			bool res = false;
            if (_offerProviders != null)
            {
				foreach (IAdsOfferProvider l_provider in _offerProviders)
				{
					res = (res || ((l_provider.GetFeatures() & type) != 0));
				}
			}
			return (res);
		}

		delegate void ShowRewardDelegate(System.Action<bool> result);
		public void ShowRewardedAds(ERewardedAdsType type, bool autoFallbackOnOtherType, System.Action<bool> completionAction)
		{
			// check if ads has been added and are enabled
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				// Only one offer show at a time; every path below that sets this flag clears it
				// before completionAction, including both fallback branches.
				if (_isAlreadyShowingOffer)
				{
					ValbezoDebug.LogError("[Ads] We are already showing an offer provider! Skipping.");
					if (completionAction != null)
					{
						completionAction(false);
					}
					return;
				}

				_isAlreadyShowingOffer = true;
				// Both stay NONE unless set below. Second stays NONE when no fallback is wanted, and a
				// type not listed leaves first at NONE as well.
				ERewardedAdsType first = ERewardedAdsType.E_REWARDED_ADS_TYPE_NONE;
				ERewardedAdsType second = ERewardedAdsType.E_REWARDED_ADS_TYPE_NONE;
				
				switch(type)
				{
				// ANY always tries video first and the wall second, whatever
				// autoFallbackOnOtherType says.
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY:
					first = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					second = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					break;
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
					first = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					if (autoFallbackOnOtherType == true)
					{
						second = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					}
					break;
				case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
					first = ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO;
					if(autoFallbackOnOtherType == true)
					{
						second = ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL;
					}
					break;
				}

				//
				// trying with the first type
				//
				CallProviderShowReward(first, (System.Boolean result)=> {
					ValbezoDebug.Log("[Ads] First choice was " + first + " and it " + (result?"succeed":"failed"));
					if (result == true)
					{
						_isAlreadyShowingOffer = false;
						if (completionAction != null)
						{
							completionAction(true);
						}
					}
					// if first result is false then show the second type offer if the second type != none
					else if (second != ERewardedAdsType.E_REWARDED_ADS_TYPE_NONE)
					{
						CallProviderShowReward(second, (System.Boolean res)=> {
							ValbezoDebug.Log("[Ads] Second choice was " + second + " and it " + (res?"succeed":"failed"));
							_isAlreadyShowingOffer = false;
							if(completionAction != null)
							{
								completionAction(res);
							}
						});
					}
					else
					{
						ValbezoDebug.Log("[Ads] No second choice");
						_isAlreadyShowingOffer = false;
						if (completionAction != null)
						{
							completionAction(false);
						}
					}
				});
			}
			// otherwise expose a failure for the completion action
			else
			{
				ValbezoDebug.LogWarning("[Ads] Could not find any offer provider.");
				if(completionAction != null)
				{
					completionAction(false);
				}
			} 
	    }

		public void CacheOffer(ERewardedAdsType type, System.Action<bool> completionAction)
		{
			// check if ads has been added and are enabled
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				if (_isAlreadyCachingOffer)
				{
					ValbezoDebug.LogError("[Ads] We are already caching offer providers! Skipping.");
					if (completionAction != null)
					{
						completionAction(false);
					}
					return;
				}
				// CallProviderShowReward's auto-cache also goes through this method, so it is
				// turned away while another offer cache is running.
				_isAlreadyCachingOffer = true;
				CacheOfferPrivate(type, (bool res)=>
				{
					_isAlreadyCachingOffer = false;
					if (completionAction != null)
					{
						completionAction(res);
					}
				});
			}
			else
			{
				ValbezoDebug.LogWarning("[Ads] Could not find any offer provider");
				if(completionAction != null)
				{
					completionAction(false);
				}
			}
		}

		/// <summary>
		/// Loops through all offer providers and returns the number of coins a user has available for all providers. Should only be used for rewards that are to be distributed for a periodic event.
		/// </summary>
		/// <param name="completionAction">The list of coins per offer provider</param>
		public void CheckRewardedCoinsOnAds(ERewardedAdsType type, System.Action<List<OfferData>> completionAction)
		{
			// Without a callback the results would be lost, so the check is refused before the
			// lock is taken.
			if (completionAction == null)
			{
				ValbezoDebug.LogError("[Ads] Calling CheckRewardedCoinsOnAds without completionAction has no interest ");
				return;
			}

			if (_isAlreadyCheckingCoinsOnAds)
			{
				ValbezoDebug.LogError("[Ads] We are already checking coins! Skipping.");
				completionAction(new List<OfferData>());
				return;
			}

			// Held until SpendRewardCoins runs, also on the no-provider path below, so even an
			// empty result must be followed by SpendRewardCoins before the next check can start.
			_isAlreadyCheckingCoinsOnAds = true;
			if (_offerProviders != null && _offerProviders.Count > 0)
			{
				CheckRewardedCoinsOnAdsPrivate(type, (List<OfferData> res)=>
				{
					completionAction(res);
				});
			}
			else
			{
				ValbezoDebug.Log("[Ads] CheckRewardedCoinsOnAds. No offer provider defined, ignoring coins check.");
				completionAction(new List<OfferData>());
			}
		}

		/// <summary>
		/// After CheckRewardedCoinsOnAds, use SpendRewardCoins to inform providers for the spend..
		/// </summary>
		/// <param name="list">List of couple provider/amount to notify the spend for</param>
		public void SpendRewardCoins(List<OfferData> list)
		{
			// Spending is accepted only while a check is open and closes it, so a second call
			// without a new check is refused.
			if (_isAlreadyCheckingCoinsOnAds)
			{
				_isAlreadyCheckingCoinsOnAds = false;

				if (list != null && list.Count > 0)
				{
					foreach (OfferData entry in list)
					{
						// Each entry goes back to the provider that reported it, with that entry's
						// context and amount.
						if (entry.Provider != null)
						{
							entry.Provider.SpendCoins(entry.Context, entry.Amount);
						}
						else
						{
							ValbezoDebug.LogError("[Ads] Some coins without a provider associated with");
						}
					}	
				}
			}
			else
			{
				ValbezoDebug.LogError("[Ads] We were not checking rewarded coins - calling SpendRewardCoins aborted");
			}
		}
		
		/// <summary>
		/// Shows the Brand Boost if available.
		/// </summary>
		/// <param name="completionActionOnOfferEnded">Complete callback.</param>
		public void ShowBrandBoostOffer(System.Action<string> completionActionOnOfferEnded)
		{
			// Only logs; the callback is never invoked.
			ValbezoDebug.LogError("[Ads] BrandBoost not handled of this platform!");
		}
		
		/// <summary>
		/// Determines whether this instance is brand boost offer available.
		/// </summary>
		/// <returns><c>true</c> if this instance is brand boost offer available; otherwise, <c>false</c>.</returns>
		public bool IsBrandBoostOfferAvailable()
		{
			ValbezoDebug.LogError("[Ads] BrandBoost not handled of this platform!");
			return false;
		}

		//MASKED SYSTEM FOR INTERSTITIAL
		private void CacheInterstitialPrivate(string sLocation, System.Action<bool> completionAction)
		{
			// Advancing first makes a pass start after the provider that last cached. Example with
			// 3 providers and both indices at 0: it tries 1, then 2, then 0; a failure at 0
			// matches the start index and ends the pass with false, while a success anywhere moves
			// the start index there.
			_currentCacheInterstitialIndice = (++_currentCacheInterstitialIndice) % _interstitialProviders.Count;
			ValbezoDebug.Log("[Ads] Trying to cache provider " + _interstitialProviders[_currentCacheInterstitialIndice].ToString() + "(" + _currentCacheInterstitialIndice +")");
			// launch the cache
			_interstitialProviders[_currentCacheInterstitialIndice].CacheInterstitial(sLocation, delegate(bool result) 
			{
				if (result == true)
				{
					_startCacheInterstitialIndice = _currentCacheInterstitialIndice;
					if (completionAction != null)
					{
						completionAction(true);
					}
				}
				// if nothing has been cached then we went on the same provider
				else if (_currentCacheInterstitialIndice == _startCacheInterstitialIndice)
				{
					ValbezoDebug.LogWarning("[Ads] Could not cache anyone");
					if (completionAction != null)
					{
						completionAction(false);
					}
				}
				else
				{
					// The next try starts from inside the provider's callback, so the pass moves
					// on only as each provider answers.
					CacheInterstitialPrivate(sLocation, completionAction);
				}
			});
		}
		
		private void ShowInterstitialPrivate(string sLocation, System.Action<bool> completionAction)
		{
			bool found;
			// Walks from the current show index; the index advances after every try, including the
			// one that shows, so the next request starts one provider further on.
			do
			{
				found = false;
				// With the cache check off, the first provider tried is always chosen and the loop
				// runs once.
				if (_bDoNotDisplayedAdIfNotCached == false)
				{
					ValbezoDebug.Log("[Ads] ShowInterstitial provider FOUND: " + _interstitialProviders[_currentShowInterstitialIndice].ToString() + "(" + _currentShowInterstitialIndice +")");
					found = true;		
				}
				else
				{
					if (_interstitialProviders[_currentShowInterstitialIndice].IsInterstitialCached(sLocation) == true)
					{
						ValbezoDebug.Log("[Ads] ShowInterstitial provider READY: " + _interstitialProviders[_currentShowInterstitialIndice].ToString() + "(" + _currentShowInterstitialIndice +")");
						found = true;
					}
				}
				
				if (found == true)
				{
					// Kept for the auto-cache below: the loop advances the index before the ad closes.
					int l_shownIndice = _currentShowInterstitialIndice;
					_interstitialProviders[_currentShowInterstitialIndice].ShowInterstitial(sLocation, delegate(bool result)
					{
						if (completionAction != null)
						{
							// The caller hears the result before the auto-cache request is made.
							completionAction(result);
						}
						if (result == true && _bAutoCache == true)
						{
							ValbezoDebug.Log("[Ads] ShowInterstitial - auto caching for next time");
							_interstitialProviders[l_shownIndice].CacheInterstitial(sLocation, delegate(System.Boolean res){});
						}
						return;
					});
				}
				else
				{
					ValbezoDebug.LogWarning("[Ads] ShowInterstitial provider NOT CACHED: " + _interstitialProviders[_currentShowInterstitialIndice].ToString() + "(" + _currentShowInterstitialIndice +")");
				}
					
				_currentShowInterstitialIndice = (++_currentShowInterstitialIndice) % _interstitialProviders.Count;
			}
			while(found == false && _currentShowInterstitialIndice != _startShowInterstitialIndice);

			// Example with 2 providers after InitAllAds (both indices 1): a show uses provider 1,
			// the index wraps to 0 and the start follows, so the next show tries provider 0 first.
			_startShowInterstitialIndice = _currentShowInterstitialIndice;
			if (found == false)
			{
				ValbezoDebug.LogWarning("[Ads] Could not find any provider ready for showInterstitial");
				// if nothing has been showing then we went on the same provider
				if (completionAction != null)
				{
					completionAction(false);
				}
			}
		}

		//MASKED SYSTEM FOR OFFERS
		private void CallProviderShowReward(ERewardedAdsType type, System.Action<bool> completionAction)
		{
			// ANY is a request mask, not a single provider type; ShowRewardedAds splits it into
			// concrete types before calling here.
			if (type == ERewardedAdsType.E_REWARDED_ADS_TYPE_ANY)
			{
				ValbezoDebug.LogError("[Ads] You must not call ShowOffer with type = " + type);
				if (completionAction != null)
				{
					completionAction(false);
				}
				return;
			}
			
			bool found;
			do
			{
				found = false;
				// Providers lacking the type's feature bit, or with no offer available, are passed
				// over.
				bool hasFeature = ((_offerProviders[_currentShowOfferIndice].GetFeatures() & type) != 0);
				//if hasFeature is set then we should search the offer provider with the good type					
				if (hasFeature == true && _offerProviders[_currentShowOfferIndice].IsOfferAvailable() == true)
				{
					found = true;
					// WALL maps to ShowOfferwall and OFFER_VIDEO to ShowOffer; the delegate lets
					// both share the call below.
					ShowRewardDelegate show = null;
					switch(type)
					{
					case ERewardedAdsType.E_REWARDED_ADS_TYPE_WALL:
						show = _offerProviders[_currentShowOfferIndice].ShowOfferwall;
						break;
					case ERewardedAdsType.E_REWARDED_ADS_TYPE_OFFER_VIDEO:
						show = _offerProviders[_currentShowOfferIndice].ShowOffer;
						break;
					}

					ValbezoDebug.Log("[Ads] Found a ShowOffer provider=" + _offerProviders[_currentShowOfferIndice].ToString() + "(" + _currentShowOfferIndice +") for type=" + type);
					show(delegate(bool result)
					{
						// With auto-cache on, the caller waits until the new cache pass ends but
						// still receives the show result, not the cache result.
						if (result == true && _bAutoCache == true)
						{
							CacheOffer(type, delegate(bool res)
							{
								if (completionAction != null)
								{
									completionAction(result);
								}
							});
						}
						else if (completionAction != null)
						{
							completionAction(result);
						}
						return;
					});
				}
				// Advanced after a hit as well, so the next request starts with the following
				// provider.
				_currentShowOfferIndice = (++_currentShowOfferIndice) % _offerProviders.Count;
			}
			while(found == false && _currentShowOfferIndice != _startShowOfferIndice);

			_startShowOfferIndice = _currentShowOfferIndice;
			if (found == false)
			{
				ValbezoDebug.LogWarning("[Ads] ShowOfferwall: No offer provider had offers available");
				if(completionAction != null)
				{
					completionAction(false);
				}
			}
		}

		private void CacheOfferPrivate(ERewardedAdsType type, System.Action<bool> completionAction)
		{
			// Same pass as CacheInterstitialPrivate, except providers without the feature bit are
			// skipped without a cache call. Reaching the start index, skipped or failed, ends with
			// false. Example with 3 providers, start 0, only provider 2 having the bit and
			// failing: 1 is skipped, 2 fails, 0 is skipped and equals the start, so false.
			_currentCacheOfferIndice = (++_currentCacheOfferIndice) % _offerProviders.Count;
			bool hasFeature = ((_offerProviders[_currentCacheOfferIndice].GetFeatures() & type) != 0);
			//if hasFeature is set then we should search the offer provider with the good type					
			if (hasFeature == true)
			{
				// launch the cache
				ValbezoDebug.Log("[Ads] Trying to cache provider " + _offerProviders[_currentCacheOfferIndice].ToString() + "(" + _currentCacheOfferIndice +")");
				_offerProviders[_currentCacheOfferIndice].CacheOffer(delegate(bool result) 
				{
					if (result == true)
					{
						_startCacheOfferIndice = _currentCacheOfferIndice;
						if (completionAction != null)
						{
							completionAction(true);
						}
					}
					// if nothing has been cached then we went on the same provider
					else if (_currentCacheOfferIndice == _startCacheOfferIndice)
					{
						ValbezoDebug.LogWarning("[Ads] Could not cache anyone");
						if(completionAction != null)
						{
							completionAction(false);
						}
					}
					else
					{
						CacheOfferPrivate(type, completionAction);
					}
				});
			}
			// if nothing has been cached then we went on the same provider
			else if (_currentCacheOfferIndice == _startCacheOfferIndice)
			{
				ValbezoDebug.LogWarning("[Ads] Could not cache anyone");
				if (completionAction != null)
				{
					completionAction(false);
				}
			}
			else
			{
				CacheOfferPrivate(type, completionAction);
			}
		}

		private void CheckRewardedCoinsOnAdsPrivate(ERewardedAdsType type, System.Action<List<OfferData>> completionAction)
		{
			// A pass ends at index 0 rather than at a start index. Example with 3 providers and
			// the index at 0: providers 1, 2 and 0 are checked in that order; every pass leaves
			// the index at 0, so each call covers every provider once.
			_currentCheckCoinsIndice = (++_currentCheckCoinsIndice) % _offerProviders.Count;
			bool hasFeature = ((_offerProviders[_currentCheckCoinsIndice].GetFeatures() & type) != 0);
			//if hasFeature is set then we should search the offer provider with the good type					
			if (hasFeature == true)
			{
				// launch the cache
				_offerProviders[_currentCheckCoinsIndice].CheckOfferwallCoins(delegate(OfferData result) 
				{
					ValbezoDebug.Log("[Ads] CheckRewardedCoinsOnAds: provider " + _offerProviders[_currentCheckCoinsIndice].ToString() + "(" + _currentCheckCoinsIndice +") sent " + result.Amount + " coins.");
					// Zero-amount answers are dropped, so the caller only sees providers with
					// coins to spend.
					if (result.Amount != 0)
					{
						serverCoinsAvailableForPlayerList.Add(result);
					}

					if (_currentCheckCoinsIndice == 0)
					{
						ValbezoDebug.Log("[Ads] CheckRewardedCoinsOnAds: loop ended" + (completionAction == null ? ", but no listener to call!" : ", will call the completionAction"));
						if (completionAction != null)
						{
							completionAction(serverCoinsAvailableForPlayerList);
							serverCoinsAvailableForPlayerList.Clear();
						}
					}
					else
					{
						CheckRewardedCoinsOnAdsPrivate(type, completionAction);
					}
				});
			}
			// if all providers have been checked, then finish
			else if (_currentCheckCoinsIndice == 0)
			{
				ValbezoDebug.Log("[Ads] CheckRewardedCoinsOnAds: loop ended" + (completionAction == null ? ", but no listener to call!" : ", will call the completionAction"));
				if (completionAction != null)
				{
					completionAction(serverCoinsAvailableForPlayerList);
					serverCoinsAvailableForPlayerList.Clear();
				}
			}
			else
			{
				CheckRewardedCoinsOnAdsPrivate(type, completionAction);
			}
		}
	}

	/// <summary>
	/// Immutable answer from one provider's coin check; SpendRewardCoins sends Context and Amount
	/// back to Provider.
	/// </summary>
	public struct OfferData
	{
		public OfferData(int inAmount, string inErrorString, IAdsOfferProvider inProvider, string inContext)
		{
			amount = inAmount;
			errorString = inErrorString;
			provider = inProvider;
			context = inContext;
		}
		private int amount;
		public int Amount
		{
			get {return (amount);}
		}
		private string errorString;
		public string ErrorString
		{
			get {return (errorString);}
		}
		private IAdsOfferProvider provider;
		public IAdsOfferProvider Provider
		{
			get {return provider;}
		}
		private string context;
		public string Context
		{
			get {return context;}
		}
	}
}

namespace Valbezo
{
	using System.Collections.Generic;
	
    /// <summary>
    /// Built once through instance; the private constructor reads the plugin and build settings
    /// only then, so later changes to them are not seen.
    /// </summary>
    public class Analytics
    {
        private AnalyticsDriver _driver;
		private bool _enableInternalAnalytics;
		private List<KeyValuePair<string, string>> _internalEvents = new List<KeyValuePair<string, string>>();

        private Analytics()
        {
			if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.analytics"))
			{
				_driver = new AnalyticsDriver();
			}
			if (_driver != null)
			{
				// The driver is told whether the player is under the age criterion, the opposite
				// of AgeCriteriaMet.
				bool isUnderAgeCriteria = !LegalTermsSystem.Instance.AgeCriteriaMet;
				_driver.Initialize(isUnderAgeCriteria);
			}
			if (PlatformBridge.Instance.ContainsBuildConfigVariable("com.valbezo.internalanalytics"))
			{
				// Enabled only when the variable compares equal to "true"; when absent the flag
				// keeps its default of false.
				_enableInternalAnalytics = (PlatformBridge.Instance.GetBuildConfigVariable("com.valbezo.internalanalytics").CompareTo("true") == 0);
			}
		}
		
        private static Analytics _instance = null;
        public static Analytics instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new Analytics();
                }
                return _instance;
            }
        }

		/// <summary>
		/// Returns the live list, not a copy; nothing here removes entries, so it grows by one for
		/// each event logged while internal analytics is on.
		/// </summary>
		public List<KeyValuePair<string, string>> InternalEvents
		{
			get {return _internalEvents;}
		}

		public bool InternalEventsAreEnabled
		{
			get {return _enableInternalAnalytics;}
		}

        public void LogEvent(string sEventName, Dictionary<string, string> oDict)
        {
			// Example: event "level" with one pair score=10 gives the key "level, score=10"; with
			// internal analytics off the key stays the bare name and is never stored.
			string key = sEventName;
			if (_enableInternalAnalytics)
			{
				foreach(KeyValuePair<string, string> kvp in oDict)
				{
					key += ", " + kvp.Key + "=" + kvp.Value;
				}
			}
            if (_driver != null)
            {
                _driver.LogEvent(sEventName, oDict);
            }
			if (_enableInternalAnalytics)
			{
				_internalEvents.Add(new KeyValuePair<string, string>(sEventName, key));
			}
        }
    }
}
