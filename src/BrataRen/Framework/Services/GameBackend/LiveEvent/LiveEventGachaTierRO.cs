namespace BrataRen.Framework.Services.GameBackend.LiveEvent {
    /// <summary>
    /// Read only class defining properties of a single gacha tier of a live event.
    /// </summary>
    public class LiveEventGachaTierRO {

        /// <summary>
        /// Prefab name of the gacha in this tier.
        /// </summary>
        /// <value>Prefab name of the gacha</value>
        public string PrefabName {get; set;}

        /// <summary>
        /// Cost of getting a reward from this gacha tier
        /// </summary>
        /// <value>Cost</value>
        public int Cost {get; set;}

        /// <summary>
        /// Minimum resources (coin, gem, energy, etc.) a player needs to have before getting rewards from this gacha tier
        /// </summary>
        /// <value>Minimum resource level</value>
        public int MinResource {get; set;}

        /// <summary>
        /// Maximum resources (coin, gem, energy, etc.) a player can have before getting rewards from this gacha tier
        /// </summary>
        /// <value>Maximum resource level</value>
        public int MaxResource{get; set;}

        /// <summary>
        /// Minimum rewards a player should receive from this gacha tier.
        /// </summary>
        /// <value>Minimum quantity of reward entries</value>
        public int MinRewards {get; set;}

        /// <summary>
        /// Maximum rewards a player can receive from this gacha tier.
        /// </summary>
        /// <value>Maximum quantity of reward entries</value>
        public int MaxRewards {get; set;}

        /// <summary>
        /// Entries of this gacha tier
        /// </summary>
        /// <value>Entries</value>
        public LiveEventGachaEntryRO[] Items;

        /// <summary>
        /// Used by Newtonsoft.Json. Items is a public field and stays null when the JSON has no
        /// Items.
        /// </summary>
        public LiveEventGachaTierRO() { }

        /// <summary>
        /// No check that min values are at most the max values, so for example minRewards 5 with
        /// maxRewards 2 is kept as is. The items array is stored by reference.
        /// </summary>
        public LiveEventGachaTierRO(string i_prefabName, int i_cost, int i_minResource, int i_maxResource, int i_minRewards, int i_maxRewards, LiveEventGachaEntryRO[] i_items) {
            PrefabName = i_prefabName;
            Cost = i_cost;
            MinResource = i_minResource;
            MaxResource = i_maxResource;
            MinRewards = i_minRewards;
            MaxRewards = i_maxRewards;
            Items = i_items;
        }
    }
}
