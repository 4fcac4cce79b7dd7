using System.Collections.Generic;
using System.IO;
using System.Linq;
using BrataRen.Framework.Services.SQLite;
using Xunit;

namespace MergeDragons.Tests
{
    public class SqliteSchemaTests
    {
        [Fact]
        public void TableBuildsItsCreateCommandWithNullability()
        {
            var table = new SqliteTable("saves", "id", SqliteFieldType.Int);
            table.AddField("data", SqliteFieldType.String);
            table.AddField("note", SqliteFieldType.String, true);

            Assert.Equal("CREATE TABLE IF NOT EXISTS 'saves' ('id' INTEGER PRIMARY KEY, 'data' TEXT NOT NULL, 'note' TEXT NULL);", table.GetCreateCommand());
        }

        [Fact]
        public void QueryBuildsSelectWithConditionOrderAndLimit()
        {
            var query = new SqliteQuery("saves") { condition = "id > 3", orderByFieldName = "id", orderType = SqliteOrderType.Descending, limit = 10 };
            Assert.Equal("SELECT * FROM saves WHERE id > 3 ORDER BY id DESC LIMIT 10;", query.GetCommandText());
        }

        [Fact]
        public void SchemaValidationNamesTheFieldThatIsMissingOrOfAnotherType()
        {
            var table = new SqliteTable("saves", "id", SqliteFieldType.Int);
            table.AddField("data", SqliteFieldType.String);

            Assert.Null(table.ValidateSchema(new List<SqliteField> { new SqliteField("data", SqliteFieldType.String) }));
            Assert.Contains("field gone not found", table.ValidateSchema(new List<SqliteField> { new SqliteField("gone", SqliteFieldType.String) }));
            Assert.Contains("does not match expected type", table.ValidateSchema(new List<SqliteField> { new SqliteField("data", SqliteFieldType.Int) }));
            Assert.Contains("does not match primary key", table.ValidatePrimaryKey(new SqliteField("data", SqliteFieldType.Int)));
        }
    
        [Fact]
        public void DatabaseFileIsCreatedUnderThePersistentPathAnsweredByRowAndDeleted()
        {
            const string dbName = "t2_primitives";
            string path = SqliteUtilities.GetPathToDatabaseFile(dbName);
            Assert.Equal(Path.Combine(UnityEngine.Application.persistentDataPath, dbName + ".db"), path);
            Assert.StartsWith("3.", SqliteUtilities.GetSqliteVersion());

            var table = new SqliteTable("saves", "id", SqliteFieldType.Int);
            table.AddField("data", SqliteFieldType.String);
            var db = new SqliteDatabase(new SqliteSchema(dbName, table));
            db.ReplaceRowInTable("saves", new List<SqliteField> { new SqliteField("id", SqliteFieldType.Int, 7), new SqliteField("data", SqliteFieldType.String, "camp") });
            SqliteQueryResultRow row = db.Query(new SqliteQuery("saves").GetCommandText()).rows.Single();
            db.CloseConnectionImmediately();
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();

            Assert.Equal(new object[] { 7L, "camp" }, row.fields.Values.ToArray());
            Assert.True(File.Exists(path));
            SqliteUtilities.DeleteDatabaseFile(dbName);
            Assert.False(File.Exists(path));
        }
    }
}
