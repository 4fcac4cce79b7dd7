using System;
using System.Collections;
using System.IO;
using System.Reflection;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    /// The egg bank: eggs dropped by events (GGEggBankItemDropManager, from its three sheets), collected up to six in
    /// GGEggBankManager, opened for a price set by the A/B variant "egg_bank".
    public class EggBankTests : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), "t3-eggbank-" + Path.GetRandomFileName());
        readonly string savedRoot = Resources.RootPath;
        readonly string savedVariant = TestGame.DB.GetString("egg_bank", null);     // the A/B test's, as the boot served it

        public EggBankTests()
        {
            TestGame.Boot();
            Directory.CreateDirectory(root);
            File.WriteAllText(Path.Combine(root, "_Data_EggBankDropRates.txt"), "Event\tChance\tCount\nDaily Chest\t1\t2\nKala\t0\t1\n");
            File.WriteAllText(Path.Combine(root, "_Data_EggBankEggContent.txt"), "Slot\tType\tMisc\tChance\nUnopened\tDragon\tDupe\t1\n");
            File.WriteAllText(Path.Combine(root, "_Data_EggBankMysteryItems.txt"), "Save ID\tPrefab ID\tWeight\tMin Drops\tMax Drops\nm1\tDragon_Egg_Mystery\t5\t2\t3\n");
            Resources.RootPath = root;
            ClearStatics();
            GGEggBankManager.CollectedEggs.Clear();
        }

        public void Dispose()
        {
            Resources.RootPath = savedRoot;
            Directory.Delete(root, true);
            ClearStatics();
            GGEggBankItemDropManager.Init();        // the game's own sheets again, for the tests that follow
            GGEggBankManager.CollectedEggs.Clear();
            if (savedVariant != null) TestGame.DB.SetString("egg_bank", savedVariant);
            else TestGame.DB.Remove("egg_bank");
            GGABTestUtils.ReadPersistedABTestConfigToContext();
        }

        static void ClearStatics()
        {
            foreach (FieldInfo field in typeof(GGEggBankItemDropManager).GetFields(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static))
            {
                object value = field.GetValue(null);
                (value as IDictionary)?.Clear();
                (value as IList)?.Clear();
            }
        }

        [Fact]
        public void DropsContentAndMysteryLootFollowTheSheets()
        {
            GGEggBankItemDropManager.Init();

            Assert.Equal(new[] { "JeweledEggNormal", "JeweledEggNormal" }, GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.DailyChest));
            Assert.Empty(GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.Kala));
            Assert.Equal(SpecialSelector.Dupe, GGEggBankItemDropManager.GetEggContent(EggContentSlot.Unopened).Selector);
            GGEggBankMysteryEggLoot loot = GGEggBankItemDropManager.GetRandomMysteryEggLoot();
            Assert.Equal("Dragon_Egg_Mystery", loot.prefabId);
            Assert.InRange(loot.count, 2, 3);
        }

        [Fact]
        public void BankHoldsSixEggsAndAFullBankAlsoGivesAMysteryEgg()
        {
            for (int i = 0; i < 6; i++) Assert.True(GGEggBankManager.AddEgg(true));
            Assert.False(GGEggBankManager.AddEgg(true));

            GGRoyalEggBankContents contents = GGEggBankManager.OpenBank();

            Assert.Equal(6, contents.prefabs.Length);
            Assert.True(contents.rewardMysteryEgg);
            Assert.Equal(0, GGEggBankManager.GetCollectedEggsCount());
        }

        [Fact]
        public void OpeningCostsAFlatPriceOrAPricePerEggAsTheVariantSays()
        {
            GGEggBankManager.AddEgg(true);
            GGEggBankManager.AddEgg(true);

            TestGame.DB.SetString("egg_bank", "{\"isEnabled\":true,\"pricing\":{\"isFlat\":false,\"value\":15}}");
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            Assert.True(GGEggBankManager.IsFeatureActive());
            Assert.Equal(30, GGEggBankManager.GetCost());

            TestGame.DB.SetString("egg_bank", "{\"isEnabled\":true,\"pricing\":{\"isFlat\":true,\"value\":50}}");
            GGABTestUtils.ReadPersistedABTestConfigToContext();
            Assert.Equal(50, GGEggBankManager.GetCost());
        }

        [Fact]
        public void TheCampShowsTheBankButtonWithTheEggsCollected()
        {
            Resources.RootPath = savedRoot;     // the camp's own sheets and scene
            try
            {
                TestGame.DB.SetString("egg_bank", "{\"isEnabled\":true,\"pricing\":{\"isFlat\":true,\"value\":50}}");
                GGABTestUtils.ReadPersistedABTestConfigToContext();
                GGEggBankManager.AddEgg(true);

                LevelPlayTests.Enter(HomeCampTests.k_Camp);

                GameObject button = InLevel_UIEventHandler.Instance.Egg_Bank;
                Assert.True(button.activeSelf);
                Assert.Equal("1/6", button.GetComponent<BrataRen.MergeDragons.Components.Component_NGUI_EggBankButton>().StatusLabel.text);
                LevelPlayTests.Click(InLevel_UIEventHandler.Instance, "Egg_Bank");       // clicked, it opens the bank
                FrameDriver.Run(2);
                Assert.True(InLevel_UIEventHandler.Instance.ModalEggBank.GetComponent<Component_NGUI_UITransition>().IsShowing);
                InLevel_UIEventHandler.Instance.ModalEggBank.Hide();
            }
            finally { LevelPlayTests.Leave(); }
        }
    }
}
