using System;
using System.Collections.Generic;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.Analytics;
using BrataRen.Framework.Services.InstrumentsSDK;
using UnityEngine;

namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
	/// <summary>
	/// Resolves the client's OFAC status from its public IP and caches it. Every failure path
	/// reports "enabled" through the success callback, and the error callback passed in is never
	/// invoked by this class.
	/// </summary>
	public class OFACIntegrationService : AbstractService, IOFACIntegrationService
	{
		[ServiceDependency(typeof(IInstrumentsSDKService))]
		private IInstrumentsSDKService instrumentsSdkService;

		[ServiceDependency(typeof(IAnalyticsService))]
		private IAnalyticsService analyticsService;

		private string internalOFACStatus;

		private IOFACAdapter adapter;

		private double remoteLastCalledTime;
		
		private bool forceRemoteCheck;

		public OFACIntegrationService() : base(null)
		{
			
		}
		
		public void Awake()
		{
			
			this.adapter = new OFACWellezoAdapter();
		}

		/// <summary>
		/// The first check here fills the cache, so later purchase-time calls can be answered from
		/// internalOFACStatus without a request.
		/// </summary>
		public void Start()
		{
			//Let's do the first call that probably is already too delayed, but at least its safer.
			//We should be getting the IP since instrumentsSDK should also be doing their stuff.
			this.CheckStatusForClient(s => {
					DebugLog.Debug($"OFAC Wellezo initial check result status: {s}"); 
				},
				() => { DebugLog.Debug($"OFAC Wellezo initial check failed!!!"); });
		}


		public void Destroy()
		{
		}

		/// <summary>
		/// Only thrown exceptions reach i_errorCallback. A null response is reported as "error"
		/// through the success callback.
		/// </summary>
		public async void CheckIP(string i_ipToCheck, Action<string> i_successCallback, Action i_errorCallback)
		{
			try
			{
				var resp = await adapter.CheckIP(new CheckIPRequest(i_ipToCheck));
				if (resp != null && !string.IsNullOrEmpty(resp.ClientOFACStatus))
				{
					i_successCallback(resp.ClientOFACStatus);
				}
				else
				{
					i_successCallback("error");
				}
				
			}
			catch (Exception)
			{
				i_errorCallback();
			}
		}
		
		public void CheckStatusForClient(Action<string> i_successCallback, Action i_errorCallback)
		{


			// realtimeSinceStartup is in seconds and ignores timeScale, so 600 below is ten real
			// minutes.
			var currentElapsedTime = Time.realtimeSinceStartup;
			
			//This clients calls this method for every IAP action, so in the case we already called a remote ofac check, there's no need to repeat it, so we cache it.
			//We call the remote check again in the case it has been more than 10 minutes, so the IP can be updated in the database as well.
			if (this.forceRemoteCheck || 
			    string.IsNullOrEmpty(this.internalOFACStatus) ||
			    this.internalOFACStatus=="error" ||
				(this.remoteLastCalledTime > 0 && (currentElapsedTime - this.remoteLastCalledTime) > 600))
			{
				// remoteLastCalledTime stays 0 until the first remote call, so the 600-second
				// refresh only applies after one. While a request is in flight the status is still
				// empty, so overlapping calls each go remote.
				this.remoteLastCalledTime = Time.realtimeSinceStartup;
				this.remoteCheckStatusForClient(i_successCallback, i_errorCallback);
			}
			else {
				i_successCallback(this.internalOFACStatus);
			}

			// Cleared on both branches, so a forced check covers exactly one call.
			this.forceRemoteCheck = false;
		}

		private void remoteCheckStatusForClient(Action<string> i_successCallback, Action i_errorCallback)
		{
			// Captured by every callback below, and each one assigns it before invoking
			// i_successCallback.
			string returnOFACStatus = null;
			if (this.instrumentsSdkService != null)
			{
				instrumentsSdkService.GetPublicIP(async i_ip =>
				{
					this.CheckIP(i_ip, i_ofacStatus =>
						{
							this.internalOFACStatus = i_ofacStatus;
							if (!string.IsNullOrEmpty(this.internalOFACStatus))
							{
								if (this.internalOFACStatus == "enabled" || this.internalOFACStatus == "blocked")
								{
									returnOFACStatus = this.internalOFACStatus;
								}
								else
								{
									// Callers see "enabled" while internalOFACStatus keeps
									// "error", which makes the next CheckStatusForClient call go
									// remote again.
									returnOFACStatus = "enabled"; //.error and unknown cases 
								}
							}
							else
							{
								returnOFACStatus = "enabled"; //fallback
							}

							i_successCallback.Invoke(returnOFACStatus);
							this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
						},
						() =>
						{
							//let's just apply another fallback and give success with our default choice: "enabled"
							this.internalOFACStatus = "error";
							returnOFACStatus = "enabled";
							i_successCallback.Invoke(returnOFACStatus);
							this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
						});
				}, () =>
				{
					//errors in getting IP for client shouldnt count as error records in ofac backend, but to keep a trace we use "enabled" phony status
					this.internalOFACStatus = "error";
					returnOFACStatus = "enabled";
					i_successCallback.Invoke(returnOFACStatus);
					this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
				});
			}
			else
			{
				// Marked "error" so the next call retries, by which time this lookup may have
				// supplied the IP service.
				this.internalOFACStatus = "error";
				this.instrumentsSdkService = ServiceLocator.Instance.GetService<IInstrumentsSDKService>();
				returnOFACStatus = "enabled";
				i_successCallback.Invoke(returnOFACStatus);
				this.sendOFACStatusAnalyticsEvent(returnOFACStatus);
			}
		}

		private void sendOFACStatusAnalyticsEvent(string i_ofacStatus)
		{
			if (this.analyticsService != null)
			{
				this.analyticsService.TrackEvent("ofac_iap_status", new Dictionary<string, string>()
				{
					{ "type", i_ofacStatus }
				});
			}
		}

	}
}
