using BrataRen.MergeDragons;
using Xunit;

namespace MergeDragons.Tests
{
    /// GGCurrencyManager: the live event's currency, kept in the player data.
    public class EventCurrencyTests
    {
        [Fact]
        public void EventCurrencyLoadsFromAndSavesToThePlayerData()
        {
            GGCurrencyManager.OnLoad(new SaveData_PlayerData { eventCurrencyValue = 30 });
            GGCurrencyManager.AdjustCurrency(GGCurrencyManager.GGCurrencyId.EventCurrency, 5);
            var saved = new SaveData_PlayerData();
            GGCurrencyManager.OnSave(saved);
            Assert.Equal(35, saved.eventCurrencyValue);
        }

        [Fact]
        public void TryAdjustRefusesToGoBelowZero()
        {
            GGCurrencyManager.SetCurrency(GGCurrencyManager.GGCurrencyId.EventCurrency, 10);
            Assert.False(GGCurrencyManager.TryAdjustCurrency(GGCurrencyManager.GGCurrencyId.EventCurrency, -11));
            Assert.True(GGCurrencyManager.TryAdjustCurrency(GGCurrencyManager.GGCurrencyId.EventCurrency, -10));
            Assert.Equal(0, GGCurrencyManager.GetCurrencyValue(GGCurrencyManager.GGCurrencyId.EventCurrency));
        }
    }
}
