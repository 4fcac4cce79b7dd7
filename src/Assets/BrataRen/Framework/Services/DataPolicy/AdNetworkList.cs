/*
 * Serializable bundle of three ad network name lists: one supplied by the caller, plus two fixed
 * lists defined once as static fields and handed to every instance.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.DataPolicy
{
    [Serializable]
    public class AdNetworkList
    {
        public List<string> localNetworkList;
        public List<string> partnerNetworkList;
        public List<string> mopubPartnerNetworkList;

        /// <summary>
        /// readonly only stops the field being reassigned; the list itself can still be changed.
        /// The constructor gives every instance this same List object, so adding to
        /// partnerNetworkList on one instance changes it for all instances.
        /// </summary>
        private static readonly List<string> partnerList = new List<string> {
            "adcolony",
            "admob",
            "aerserv",
            "applovin",
            "baidu",
            "chartboost",
            "conversant",
            "doubleclick",
            "fyber",
            "inmobi",
            "ironsource",
            "mopub",
            "oath",
            "salesforce",
            "smaato",
            "tapjoy",
            "unity",
            "vungle",
            "yeahmobi"
        };
        /// <summary>
        /// Shared the same way as partnerList, through mopubPartnerNetworkList.
        /// </summary>
        private static readonly List<string> mopubPartnerList = new List<string> {
            "adcolony",
            "applovin",
            "chartboost",
            "conversant",
            "facebook",
            "flurry",
            "ironsource",
            "lifestreet",
            "mobfox",
            "mobilecore",
            "onemobile",
            "tapjoy",
            "unity",
            "vungle"
        };

        public AdNetworkList(List<string> localNetworkList)
        {
            // The reference is kept as given, with no copy and no null check, so later changes the
            // caller makes to its list show up here.
            this.localNetworkList = localNetworkList;
            partnerNetworkList = partnerList;
            mopubPartnerNetworkList = mopubPartnerList;
        }

    }
}
