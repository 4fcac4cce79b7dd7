using BrataRen.Framework.Services.Database;
using UnityEngine;
using Xunit;

namespace MergeDragons.Tests
{
    // The PlayerPrefs key-value store that GGApp puts under the PersistencyService: typed values and the index of
    // their keys, which a later launch (a new adapter) reads back.
    public class PlayerPrefsAdapterTests
    {
        [Fact]
        public void TypedValuesAndTheirKeysSurviveANewLaunch()
        {
            var db = new PlayerPrefsAdapter(false, "s5test_");
            db.SetInt("coins", 12);
            db.SetFloat("volume", 0.5f);
            db.SetBool("music", true);
            db.SetString("name", "Kala");
            db.SetLong("stamp", 9000000000L);
            db.PersistData();

            var relaunched = new PlayerPrefsAdapter(false, "s5test_");

            Assert.Equal(12, relaunched["coins", null]);
            Assert.Equal(0.5f, relaunched["volume", null]);
            Assert.Equal(true, relaunched["music", null]);
            Assert.Equal("Kala", relaunched["name", null]);
            Assert.Equal(9000000000L, relaunched.GetLong("stamp", 0));
            Assert.Equal(5, relaunched.GetKeys().Length);
            Assert.Equal(-1, relaunched.GetInt("missing", -1));

            foreach (object key in relaunched.GetKeys()) relaunched.Remove(key);
            relaunched.PersistData();
            Assert.False(PlayerPrefs.HasKey("s5test_coins"));
            Assert.Empty(new PlayerPrefsAdapter(false, "s5test_").GetKeys());
        }

        [Fact]
        public void StringOnlyStoreReadsBackNumbersAndFlags()
        {
            var db = new PlayerPrefsAdapter(true, "s5str_");
            db.SetInt("coins", 12);
            db.SetBool("music", true);
            db.SetBool("sound", false);

            Assert.Equal(12, db.GetInt("coins", 0));
            Assert.True(db.GetBool("music", false));
            Assert.False(db.GetBool("sound", true));
            Assert.Equal(12, db["coins", null]);
            Assert.Equal(true, db["music", null]);

            foreach (object key in db.GetKeys()) db.Remove(key);
            db.PersistData();
        }
    }
}
