/*
 * Exposes the game's social backend calls (profiles, camp data, friends, blocking, gifts,
 * suggestions) as a module that checks each request and forwards it to an adapter. Awake picks the
 * adapter from a factory using an adapter name stored in the shared context, and Destroy clears
 * it. Every public call runs the same gate: it rejects the request through its ErrorCallback when
 * the adapter is missing or the player is unauthenticated, stamps the requester's user id, then
 * runs the request's own Validate. Every forwarding method returns void, so rejections reach
 * callers only through the request's ErrorCallback.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.GameBackend;
using System;
using UnityEngine;
using BrataRen.Framework.Services.GameBackend.LiveEvent;


namespace BrataRen.MergeDragons
{
    public class MDSocialGBSModule : AbstractGameBackendServiceModule
    {
        /// <summary>
        /// Null until Awake runs and again after Destroy; validateRequest checks it on each call,
        /// so requests sent in those windows fail through their ErrorCallback.
        /// </summary>
        IMDSocialRemoteAdapter adapter = null;

        public override void Awake()
        {

            // The as cast yields null when the context holds no string under that key; the factory
            // receives that null as is.
            String backendAdapter = Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as String;
            this.adapter = MDSocialRemoteAdapterFactory.GetMDSocialRemoteAdapter(backendAdapter);

            this.status = EnumModuleStatus.AWAKE;
            if (this.logger != null)
            {
                this.logger.Info("GameBackendService MergeDragons Social GameBackendService module is awake!");
            }
        }

        public override void Start()
        {
            // Start only updates status and logs, so the adapter must already be chosen in Awake
            // for later calls to reach the backend.
            this.status = EnumModuleStatus.STARTED;
            if (this.logger != null)
            {
                this.logger.Info("GameBackendService MergeDragons Social GameBackendService module is started!");
            }
        }

        public override void Destroy()
        {
            // With the adapter cleared, any later request fails at validateRequest's adapter check
            // and its ErrorCallback instead of reaching a backend.
            this.adapter = null;
            this.status = EnumModuleStatus.DESTROYED;
            if (this.logger != null)
            {
                this.logger.Info("MergeDragons Social GameBackendService module is destroyed!");
            }
        }

        /// <summary>
        /// Each public method below has the same shape: run the shared gate and forward the same
        /// request object to the matching adapter method only if it passes; a rejected request is
        /// not forwarded and the method returns normally.
        /// </summary>
        public void EnableSocialModuleForPlayer(EnableSocialModuleForPlayerRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.EnableSocialModuleForPlayer(i_request);
            }
        }

        public void GetPlayerProfileByID(GetPlayerProfileByIDGBSRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetPlayerProfileByID(i_request);
            }
        }

        public void GetPlayerProfileByIDList(GetPlayerProfileByIDListGBSRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetPlayerProfileByIDList(i_request);
            }
        }

        public void GetPlayerProfileByTag(GetPlayerProfileByTagGBSRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetPlayerProfileByTag(i_request);
            }
        }

        public void UpdatePlayerProfileCampName(UpdatePlayerProfileCampNameRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.UpdatePlayerProfileCampName(i_request);
            }
        }

        public void UpdatePlayerProfilePictureURL(UpdatePlayerProfilePictureURLRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.UpdatePlayerProfilePictureURL(i_request);
            }
        }
        public void UpdatePlayerProfileCampData(UpdatePlayerProfileCampDataRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.UpdatePlayerProfileCampData(i_request);
            }
        }
        public void UpdatePlayerMetaProfile(UpdatePlayerMetaProfileRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.UpdatePlayerMetaProfile(i_request);
            }
        }

        public void GetPlayerCampData(GetPlayerCampDataRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetPlayerCampData(i_request);
            }
        }

        public void AddPlayerAsFriend(AddPlayerAsFriendRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.AddPlayerAsFriend(i_request);
            }
        }

        public void SendFriendRequest(SendFriendRequestRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.SendFriendRequest(i_request);
            }
        }

        public void RespondFriendRequest(RespondFriendRequestRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.RespondFriendRequest(i_request);
            }
        }

        public void BlockPlayer(BlockPlayerRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.BlockPlayer(i_request);
            }
        }

        public void UnblockPlayer(UnblockPlayerRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.UnblockPlayer(i_request);
            }
        }

        public void RemoveFriend(RemoveFriendRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.RemoveFriend(i_request);
            }
        }

        public void SendGift(SendGiftRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.SendGift(i_request);
            }
        }

        public void GetFriendLists(GetFriendListsRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetFriendLists(i_request);
            }
        }

        public void GetGiftLists(GetGiftListsRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetGiftLists(i_request);
            }
        }

        public void RespondGiftRequest(RespondGiftRequestRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.RespondGiftRequest(i_request);
            }
        }

        public void RespondGiftRequestBulk(RespondGiftRequestBulkRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.RespondGiftRequestBulk(i_request);
            }
        }

        public void GetFriendRequests(GetFriendRequestsRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetFriendRequests(i_request);
            }
        }

        public void GetRandomFriendSuggestions(GetRandomFriendSuggestionsRequest i_request)
        {
            if (this.validateRequest(i_request))
            {
                this.adapter.GetRandomFriendSuggestions(i_request);
            }
        }

        // returns true if the request is validated, false otherwise.
        // if false, error callback is triggered with an error message.
        private bool validateRequest(BaseMDGBSRequest i_request)
        {
            // A null request has no ErrorCallback to report through, so this case throws instead
            // of returning false.
            if (i_request == null)
            {
                throw GGExceptionHelper.CreateException(
                    10000,
                    "GBS module request cannot be null [source:" + this.GetType().Name + "]",
                    null);
            }

            if (this.adapter == null)
            {
                // Messages embed the module and request type names, e.g.
                // [module:MDSocialGBSModule][request:SendGiftRequest], which identifies the
                // failing call.
                i_request.ErrorCallback.Invoke(new GameBackendServiceException("Adapter is not set on module. [module:" + this.GetType().Name + "][request:" + i_request.GetType().Name + "]"));
                return false;
            }

            // Checked before enrichment, so an unauthenticated request never has its requester id
            // filled in.
            if (GameBackend.AuthenticationModule.IsAuthenticated == false)
            {
                i_request.ErrorCallback.Invoke(new GameBackendServiceException("You must authenticate to the backend service first. [module:" + this.GetType().Name + "][request:" + i_request.GetType().Name + "]"));
                return false;
            }

            // Enrichment runs before Validate, so a request whose validation needs
            // RequesterGGClientID sees it already set.
            enrichRequest(i_request);

            if (!i_request.Validate())
            {
                // Rejection here comes from the request type's own rules, after the module-level
                // checks above have passed.
                i_request.ErrorCallback.Invoke(new GameBackendServiceException("Request cannot be valdiated. [module:" + this.GetType().Name + "][request:" + i_request.GetType().Name + "]"));
                return false;
            }

            // Reached only when all checks passed and the request carries the current user's id.
            return true;
        }

        /// <summary>
        /// Overwrites any RequesterGGClientID the caller set with the id from the user service.
        /// </summary>
        private static void enrichRequest(BaseMDGBSRequest i_request)
        {
            if (i_request != null)
            {
                //Pass the logged in player's ggclientid. This is necessary for the adapter.
                i_request.RequesterGGClientID = GGServices.GetUserService().GetUserID();
            }
        }
    }
}
