using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Advertising
{
    /// <summary>
    /// In Reward Received, ad network send amount and currency type information.
    /// </summary>
    public class RewardReceivedEventData : AdEventData
    {
        /**************************** DATA ***************************/
        public string currencyType { get; internal set; }
        /// <summary>
        /// Only code in this assembly can set this value. It is 0 unless a value was given to the
        /// constructor or set later.
        /// </summary>
        public float amount { get; internal set; }
        /*************************************************************/

        /// <summary>
        /// Default constructor. <br/>
        /// This constructor is needed when an object is decoded. 
        /// </summary>
        public RewardReceivedEventData()
        {
        }

        /// <summary>
        /// Constructor that takes data as a parameter. <br></br>
        ///
        /// - Standard Constructor for RewardReceivedEventData <br/>
        /// - AdUnitInfo : Mobile/Tablet, videoId, videoKey, AdType
        ///                (The order of the parameters is on the right.) <br/>
        /// - networkName : AdNetwork Type <br/>
        /// - currencyType : currency type to reward user <br/>
        /// - amount : currency amount to reward user
        /// </summary>
        public RewardReceivedEventData(AdUnitInfo       adUnitInfo,
                                       string           networkName = null,
                                       Dictionary<string, object> networkData = null,
                                       string           currencyType = null,
                                       float?           amount = null) : base(adUnitInfo, networkName, networkData)
        {
            this.currencyType = currencyType;
            // A null amount leaves the value at 0, so a missing amount cannot be told apart from a
            // zero reward. Base fields are already set by the base constructor before this line
            // runs.
            if (amount != null) this.amount = (float)amount;
        }
    }
}
