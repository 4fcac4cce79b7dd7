using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.SQLite;
using Xunit;

namespace MergeDragons.Tests
{
    /// SqliteDatabase (the local store under the save system) and the fluent query builder run against it.
    public class SqliteQueryTests : IDisposable
    {
        const string Db = "t3_stats";
        readonly SqliteDatabase database;

        public SqliteQueryTests()
        {
            SqliteUtilities.DeleteDatabaseFile(Db);
            var table = new SqliteTable("stats", "id", SqliteFieldType.Int);
            table.AddField("user_id", SqliteFieldType.Int);
            table.AddField("play_count", SqliteFieldType.Int);
            database = new SqliteDatabase(new SqliteSchema(Db, table));

            var rows = new List<List<SqliteField>>();
            int id = 0;
            foreach (var (user, plays) in new[] { (1, 5000), (1, 6000), (2, 100), (3, 9500) })
            {
                rows.Add(new List<SqliteField>
                {
                    new SqliteField("id", SqliteFieldType.Int, ++id),
                    new SqliteField("user_id", SqliteFieldType.Int, user),
                    new SqliteField("play_count", SqliteFieldType.Int, plays),
                });
            }
            Assert.Equal(4, database.ReplaceRowsInTable("stats", rows));
        }

        public void Dispose()
        {
            database.CloseConnectionImmediately();
            SqliteUtilities.DeleteDatabaseFile(Db);
        }

        static List<long> Column(SqliteQueryResult result, string name)
        {
            return result.rows.Select(r => Convert.ToInt64(r.fields.First(f => f.Key.name == name).Value)).ToList();
        }

        [Fact]
        public void ReplacingARowKeepsOneRowPerKeyAndDeleteRemovesIt()
        {
            database.ReplaceRowInTable("stats", new List<SqliteField>
            {
                new SqliteField("id", SqliteFieldType.Int, 3),
                new SqliteField("user_id", SqliteFieldType.Int, 2),
                new SqliteField("play_count", SqliteFieldType.Int, 7),
            });
            Assert.Equal(1, database.DeleteRowInTable("stats", new SqliteField("id", SqliteFieldType.Int, 1)));

            var result = database.QueryTable(new SqliteQuery("stats"));
            Assert.Equal(new List<long> { 2, 3, 4 }, Column(result, "id"));
            Assert.Equal(7, Column(result, "play_count")[1]);
        }

        [Fact]
        public void AQueryOnAClosedConnectionGivesNoResult()
        {
            database.CloseConnectionImmediately();
            Assert.Null(database.QueryTable(new SqliteQuery("stats")));
            Assert.False(database.TryCloseConnection());
        }
    }
}
