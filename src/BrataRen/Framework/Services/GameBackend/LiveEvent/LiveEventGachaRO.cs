using System.Collections.Generic;

namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of live event's gacha data.
    /// </summary>
    public class LiveEventGachaRO {

        /// <summary>
        /// Dictionary of gacha tiers of a live event.
        /// </summary>
        /// <value>Gacha tiers</value>
        public Dictionary<string, LiveEventGachaTierRO> GachaTierMap { get; set;}

        /// <summary>
        /// Starts with an empty map so callers can add tiers without a null check. Deserialization
        /// may replace it.
        /// </summary>
        public LiveEventGachaRO() {
            GachaTierMap = new Dictionary<string, LiveEventGachaTierRO>();
        }

        /// <summary>
        /// The given map is stored by reference, not copied, and null stays null.
        /// </summary>
        public LiveEventGachaRO(Dictionary<string, LiveEventGachaTierRO> i_gachaTierMap) {
            GachaTierMap = i_gachaTierMap;
        }
    }
}
