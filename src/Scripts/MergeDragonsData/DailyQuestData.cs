/*
 * Parses one daily quest row from a spreadsheet by column name, casts each cell to its expected
 * type, and resolves the reward and bonus loot ids to loot tables through Globals.TryGetLoot.
 */
namespace BrataRen.MergeDragons
{
    public class DailyQuestData
    {
        public string questId;
        public RangeI levelRange;
        public int weight;
        public string requestedItemId;
        public RangeI requestItemCount;
        /// <summary>
        /// Loot table id, can be currency or item
        /// </summary>
        public string rewardLootID;
        public LootTable rewardLootTable;
        public int rewardItemCount;
        public float bonusChance;
        public string bonusLootID;
        public LootTable bonusLootTable;
        public int bonusItemCount;

        public DailyQuestData(ExcelRow excelRow)
        {
            questId = (string)excelRow["Quest ID"];
            levelRange = (RangeI)excelRow["Level Range"];
            weight = (int)excelRow["Weight"];
            
            requestedItemId = (string)excelRow["Requested Item ID"];
            requestItemCount = (RangeI)excelRow["Requested Amount Range"];
            
            rewardLootID = (string)excelRow["Reward 1 ID"];
            // The loot table is looked up once when the row is parsed; DailyQuestActiveInfo later
            // draws items from it.
            rewardLootTable = Globals.TryGetLoot(rewardLootID);
            rewardItemCount = (int)excelRow["Reward 1 Amount"];
            
            bonusChance = (float)excelRow["Bonus Chance"];
            bonusLootID = (string)excelRow["Bonus Reward ID"];
            // When this is null, DailyQuestActiveInfo uses the reward table for the bonus draw.
            bonusLootTable = Globals.TryGetLoot(bonusLootID);
            bonusItemCount = (int)excelRow["Bonus Reward Amount"];
        }
    }
}
