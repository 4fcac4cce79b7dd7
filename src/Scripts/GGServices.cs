/*
 * Boots the game's service layer in two stages. Init stores an optional callback, subscribes to
 * the "ggapp-init-complete" event and starts GGApp with the A/B test and delete-data callbacks.
 * When that event arrives, InitGGAppCallback builds the ad adapter and a shared Nakama session,
 * registers the service set with the ServiceLocator, runs launch steps, sets isReady and invokes
 * the stored callback. The static getters are plain ServiceLocator lookups, so they return
 * whatever the locator holds for each interface at the moment of the call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.GGAnalytics.SDK;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Advertising;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.Framework.Services.CRMService;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework.Services.DataPolicy;
using BrataRen.Framework.Services.GameBackend;
using BrataRen.Framework.Services.ID;
using BrataRen.Framework.Services.Instogram;
using BrataRen.Framework.Services.InstrumentsSDK;
using BrataRen.Framework.Services.OFACIntegrationSDK;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.PushNotification;
using BrataRen.Framework.Core;
using BrataRen.Framework.SceneAttach;
using BrataRen.MergeDragons.BrataRen.Friends;
using Nakama;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace BrataRen.MergeDragons
{
	public static class GGServices
	{
		/// <summary>
		/// Set by Init and invoked at the end of InitGGAppCallback; it may stay null, which the
		/// null-conditional invoke allows.
		/// </summary>
		private static ConfigurationFunction  initCallback = null;
		/// <summary>
		/// Created in InitGGAppCallback and shared by the friend service, the cloud service and
		/// both OnAuthenticate handlers, so all of them work against the same session.
		/// </summary>
		private static GGNakamaSessionApi nakamaSession = null;

		// Flows
		
		public static bool isReady { get; private set; } = false;
		/// <summary>
		/// The listener is added before GGApp.Init, so a completion event dispatched during that
		/// call can still reach InitGGAppCallback.
		/// </summary>
		public static void Init(ConfigurationFunction i_initCallback = null)
		{
			initCallback = i_initCallback;

			EventDispatcher.AddEventListener(
				"ggapp-init-complete",
				InitGGAppCallback
			);
			
			ContextInitializer.Initialize();
			// The callbacks are passed in the order register success, register fail, exit test,
			// boot flow completed and delete data from device.
			GGApp.Init(
				new GGAppConfig(
					"mergedragonsa",
					OnABRegisterSuccess,
					OnABRegisterFail,
					OnABExitTest,
					OnABTestBootFlowCompleted,
					OnDeleteDataFromDeviceCallback 
				)
			);
		}

		

		// SERVICES
		private static void InitGGAppCallback(string i_eventType, Dictionary<string, object> i_payload)
		{
			// The load events are numbered in order: this one is step 1 and
			// "additional_services_init" at the end of the method is step 2.
			GGAnalyticsHelper.SendLoadEvent("core_services_init", 1);

			// Only the "REWARDED_VID" entry is passed in the string array, and the test-ads flag
			// comes from GGAds.SHOW_TEST_ADS.
			MoPubAdapter moPubAdapter = new MoPubAdapter(GGAds.adUnits, null, true, null,
				new string[]
				{
					"REWARDED_VID"
				}, GGAds.SHOW_TEST_ADS);
			// The analytics service is looked up before LoadServices runs, so it must already be
			// in the locator at this point.
			moPubAdapter.RegisterProvider(ServiceLocator.Instance.GetService<IAnalyticsService>());

			//Nakama Startup
			nakamaSession = new GGNakamaSessionApi(server);
			// On each authentication, the handler calls the "is_child" RPC with the user ID. A
			// status_code of 1 sets child_mode_on to 1, and -3 sets it to 0. Any other code, for
			// example 0, leaves the stored pref unchanged. Failures are logged and swallowed, so
			// an unreachable server does not affect the rest of the authentication.
			nakamaSession.OnAuthenticate += async (GGNakamaSessionApi session) =>
			{
				try
				{
					var serverId = GetUserService().GetUserID();
					var data = "{\"servogram_id\":\"" + serverId + "\"}";
					var response = await session.client.RpcAsync(session.session, "is_child", data);
					var jsonData = JsonConvert.DeserializeObject<GGNakamaFriendApi.Response>(response.Payload);
					var code = jsonData.status_code;
					if(code == 1)
						PlayerPrefs.SetInt("child_mode_on",1);
					if(code == -3)
						PlayerPrefs.SetInt("child_mode_on",0);
				}
				catch (Exception e)
				{
					//IGNORE IF NAKAMA SERVER IS OFF
					Debug.LogError(e);
				}
			};

			// This second handler runs on the same event and uploads camp and dragon data only
			// when a game is loaded and the cloud save is marked dirty.
			nakamaSession.OnAuthenticate += (GGNakamaSessionApi session) =>
			{
				if (Game.IsLoaded && GGNakamaCloudSave.IsDirty())
				{
					GGNakamaCloudSave.UploadCampAndDragons();
				}
			};

			// Set Up Services
			ServiceLocator.Instance.LoadServices(
				new Dictionary<Type, IService>
				{
					{typeof(IFacebook), new FacebookAdapterService(new string[] {"public_profile", "user_friends"})},
					{typeof(IAdvertising), moPubAdapter},
					{typeof(IGameBackendService), new GameBackendService()},
					{typeof(global::BrataRen.Framework.PushNotification.IPushNotification), PushNotificationService.GetPlatformService()},
					{typeof(ICRMService), new CRMService()},
					{typeof(IGameStatsService), new GameStatsService()},
					{typeof(IBundleService), new BundleService()},
					{typeof(ITimerService), new TimerService()},
					{typeof(ISocialModuleFriendService), new GGNakamaFriendService(nakamaSession)},
					{typeof(ICloudService), new GGNakamaCloudService(nakamaSession)},
					{typeof(IStartupLogging), new GGStartupLogging()},
					{typeof(IZIDService), new ZIDService()},
					{typeof(ICRMServiceForOffer), new WellezoCRMServiceForOffer()},
					{typeof(ICRMOfferManagementService), new CRMOfferManagementService()},
					{typeof(ICRMAttributeManagementService), new CRMAttributeManagementService()},
					{typeof(IAssetBundleService), new AssetBundleService()},
					{typeof(ICRMUserSegmentationService), new CRMUserSegmentationService()},
					{typeof(IInstogramService), new InstogramService()},
					{typeof(IInstrumentsSDKService), new InstrumentsSDKService()},
					{typeof(IOFACIntegrationService), new OFACIntegrationService()},
				}
			);
			
			// Inicializa o que precisa
			GGCloudSaveFix.OnLaunch(GetDB());
			// This runs after LoadServices, so the persisted A/B config can be read into context,
			// and the getters below resolve the newly registered services.
			GGABTestUtils.ReadPersistedABTestConfigToContext();
		
			GetBundleService().RefreshBundleData();
			GetFacebookAdapter().Initialize();
			
			GGUtils.CreateFPSCounter();
			
			// Crashlytics gets the same user ID that the "is_child" RPC sends.
			Fabric.Crashlytics.Crashlytics.SetUserIdentifier(GetUserService().GetUserID());

			// The fetch is asynchronous and only logs its outcome. On success the segments are
			// joined with trailing spaces, so ["a","b"] is logged as "a b ". isReady is set below
			// without waiting for the fetch.
			GetCRMUserSegmentationService().FetchUserSegments(
				() =>
				{
					Debug.Log("---------------->> FetchUserSegments.SUCCESS!!");
					List<String> segments = GetCRMUserSegmentationService().GetUserSegments();
					StringBuilder builder = new StringBuilder();
					foreach (string segment in segments)
					{
						builder.Append(segment+" ");
					}
					Debug.Log("---------------->> Segments: "+ builder);
				} , 
				() =>
				{
					Debug.Log("---------------->> FetchUserSegments.ERROR!!");
				}
			);
			
			// Set after every service has been registered and the launch steps have started, so
			// callers can rely on the getters once this is true.
			isReady = true;
			GGAnalyticsHelper.SendLoadEvent("additional_services_init", 2);
			
			// Called once the services are ready. A null callback set in Init is skipped.
			initCallback?.Invoke();
		}

		public static IOFACIntegrationService GetOFACService()
		{
			return ServiceLocator.Instance.GetService<IOFACIntegrationService>();
		}

		public static ICloudService GetCloudService()
		{
			return ServiceLocator.Instance.GetService<ICloudService>();
		}
		
		/// <summary>
		/// IPersistencyService is not in the dictionary loaded by InitGGAppCallback, so GetDB
		/// returns whatever the locator already holds for that type. The same holds for the user,
		/// analytics, GDPR, push-notification and A/B test getters below.
		/// </summary>
		public static IPersistencyService GetDB()
		{
			return ServiceLocator.Instance.GetService<IPersistencyService>();
		}
		public static IUserService GetUserService()
		{
			return ServiceLocator.Instance.GetService<IUserService>();
		}
		public static IAnalyticsService GetAnalytics()
		{
			return ServiceLocator.Instance.GetService<IAnalyticsService>();
		}
		public static IGDPRClientService GetGDPRService()
		{
			return ServiceLocator.Instance.GetService<IGDPRClientService>();
		}
		public static IFacebook GetFacebookAdapter()
		{
			return ServiceLocator.Instance.GetService<IFacebook>();
		}
		public static IPushNotification GetPushNotification()
		{
			return ServiceLocator.Instance.GetService<IPushNotification>();
		}
		public static IAdvertising GetAds()
		{
			return ServiceLocator.Instance.GetService<IAdvertising>();
		}
		public static IBundleService GetBundleService()
		{
			return ServiceLocator.Instance.GetService<IBundleService>();
		}
		public static ITimerService GetTimerService()
		{
			return ServiceLocator.Instance.GetService<ITimerService>();
		}
		public static IGameStatsService GetGameStatsService()
		{
			return ServiceLocator.Instance.GetService<IGameStatsService>();
		}
		public static IGameBackendService GetGameBackendService()
		{
			return ServiceLocator.Instance.GetService<IGameBackendService>();
		}

		public static IABTestService GetABTestService()
		{
			return ServiceLocator.Instance.GetService<IABTestService>();
		}

		public static ISocialModuleFriendService GetFriendService()
		{
			return ServiceLocator.Instance.GetService<ISocialModuleFriendService>();
		}

		public static ICRMService GetCRMService()
		{
			return ServiceLocator.Instance.GetService<ICRMService>();
		}

		public static IStartupLogging GetStartupLogging()
		{
			return ServiceLocator.Instance.GetService<IStartupLogging>();
		}

		public static ICRMServiceForOffer GetWellezoCrmServiceForOffer()
		{
			return ServiceLocator.Instance.GetService<ICRMServiceForOffer>();
		}

		public static ICRMOfferManagementService GetCRMOfferService()
		{
			return ServiceLocator.Instance.GetService<ICRMOfferManagementService>();
		}

		public static ICRMAttributeManagementService GetCRMAttributeService()
		{
			return ServiceLocator.Instance.GetService<ICRMAttributeManagementService>();
		}
		
		public static IZIDService GetZIDService()
		{
			return ServiceLocator.Instance.GetService<IZIDService>();
		}

		public static IAssetBundleService GetAssetBundleService()
		{
			return ServiceLocator.Instance.GetService<IAssetBundleService>();
		}

		public static ICRMUserSegmentationService GetCRMUserSegmentationService()
		{
			return ServiceLocator.Instance.GetService<ICRMUserSegmentationService>();
		}

		public static IInstogramService GetInstogramService()
		{
			return ServiceLocator.Instance.GetService<IInstogramService>();
		}

		#region AB Test

		/// <summary>
		/// Persists the newly registered test config and loads it into context.
		/// ReadPersistedABTestConfigToContext restores it on later launches.
		/// </summary>
		private static void OnABRegisterSuccess(ABTestInstanceData i_testInstanceData)
		{
			GGABTestUtils.PersistAndLoadToContextABTestConfigOnRegisterSuccess();
		}

		/// <summary>
		/// A failed registration and an exited test both clear all stored A/B data, so no stale
		/// config is restored at the next launch.
		/// </summary>
		private static void OnABRegisterFail(int i_errorCode, string i_errorMessage)
		{
			GGABTestUtils.DeleteAllABTestData();
		}

		private static void OnABExitTest(string i_testKey, string i_extraPayload = null)
		{
			GGABTestUtils.DeleteAllABTestData();
		}

		private static void OnABTestBootFlowCompleted()
		{
			
		}

		
		private static void OnCRMRedeemGiftSuccess()
		{
		}

		private static void OnCRMRedeemGiftFail()
		{
		}

		#endregion
		
		#region OnDeleteDataFromDeviceCallback

		/// <summary>
		/// Saving is disabled first so nothing writes the data back while it is being removed. Then
		/// the binary save files, sync data, database and PlayerPrefs are cleared, and
		/// PlayerPrefs.Save flushes the deletion to disk. Analytics data is destroyed later by a
		/// coroutine.
		/// </summary>
		public static void OnDeleteDataFromDeviceCallback()
		{
			SaveLoad.SAVE_DISABLED = true;
			GGSaveLoad.localManager.DeleteAllBinaryFiles();
			GGSyncManager.Instance.ClearAllData();
			GetDB().DeleteAll();
			PlayerPrefs.DeleteAll();
			PlayerPrefs.Save();
			SceneAttachment.AttachCoroutine(DestroyAnalyticsWhenEmpty());
		}
		
		/// <summary>
		/// Yields one frame at a time while GA still has pending events, so queued events are
		/// handled before the analytics data is destroyed.
		/// </summary>
		private static IEnumerator DestroyAnalyticsWhenEmpty()
		{
			while (GA.HasPendingEvents())
				yield return null;
			GetAnalytics().DestroyAnalyticsData();
		}

		#endregion
		
		/// <summary>
		/// A static field initializer, so it is assigned before any static member runs and is ready
		/// when InitGGAppCallback creates the session. The connection uses TLS on port 443.
		/// </summary>
		static GGNakamaSessionApi.ServerProfile server = new GGNakamaSessionApi.ServerProfile()
		{
			host = "game-server.example",
			port = 443,
			isSecure = true,
			serverKey = "YOUR_SERVER_KEY"
		};
		private static LogWriter logger = GGLogger.GetLogWriter(typeof(GGServices));
	}

}
