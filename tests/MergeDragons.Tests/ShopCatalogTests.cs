using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The shop catalog's items (ShopMenu_ItemDefinition, as Init_LoadDefinitions reads each row of
    /// "_Data_Catalog - Shop"): price rules, unlocks and required discoveries.</summary>
    public class ShopCatalogTests : IDisposable
    {
        static readonly string[] k_Columns = { "Save ID", "Prefab", "Currency", "Cost", "Cost Increment", "Perma-Increment",
            "Perma-Increment Tag", "Stars to Unlock", "Cost Cap", "Show in: Egg Button", "Show in: Chest Button", "Tag",
            "Required Discovery", "Purchase Limit", "Order" };

        static ShopMenu_ItemDefinition Row(params string[] cells)
        {
            var columns = new Dictionary<string, int>();
            for (int i = 0; i < k_Columns.Length; i++) columns[k_Columns[i]] = i;
            return new ShopMenu_ItemDefinition(new ExcelRow(columns, cells));
        }

        readonly MatchObjectDefinition m_Egg = new MatchObjectDefinition { PrefabName = "t1_Egg" };
        readonly MatchObjectDefinition m_Rainbow = new MatchObjectDefinition { PrefabName = "t1_Rainbow_Floor" };
        readonly int m_Stars = LevelDataManager.TotalLevelStarsEarned;
        readonly SaveData_PermaCostIncs m_Increments = PermaCostIncManager.GetSaveDataObject();

        public ShopCatalogTests()
        {
            MatchObjectDefinition.Definitions[m_Egg.PrefabName] = m_Egg;
            MatchObjectDefinition.Definitions[m_Rainbow.PrefabName] = m_Rainbow;
        }

        public void Dispose()
        {
            MatchObjectDefinition.Definitions.Remove(m_Egg.PrefabName);
            MatchObjectDefinition.Definitions.Remove(m_Rainbow.PrefabName);
            LevelDataManager.TotalLevelStarsEarned = m_Stars;
            PermaCostIncManager.InitFromSaveData(m_Increments);
            ShopSaveManager.PlayerActivatedUnlocks.Remove("t1_egg_item");
        }

        [Fact]
        public void ARowBecomesAShopItemWithItsTagsMenusAndLimit()
        {
            ShopMenu_ItemDefinition item = Row("t1_egg_item", "t1_Egg", "Premium", "25", "0", "0", "", "0", "", "x", "", "Eggs, Featured", "", "3", "7");
            Assert.Equal("t1_Egg", item.PrefabName);
            Assert.Same(m_Egg, item.ObjectDef);
            Assert.Equal(CurrencyID.Premium, item.CurrencyType);
            Assert.Equal(25, item.GetCurrentCost());
            Assert.True(item.ShowInShopMenu_Eggs);
            Assert.False(item.ShowInShopMenu_Chest);
            Assert.Equal(new List<string> { "Eggs", "Featured" }, item.Tags);
            Assert.True(item.HasLimit);
            Assert.Equal(3, item.Limit);
            Assert.Equal(7, item.order);
            Assert.True(item.Unlocked);
        }

        [Fact]
        public void PermanentIncrementsRaiseThePriceUpToItsCap()
        {
            ShopMenu_ItemDefinition item = Row("t1_egg_item", "t1_Egg", "Stone", "100", "0", "50", "t1_eggs", "0", "180", "", "x", "", "", "", "1");
            Assert.Equal(100, item.GetCurrentCost());
            PermaCostIncManager.ItemPurchasedWithIncrementTag("t1_eggs", item.PermaCostIncrement);
            Assert.Equal(150, item.GetCurrentCost());
            PermaCostIncManager.ItemPurchasedWithIncrementTag("t1_eggs", item.PermaCostIncrement);
            Assert.Equal(180, item.GetCurrentCost());

            ShopMenu_ItemDefinition uncapped = Row("t1_other", "t1_Egg", "Stone", "100", "0", "50", "t1_eggs", "0", "", "", "x", "", "", "", "1");
            Assert.Equal(200, uncapped.GetCurrentCost());
        }

        [Fact]
        public void ItemIsLockedUntilItsStarsAreEarnedAndThePlayerUnlocksIt()
        {
            ShopMenu_ItemDefinition item = Row("t1_egg_item", "t1_Egg", "Premium", "10", "0", "0", "", "20", "", "x", "", "", "", "", "1");
            LevelDataManager.TotalLevelStarsEarned = 5 - LevelDataManager.TotalHomeStarsEarned;
            Assert.True(item.Locked);
            Assert.False(item.ReadyToUnlock);
            Assert.Equal(15, item.UnlockIn);

            LevelDataManager.TotalLevelStarsEarned = 20 - LevelDataManager.TotalHomeStarsEarned;
            Assert.False(item.Locked);
            Assert.True(item.ReadyToUnlock);
            Assert.False(item.Unlocked);

            ShopSaveManager.NewUnlockActivated("t1_egg_item");
            Assert.True(item.Unlocked);
            Assert.False(item.ReadyToUnlock);
        }

        [Fact]
        public void RequiredDiscoveryNamesAnObjectDefinitionAndAnUnknownOneIsNotRequired()
        {
            ShopMenu_ItemDefinition item = Row("t1_egg_item", "t1_Egg", "Premium", "10", "0", "0", "", "0", "", "x", "", "", "t1_Rainbow_Floor", "", "1");
            Assert.Same(m_Rainbow, item.RequireDiscoveryOf);
            ShopMenu_ItemDefinition bad = Row("t1_bad", "t1_Egg", "Premium", "10", "0", "0", "", "0", "", "x", "", "", "t1_NoSuchObject", "", "1");
            Assert.Null(bad.RequireDiscoveryOf);
        }
    }
}
