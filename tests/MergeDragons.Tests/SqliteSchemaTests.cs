using System.Collections.Generic;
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
    }
}
