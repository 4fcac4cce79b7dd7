using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of live event's reward data
    /// </summary>
    public class LiveEventRewardRO {

        /// <summary>
        /// ID of the reward
        /// </summary>
        /// <value>ID of the reward</value>
        public string ID {get; set;}

        /// <summary>
        /// Tiers of reward
        /// </summary>
        /// <value>Tiers of reward</value>
        public List<LiveEventRewardTierRO> Tiers {get; set;}

        /// <summary>
        /// Tiers stays null here and in the single-argument constructor, so readers must allow for
        /// a null list.
        /// </summary>
        public LiveEventRewardRO() { }

        public LiveEventRewardRO(string i_id) {
            ID = i_id;
        }

        /// <summary>
        /// The tier list is stored by reference, so later changes to the caller's list show up
        /// here.
        /// </summary>
        public LiveEventRewardRO(string i_id, List<LiveEventRewardTierRO> i_tiers) {
            ID = i_id;
            Tiers = i_tiers;
        }
    }
}
