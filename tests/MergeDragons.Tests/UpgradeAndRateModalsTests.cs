using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The temple upgrade's confirmation popup (opened by DirectUpgradeObject.OnUpgradeClicked through PopupManager)
    // and the rate-the-app popup of the world map.
    public class UpgradeAndRateModalsTests
    {
        static MatchObjectDefinition Def(string name, int level)
        {
            return new MatchObjectDefinition { PrefabName = name, EnglishName = name, ItemLevel = level };
        }

        [Fact]
        public void UpgradeConfirmationShowsBothObjectsTheBonusAndAnUnaffordableCostInRed()
        {
            TestGame.Boot();
            Currencies.CurrencyAmounts[CurrencyID.Premium] = 10;
            int confirmed = 0, closed = 0;
            PopupManager.Show(new UpgradeConfirmationDefinition(Def("Temple 1", 1), Def("Temple 2", 2), Def("Life Orb", 1), 3, 50)
                .SetCallbacks(() => confirmed++, () => closed++));

            Component_NGUI_ModalUpgradeConfirm popup = SettingsScreenTests.Shown<Component_NGUI_ModalUpgradeConfirm>();

            Assert.NotNull(popup);
            Assert.StartsWith("Temple 1\n(", popup.FromDescription.text);
            Assert.StartsWith("Temple 2\n(", popup.ToDescription.text);
            Assert.Equal("Life Orb x3", popup.BonusDescription.text);
            Assert.Equal("50", popup.UpgradeCostLabel.text);
            Assert.Equal(Color.red, popup.UpgradeCostLabel.color);

            popup.OnClick();
            Assert.Equal(1, confirmed);
            Assert.Equal(0, closed);
            PopupModalsTests.CloseAll();
            TestGame.ResetScene();
        }

        [Fact]
        public void TempleUpgradeButtonFollowsTheTempleAndOpensTheConfirmationForTheNextTemple()
        {
            TestGame.Boot();
            Currencies.CurrencyAmounts[CurrencyID.Premium] = 100;
            var loot = new LootTable("S5_TempleLoot");
            loot.Items.Add(new LootTablePair("S5_Orb", null, 1f));
            MatchObjectDefinition temple1 = new MatchObjectDefinition { PrefabName = "S5_Temple_1", EnglishName = "Temple", EnglishChainName = "S5 Temples", ChainPosition = 1, ItemLevel = 1 };
            MatchObjectDefinition temple2 = new MatchObjectDefinition { PrefabName = "S5_Temple_2", EnglishName = "Great Temple", EnglishChainName = "S5 Temples", ChainPosition = 2, ItemLevel = 2,
                SpawnDefinition = new SpawnBehaviorDefinition { SpawnNearby_LootTable = loot, SpawnCycleCharges = 2, SpawnCountPerPulse = new RangeI(3, 5) } };
            MatchObjectDefinition.Definitions["S5_Orb"] = new MatchObjectDefinition { PrefabName = "S5_Orb", EnglishName = "Orb" };
            DiscoveryChain.AddToChain(temple1);
            DiscoveryChain.AddToChain(temple2);
            try
            {
                var templeObject = new GameObject("S5_Temple_1");
                templeObject.transform.position = new Vector3(2f, 3f, 0f);
                DrawnObject temple = templeObject.AddComponent<DrawnObject>();
                temple.Definition = temple1;
                temple.Strength = 40f;
                DirectUpgradeObject upgrade = templeObject.AddComponent<DirectUpgradeObject>();
                FrameDriver.Run(1);

                Component_NGUI_DirectUpgrade button = upgrade.GetDirectUpgradeUI();
                Assert.False(button.gameObject.activeSelf); // hidden until the temple is tapped
                button.gameObject.SetActive(true);
                button.Init(40);
                FrameDriver.Run(1);
                Assert.Equal(new Vector3(2f, 4f, 0f), button.transform.position);
                Assert.Equal("40", button.UpgradeCost.text);

                button.OnUpgradeClicked();
                Component_NGUI_ModalUpgradeConfirm confirm = SettingsScreenTests.Shown<Component_NGUI_ModalUpgradeConfirm>();
                Assert.StartsWith("Temple\n", confirm.FromDescription.text);
                Assert.StartsWith("Great Temple\n", confirm.ToDescription.text);
                Assert.Equal("Orb x6", confirm.BonusDescription.text);
                Assert.Equal(Color.white, confirm.UpgradeCostLabel.color);

                confirm.OnClose();
                Assert.False(button.gameObject.activeSelf);
            }
            finally
            {
                DiscoveryChain.DiscoveryChains.Remove("S5 Temples");
                MatchObjectDefinition.Definitions.Remove("S5_Orb");
                PopupModalsTests.CloseAll();
                TestGame.ResetScene();
            }
        }

        [Fact]
        public void RateAppNoHidesTheWorldMapButtonAndStopsThePrompts()
        {
            TestGame.Boot();
            WorldMap_UIEventHandler hud = WorldMap_UIEventHandler.Instance;
            try
            {
                UniRate.Instance.Reset();
                SettingsScreenTests.Click(hud.RateButton);
                Component_NGUI_ModalRateApp rate = SettingsScreenTests.Shown<Component_NGUI_ModalRateApp>();
                FrameDriver.Run(2);
                Assert.Equal("+55", rate.m_rewardAmountLabel.text);

                SettingsScreenTests.Click(rate.transform.Find("NoButton").gameObject);

                Assert.False(hud.RateButton.activeSelf);
                Assert.False(UniRate.Instance.ShouldPromptForRating());
                Assert.Equal(Application.version, PlayerPrefs.GetString("UniRateDeclinedVersion", ""));
            }
            finally
            {
                hud.RateButton.SetActive(true);
                UniRate.Instance.Reset();
                TestGame.ResetScene();
            }
        }
    }
}
