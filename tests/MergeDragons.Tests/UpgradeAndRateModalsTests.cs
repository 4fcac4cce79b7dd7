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
                Assert.True(rate.m_dragonIcon.HasDrawnObject);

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
