using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services.SQLite;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>Save records (SaveData_DragonBook, _TimedShopEntry, _ShopLimitedItem, _OwnedMonsters): saved through
    /// GGSaveLoad into the sync manager, whose "save" command writes the SQLite storage table, and the versioned
    /// binary form of the fallback saves.</summary>
    public class SaveRecordsTests
    {
        static T RoundTrip<T>(System.Action<GGBinaryWriter> write, System.Func<GGBinaryReader, T> read)
        {
            var stream = new MemoryStream();
            var writer = new GGBinaryWriter(new BinaryWriter(stream));
            write(writer);
            writer.Save(true);
            return read(new GGBinaryReader(stream.ToArray()));
        }

        [Fact]
        public void SavedDragonBookReachesTheStorageTableAndLoadsBack()
        {
            TestGame.Boot();
            var book = new SaveData_DragonBook();
            book.seenBreeds.AddRange(new[] { "Dragon_Crimson", "Dragon_Fairy" });
            book.discoveredBreeds.Add("Dragon_Crimson");

            GGSaveLoad.SaveDragonBook(book);

            SaveData_DragonBook loaded = GGSaveLoad.LoadDragonBook();
            Assert.Equal(book.seenBreeds, loaded.seenBreeds);
            Assert.Equal(book.discoveredBreeds, loaded.discoveredBreeds);

            // The sync manager's "save" command (SaveServerAction) writes the file's row of md_db's storage table.
            var storage = new SqliteTable("storage", "file", SqliteFieldType.String);
            storage.AddField("data", SqliteFieldType.String);
            var db = new SqliteDatabase(new SqliteSchema(GGSyncManagerSQLite.DB_NAME, storage));
            try
            {
                string Row() => db.Query("SELECT data FROM storage WHERE file = 'DragonBook';").rows.Select(r => r.fields.Values.First() as string).FirstOrDefault();
                Assert.True(ServicesS2.RunFramesUntil(() => Row() != null && Row().Contains("Dragon_Fairy")));
            }
            finally
            {
                db.CloseConnectionImmediately();
            }
        }

        [Fact]
        public void DragonBookBinaryFormReadsBackItsLists()
        {
            var book = new SaveData_DragonBook();
            book.seenBreeds.AddRange(new[] { "A", "B" });
            book.discoveredBreeds.Add("B");

            SaveData_DragonBook back = RoundTrip(book.Write, r => { var b = new SaveData_DragonBook(); b.Read(r); return b; });

            Assert.Equal(new[] { "A", "B" }, back.seenBreeds);
            Assert.Equal(new[] { "B" }, back.discoveredBreeds);
        }

        [Fact]
        public void OwnedMonstersSkipAMonsterWithoutAGuidWhenImported()
        {
            var owned = new SaveData_OwnedMonsters();
            owned.OwnedMonsters.Add(5, new SaveData_DrawnObject { m_guid = 5, m_prefabName = "Dragon_Crimson_0" });
            owned.OwnedMonsters.Add(0, new SaveData_DrawnObject { m_guid = 0, m_prefabName = "Dragon_Crimson_1" });

            var back = new SaveData_OwnedMonsters(owned.Export());

            Assert.Equal(new ulong[] { 5 }, back.OwnedMonsters.Keys.ToArray());
            Assert.Equal("Dragon_Crimson_0", back.OwnedMonsters[5].m_prefabName);
        }

        [Fact]
        public void OwnedMonstersSkipAMonsterWithoutPrefabWhenReadFromBinary()
        {
            var owned = new SaveData_OwnedMonsters();
            owned.OwnedMonsters.Add(5, new SaveData_DrawnObject { m_guid = 5, m_prefabName = "Dragon_Crimson_0", m_exists_monsterData = true, m_monsterData = new SaveData_Monster() });
            owned.OwnedMonsters.Add(6, new SaveData_DrawnObject { m_guid = 6, m_prefabName = string.Empty, m_exists_monsterData = true, m_monsterData = new SaveData_Monster() });

            SaveData_OwnedMonsters back = RoundTrip(owned.Write, r => new SaveData_OwnedMonsters(r));

            Assert.Equal(new ulong[] { 5 }, back.OwnedMonsters.Keys.ToArray());
        }
    }
}
