using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Logger;
using System;
using System.Collections.Generic;
#if (USE_SPIN_SERVICE)
using BrataRen.Framework.Services.CRMService.Matryoshka;
#endif
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.User;
using BrataRen.Framework.Services.CRMService.WellezoEOS;
using BrataRen.Framework.Services.CRMService.UserSegmentation;
#if UNITY_IOS
using UnityEngine.iOS;
#endif


namespace BrataRen.Framework.Services.CRMService
{
    public class CRMService : AbstractService, ICRMService
    {

		#region Member Variables
		//########### COMMON ##############
		private ICRMServiceAPIAdapter adapter;

		[ServiceDependency(typeof(IUserService))]
		private IUserService userService = null;
		private bool isServerAttributesEnabled = false;
		#endregion

		#region Constructors
        public CRMService() : base(new CRMServiceContextDef())
        { }
        #endregion

        #region IService
        public override void Awake()
        {
            adapter = new BrataRenCRMServiceAPIAdapter();
        }
        public override void Start()
		{
		}

		public override void Destroy()
        {
        }
#endregion

#region Operations
		public void RedeemPromoCode(string i_codeToRedeem, Action i_successCallback, Action i_errorCallback)
		{
			if (!string.IsNullOrEmpty(i_codeToRedeem) && i_successCallback != null && i_errorCallback != null)
			{
				RedeemCodeRESTRequest redeemCodeRequest = new RedeemCodeRESTRequest();
				redeemCodeRequest.AppID = GGApp.AppID;
				redeemCodeRequest.AppVersion = GGApp.AppVersion;
				redeemCodeRequest.Header = null;
				redeemCodeRequest.Platform = GGApp.PlatformStr;
				redeemCodeRequest.SDKVersion = "1.1.1";
				redeemCodeRequest.UserID = userService.GetUserID();
				redeemCodeRequest.Code = i_codeToRedeem;

				adapter.RedeemCode(redeemCodeRequest, (RedeemCodeRESTResponse i_successResponse, string i_rawResponse) =>
				{
					if (i_successResponse.Validate())
					{
						//Do the mapping
						Dictionary<string, ICRMServiceRedeemCodeImpl> map = Context.Context.GetInstance().GetData("ctx/crmservice", "redeemcodeimpl") as Dictionary<string, ICRMServiceRedeemCodeImpl>;
						bool redeemedCodeFinalized = false;
						if (map != null && map.Count > 0 && map.ContainsKey(i_successResponse.RedeemedCode.Product) && map[i_successResponse.RedeemedCode.Product] != null)
						{
							redeemedCodeFinalized = map[i_successResponse.RedeemedCode.Product].CompleteRedeem(i_successResponse.RedeemedCode);
						}

						//Check result
						if (redeemedCodeFinalized)
						{
							i_successCallback();
						}
						else
						{
							i_errorCallback();
						}
					}
					else
					{
						i_errorCallback();
					}
				}, (GGRESTErrorResponse i_errorResponse, string i_rawResponse) =>
				{
					i_errorCallback();
				});
			}
			else if (i_errorCallback == null)
			{
				//Invalid method call result
				throw GGExceptionHelper.CreateException(10000, "CRMService.RedeemPromoCode method cannot be executed! errorCallback cannot be found! [source:" + this.GetType().Name + "]");
			}
			else
			{
				i_errorCallback();
			}
		}

		public void RedeemGift(Action i_successCallback, Action i_errorCallback)
		{
			if (i_successCallback != null && i_errorCallback != null)
			{
				RedeemGiftRESTRequest redeemRequest = new RedeemGiftRESTRequest();
				redeemRequest.AppID = GGApp.AppID;
				redeemRequest.AppVersion = GGApp.AppVersion;
				redeemRequest.Header = null;
				redeemRequest.Platform = GGApp.PlatformStr;
				redeemRequest.SDKVersion = "1.1.1";
				redeemRequest.UserID = userService.GetUserID();

				adapter.RedeemGift(redeemRequest, (RedeemGiftRESTResponse i_successResponse, string i_rawResponse) =>
				{
					if (i_successResponse.Validate())
					{
						//Do the mapping
						ICRMServiceRedeemGiftImpl impl = Context.Context.GetInstance().GetData("ctx/crmservice", "redeemgiftimpl") as ICRMServiceRedeemGiftImpl;
						bool giftFinalized = false;
						if (impl != null)
						{
							giftFinalized = impl.CompleteRedeem(i_successResponse.Gifts);
						}

						//Check result
						if (giftFinalized)
						{
							i_successCallback();
						}
						else
						{
							i_errorCallback();
						}
					}
					else
					{
						i_errorCallback();
					}
				}, (GGRESTErrorResponse i_errorResponse, string i_rawResponse) =>
				{
					i_errorCallback();
				});
			}
			else if (i_errorCallback == null)
			{
                //Invalid method call result
                throw GGExceptionHelper.CreateException(10000, "CRMService.RedeemGift method cannot be executed! errorCallback cannot be found! [source:" + this.GetType().Name + "]");
			}
			else
            {
				i_errorCallback();
            }
		}
		
		public void GetServerUserAttributes(Action<Dictionary<string, object>> i_successCallback, Action i_errorCallback)
		{
			if (i_successCallback != null && i_errorCallback != null)
			{
				GetUserAttributesRESTRequest request = new GetUserAttributesRESTRequest();
				request.AppID = GGApp.AppID;
				request.AppVersion = GGApp.AppVersion;
				request.Header = null;
				request.Platform = GGApp.PlatformStr;
				request.SDKVersion = "1.1.1";
				request.UserID = userService.GetUserID();
				request.Payload = CRMServiceConsts.Config.PAYLOAD;

				adapter.GetUserAttributes(request, (GetUserAttributesRESTResponse i_successResponse, string i_rawResponse) =>
				{
					if (i_successResponse.Validate())
					{
						try
						{
							Dictionary<string, object> attributes = new Dictionary<string, object>();
							foreach (KeyValuePair<string, object> kvp in i_successResponse.Data)
							{
								attributes[kvp.Key] = kvp.Value;
							}

							//Check result
							i_successCallback(attributes);
						}
						catch (Exception exception)
						{
							this.debug.Critical("Could not parse response data. Error details: " + exception.Message);

							//Check result
							i_successCallback(new Dictionary<string, object>());
						}
					}
					else
					{
						i_errorCallback();
					}
				},
				(GGRESTErrorResponse i_errorResponse, string i_rawResponse) =>
				{
					this.debug.Critical("Could not get the data from server. Error response: " + i_rawResponse);
					i_errorCallback();
				});
			}
			else if (i_errorCallback == null)
			{
				//Invalid method call result
				throw GGExceptionHelper.CreateException(10000, "CRMService.GetServerUserAttributes method cannot be executed! errorCallback cannot be found! [source:" + this.GetType().Name + "]");
			}
			else
			{
				i_errorCallback();
			}
		}

		public void SetUserAttributesEnabled(bool i_enabled)
        {
			this.isServerAttributesEnabled = i_enabled;
        }

		public bool IsUserAttributesEnabled()
        {
			return this.isServerAttributesEnabled;
        }
#endregion

	}
}
