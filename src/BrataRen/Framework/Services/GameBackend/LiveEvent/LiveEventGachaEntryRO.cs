namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of entries of live event's gacha data
    /// </summary>
    public class LiveEventGachaEntryRO {

        /// <summary>
        /// Reward ID of this entry. It can either correspond to a reward ID, or a currency ID (depending on the backend implementation)
        /// </summary>
        /// <value>Reward ID</value>
        public string RewardId {get; set;}

        /// <summary>
        /// Weight of the reward in this entry
        /// </summary>
        /// <value>Weight</value>
        public int Weight {get; set;}

        /// <summary>
        /// How many rewards should the client receive once getting rewards from this gacha tier
        /// </summary>
        /// <value>Quantity of reward in this entry</value>
        public int Quantity {get; set;}

        /// <summary>
        /// The public parameterless constructor lets Newtonsoft.Json create entries while
        /// deserializing a live event and then set properties by name.
        /// </summary>
        public LiveEventGachaEntryRO() { }

        /// <summary>
        /// Values are stored as given. No range check is made, so zero or negative weight and
        /// quantity pass through.
        /// </summary>
        public LiveEventGachaEntryRO(string i_rewardId, int i_weight, int i_quantity) {
            RewardId = i_rewardId;
            Weight = i_weight;
            Quantity = i_quantity;
        }
    }
}
