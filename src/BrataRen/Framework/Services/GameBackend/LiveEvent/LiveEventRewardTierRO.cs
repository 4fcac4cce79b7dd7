namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of live event's reward tiers
    /// </summary>
    public class LiveEventRewardTierRO {

        /// <summary>
        /// Associated Tier number (tier1, tier2, gold, etc)
        /// </summary>
        /// <value>Tier number</value>
        public int Tier {get; set;}

        /// <summary>
        /// Associated RewardObject ID
        /// </summary>
        /// <value>RewardObject</value>
        public string RewardObjectID {get; set;}

        /// <summary>
        /// Tier is a plain int. This class enforces neither unique nor ordered tier numbers.
        /// </summary>
        public LiveEventRewardTierRO() { }

        /// <summary>
        /// Values are stored as given, with no validation of tier or id.
        /// </summary>
        public LiveEventRewardTierRO(int i_tier, string i_rewardObjectID) {
            Tier = i_tier;
            RewardObjectID = i_rewardObjectID;
        }
    }
}
