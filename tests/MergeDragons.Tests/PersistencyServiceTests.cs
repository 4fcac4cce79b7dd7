using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using Xunit;

namespace MergeDragons.Tests
{
    /// The key-value store that GGApp registers (PersistencyService over PlayerPrefsAdapter) and its listeners.
    public class PersistencyServiceTests : System.IDisposable
    {
        public void Dispose()
        {
            foreach (string key in new[] { "t3/int", "t3/long", "t3/float", "t3/string", "t3/bool", "t3/text", "t3/gems", "t3/other" })
                TestGame.DB.Remove(key);
        }

        [Fact]
        public void TypedValuesReadBackAfterARestart()
        {
            var db = TestGame.DB;
            db.SetInt("t3/int", 5);
            db.SetLong("t3/long", 1234567890123L);
            db.SetFloat("t3/float", 2.5f);
            db.SetString("t3/string", "dragon");
            db.SetBool("t3/bool", true, true);
            db.PersistData();

            var restarted = new PersistencyService(new IDataStoreAdapter[] { new PlayerPrefsAdapter() });
            restarted.Awake();

            Assert.Equal(5, restarted.GetInt("t3/int", 0));
            Assert.Equal(1234567890123L, restarted.GetLong("t3/long", 0L));
            Assert.Equal(2.5f, restarted.GetFloat("t3/float", 0f));
            Assert.Equal("dragon", restarted.GetString("t3/string", null));
            Assert.True(restarted.GetBool("t3/bool", false));
        }

        [Fact]
        public void MissingOrOtherTypedKeysGiveTheDefaultAndRemoveForgetsAKey()
        {
            var db = TestGame.DB;
            db.SetString("t3/text", "abc");
            Assert.Equal(7, db.GetInt("t3/text", 7));
            Assert.Equal(-1, db.GetInt("t3/none", -1));
            Assert.True(db.HasKey("t3/text"));

            db.Remove("t3/text");

            Assert.False(db.HasKey("t3/text"));
            Assert.Equal("gone", db.GetString("t3/text", "gone"));
        }

        [Fact]
        public void ListenersHearEachSetOfTheirKeyUntilRemoved()
        {
            var db = TestGame.DB;
            var heard = new List<object>();
            System.Action<object, object> listener = (key, value) => heard.Add(value);
            db.AddListener("t3/gems", listener);

            db.SetInt("t3/gems", 10);
            db.SetInt("t3/other", 99);
            db["t3/gems"] = 11;
            db.RemoveListener("t3/gems", listener);
            db.SetInt("t3/gems", 12);

            Assert.Equal(new List<object> { 10, 11 }, heard);
        }
    }
}
