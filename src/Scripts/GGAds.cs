/*
 * Wraps rewarded-video ads around two ad APIs. Init and Destroy add and remove listeners on the
 * GGServices ad service for the loaded and reward events, and PrepareRewardedVideo asks that
 * service to load ID_REWARDED_VIDEO. Showing goes through Advertising. ShowRewardedVideo keeps the
 * caller's tag, data and callback in static fields, and _OnRewardReceived later calls the callback
 * once and clears all three.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Advertising;

namespace BrataRen.MergeDragons {
	public static class GGAds {
		public const string ID_REWARDED_VIDEO = "REWARDED_VID";

		public static bool SHOW_TEST_ADS {
			get { return false; }
		}

		public static event EventHandler OnRewardedVideoLoaded;
		
		static string rewardCallbackTag;
		static object rewardCallbackData;
		static Action<string, object> rewardCallback;
		
		public static void Init() {
			GGServices.GetAds().AddListener(AdEvent.REWARDED_LOADED, _OnRewardedVideoLoaded);
			GGServices.GetAds().AddListener(AdEvent.REWARDED_REWARD_RECEIVED, _OnRewardReceived);
		}

		public static void Destroy() {
			GGServices.GetAds().RemoveListener(AdEvent.REWARDED_LOADED, _OnRewardedVideoLoaded);
			GGServices.GetAds().RemoveListener(AdEvent.REWARDED_REWARD_RECEIVED, _OnRewardReceived);
		}

		public static void PrepareRewardedVideo() {
			// A load is requested only when child mode is off and the unit is neither loaded nor
			// loading, so repeated calls start no second load.
			if (!MergeDragonsAppConfig.CHILD_MODE_ON && !GGServices.GetAds().IsRewardedVideoLoaded(ID_REWARDED_VIDEO) && !GGServices.GetAds().IsRewardedVideoLoading(ID_REWARDED_VIDEO)) {
				GGServices.GetAds().PrepareRewardedVideo(ID_REWARDED_VIDEO);
			}
		}
		
		public static bool CanShowRewardedVideo() {
			return Advertising.IsRewardedAdReady("reward");
		}
		
		/// <summary>
		/// When no ad is ready, nothing is stored and the callback is never called.
		/// </summary>
		public static void ShowRewardedVideo(string callbackTag, object callbackData, System.Action<string, object> callback) {
			if (CanShowRewardedVideo()) {
				rewardCallback = callback;
				rewardCallbackTag = callbackTag;
				rewardCallbackData = callbackData;
				// Only a Reward result reaches _OnRewardReceived. Any other result leaves the
				// stored callback in place until the next show overwrites it.
				Advertising.ShowRewardedAd(callbackTag, callbackTag, (c) => { 
					if ((VideoCallBack) c == VideoCallBack.Reward) {
						_OnRewardReceived (AdEvent.REWARDED_SHOWN, null);   
					}
				});
			}
		}
	
		static void _OnRewardedVideoLoaded(AdEvent evt, AdEventData data) {
			// Subscribers get a null sender and null args, so they learn nothing about which unit
			// loaded.
			if (OnRewardedVideoLoaded != null) {
				OnRewardedVideoLoaded(null, null);
			}
		}
	
		/// <summary>
		/// This can be reached from the service's reward event and from the show callback. Clearing
		/// the fields after the call turns any later call into a no-op until the next show.
		/// </summary>
		static void _OnRewardReceived(AdEvent evt, AdEventData data) {
			if (rewardCallback != null) {
				rewardCallback(rewardCallbackTag, rewardCallbackData);
			}
			rewardCallback = null;
			rewardCallbackTag = null;
			rewardCallbackData = null;
		}

		/// <summary>
		/// Mobile and tablet entries share the same logical ID, so callers use a single ID on both
		/// device types.
		/// </summary>
		public static readonly List<AdUnitInfo> adUnits = new List<AdUnitInfo> {
			new AdUnitInfo(AdDeviceType.MOBILE, ID_REWARDED_VIDEO, "YOUR_REWARDED_MOBILE_AD_UNIT_ID", AdType.REWARDED_VIDEO),
			new AdUnitInfo(AdDeviceType.TABLET, ID_REWARDED_VIDEO, "YOUR_REWARDED_TABLET_AD_UNIT_ID", AdType.REWARDED_VIDEO),
		};
		
		public static readonly List<AdUnitInfo> facebookAdUnits = new List<AdUnitInfo> {
			new AdUnitInfo(AdDeviceType.MOBILE, TestAdConfig.REWARDED_VID, "YOUR_FACEBOOK_REWARDED_MOBILE_AD_UNIT_ID", AdType.REWARDED_VIDEO),
			new AdUnitInfo(AdDeviceType.TABLET, TestAdConfig.REWARDED_VID, "YOUR_FACEBOOK_REWARDED_TABLET_AD_UNIT_ID", AdType.REWARDED_VIDEO),
		};
	}
}
