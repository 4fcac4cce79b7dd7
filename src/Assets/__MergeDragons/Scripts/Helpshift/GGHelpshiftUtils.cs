/*
 * Opens the Helpshift FAQ screen with contact always enabled and a metadata map. The map describes
 * the player's purchases, gems, progress, cloud save, identities, app build and sync state, and
 * GetMetadataMap gathers these values from the game's services and metric stores on every call.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.SocialNetwork.Facebook;
using BrataRen.MergeDragons;
using UnityEngine;

public static class GGHelpshiftUtils
{
    public static void ShowHelpshift()
    {
        var options = new Dictionary<string, object>();
        options.Add("hs-custom-metadata", GetMetadataMap());
        options.Add("enableContactUs", "always");
        Helpshift.HelpshiftSdk.getInstance().showFAQs(options);
    }

    public static Dictionary<string, object> GetMetadataMap()
    {
        var fb_id        = string.Empty;

        IFacebook fb = GGServices.GetFacebookAdapter();
        // The Facebook id stays empty unless the user is logged in and profile data is available.
        if (fb.IsLoggedIn())
        {
            var user_fb = fb.GetMe();
            if (user_fb != null)
                fb_id = user_fb.Id;
        }

        // Loads saved metrics first if InnerMetrics has no data object yet, so the reads below
        // have values.
        if (InnerMetrics.GetSaveDataObject() == null)
        {
            InnerMetrics.Init(GGSaveLoad.LoadMetrics());
        }


        var map = new Dictionary<string, object>();

        map.Add("iap_spent_amount_dollars", InnerMetrics.DollarsSpentVerified);
        map.Add("iap_num_purchase_made", InnerMetrics.NumPurchasesMade);

        // Days since the most recent purchase, treating the timestamp difference as seconds:
        // 172,800 gives 2.0. The key is omitted when no purchase time is recorded.
        if (InnerMetrics.MostRecentSpend != null)
            map.Add("iap_most_recent_purchase", TimeSpan.FromSeconds((ulong)new TimeStamp() - (ulong)InnerMetrics.MostRecentSpend).TotalDays);
        map.Add("iap_verification_failed", InnerMetrics.HasEverFailedIapVerification);

        map.Add("gems_spent", InnerMetrics.GemsSpent);
        map.Add("gems_purchased", InnerMetrics.GemsPurchased);
        map.Add("gems_amount", Currencies.GetCurrencyAmount(CurrencyID.Premium));

        if (InnerMetrics.FirstSession != null)
        {
            // Days played since the first session, using the same seconds difference, truncated to
            // int before conversion.
            map.Add("engage_days_played", new TimeSpan(0, 0, (int)((ulong)TimeStamp.Current - (ulong)InnerMetrics.FirstSession)).TotalDays);
        }
        map.Add("engage_dragon_power", LevelDataManager.GetTotalDragonPowerInAllCamps());
        map.Add("engage_total_stars", LevelDataManager.TotalStarsEarned);

        map.Add("cloud_save_active", Game.Instance.CloudSaveManager.isActive);

        map.Add("facebook_id", fb_id);
        map.Add("servogram_id", BrataRen.MergeDragons.GGServices.GetUserService().GetUserID());

        map.Add("app_version", BrataRen.Framework.Core.App.GGApp.AppVersion);
        map.Add("app_build", BrataRen.Framework.Core.App.GGApp.AppBuildNumber);

        // The sync fields are sent as strings, with "none" in place of empty error values.
        map.Add("sync_connected", GGSyncManager.Instance.IsConnected().ToString());
        map.Add("sync_error_code", !string.IsNullOrEmpty(GGSyncManager.Instance.ErrorCode) ? GGSyncManager.Instance.ErrorCode : "none");
        map.Add("sync_error_message", !string.IsNullOrEmpty(GGSyncManager.Instance.ErrorMessage) ? GGSyncManager.Instance.ErrorMessage : "none");

        return  map;
    }
}
