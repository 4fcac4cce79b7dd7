using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MergeDragons.Tests
{
    // The world map's daily gems pass button: a day's gems once a day while the pass runs, and its collect popup.
    public class DailyPassHudTests
    {
        [Fact]
        public void PassButtonGivesTodaysGemsOnceAndHidesUntilTomorrow()
        {
            S5Ui.Scene();
            Currencies.CurrencyCaps[CurrencyID.Premium] = 0;
            Currencies.CurrencyAmounts[CurrencyID.Premium] = 0;
            // the booted game, on its world map, is what the code reads (Game.Instance)
            {
                var hud = Object.Instantiate(Prefabs.Build("PassHud", Prefabs.Parse(new[]
                {
                    "PassHud = WorldMap_UIEventHandler, HUDButtonSpotManager",
                    "PassHud > DailyPassHudButton = UIWidget, Component_NGUI_DailyPassHudButton",
                    "PassHud > Modal_CollectDailyGems = UIWidget, Component_NGUI_ModalCollectDailyGems",
                    "PassHud > Modal_CollectDailyGems > m_transitioner = UIWidget, Component_NGUI_UITransition",
                }))).GetComponent<WorldMap_UIEventHandler>();
                long yesterday = DateTime.UtcNow.AddDays(-1).ToFileTimeUtc();
                DailyPass.InitFromSaveData(new SaveData_DailyPass { m_gemsPerDay = 100, m_totalDaysStartedWith = 30, m_daysCollected = 1, m_daysLeftToCollect = 29,
                    m_creationTime = yesterday, m_lastCollectedTime = yesterday, m_lastUpdatedTime = yesterday });
                try
                {
                    Component_NGUI_DailyPassHudButton button = hud.DailyPassHudButton.GetComponent<Component_NGUI_DailyPassHudButton>();
                    button.Pressed();

                    Assert.Equal(100, Currencies.Premium);
                    Assert.Equal(28, DailyPass.Instance.DaysLeftToCollect);
                    Assert.False(hud.DailyPassHudButton.activeSelf); // collected today

                    button.Pressed();
                    Assert.Equal(100, Currencies.Premium);
                }
                finally
                {
                    DailyPass.InitFromSaveData(null);
                    TestGame.ResetScene();
                }
            }
        }
    }
}
