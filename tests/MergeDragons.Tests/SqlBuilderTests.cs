using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.Framework.Services.SQLite;
using Xunit;

namespace MergeDragons.Tests
{
    /// <summary>The fluent SQL builder (SqliteQueryBuilder and its scopes): the SELECTs that its example code builds,
    /// run on a real database through SqliteDatabase, so that a malformed or wrong query fails here.</summary>
    public class SqlBuilderTests : IDisposable
    {
        const string DbName = "t2_sqlbuilder";
        readonly SqliteDatabase m_Db;

        public SqlBuilderTests()
        {
            SqliteUtilities.DeleteDatabaseFile(DbName);
            var user = new SqliteTable("user", "id", SqliteFieldType.Int);
            user.AddField("email", SqliteFieldType.String);
            var stats = new SqliteTable("stats", "id", SqliteFieldType.Int);
            stats.AddField("user_id", SqliteFieldType.Int);
            stats.AddField("play_count", SqliteFieldType.Int);
            var referer = new SqliteTable("referer", "id", SqliteFieldType.Int);
            referer.AddField("user_id", SqliteFieldType.Int);
            referer.AddField("referer_id", SqliteFieldType.Int);
            referer.AddField("inserted_at", SqliteFieldType.String, true);
            var schema = new SqliteSchema(DbName);
            schema.AddTable(user);
            schema.AddTable(stats);
            schema.AddTable(referer);
            m_Db = new SqliteDatabase(schema);

            for (int i = 1; i <= 4; i++)
                m_Db.ReplaceRowInTable("user", new List<SqliteField> { new SqliteField("id", SqliteFieldType.Int, i), new SqliteField("email", SqliteFieldType.String, "u" + i + "@x") });
            int[,] plays = { { 1, 1, 5000 }, { 2, 1, 5000 }, { 3, 2, 100 }, { 4, 3, 9500 } };
            for (int i = 0; i < plays.GetLength(0); i++)
                m_Db.ReplaceRowInTable("stats", new List<SqliteField> { new SqliteField("id", SqliteFieldType.Int, plays[i, 0]), new SqliteField("user_id", SqliteFieldType.Int, plays[i, 1]), new SqliteField("play_count", SqliteFieldType.Int, plays[i, 2]) });
            m_Db.ReplaceRowInTable("referer", new List<SqliteField> { new SqliteField("id", SqliteFieldType.Int, 1), new SqliteField("user_id", SqliteFieldType.Int, 2), new SqliteField("referer_id", SqliteFieldType.Int, 1), new SqliteField("inserted_at", SqliteFieldType.String, null) });
        }

        public void Dispose()
        {
            m_Db.CloseConnectionImmediately();
            Microsoft.Data.Sqlite.SqliteConnection.ClearAllPools();
            SqliteUtilities.DeleteDatabaseFile(DbName);
        }

        List<object> Column(ISelect query, string field)
        {
            return m_Db.Query((ISqliteCommandBuilder)query).rows.Select(r => r.fields.First(f => f.Key.name == field).Value).ToList();
        }

        [Fact]
        public void OrderedAliasedSelectWithLimitAndOffsetReturnsThatPage()
        {
            var query = new SqliteQueryBuilder()
                .Select("user", "u")
                .Fields().Batch("u", new[] { "id", "email" }).End()
                .OrderBy().Desc("u", "id").End()
                .Limit(2, 1);

            Assert.Equal(new object[] { "u3@x", "u2@x" }, Column(query, "email"));
        }

        [Fact]
        public void LeftJoinsWithIfNullFillTheJoinedColumns()
        {
            var query = new SqliteQueryBuilder()
                .Select("referer", "r")
                    .Fields()
                    .Field("ru", "email", "referer")
                    .Field("u", "email", "referenced")
                        .Expr().IfNull("r", "inserted_at").SetExpr("N/A", "dateline").End()
                    .End()
                .LeftJoin("user", "u").Expr("r", "user_id").Equals("u", "id").End()
                .LeftJoin("user", "ru").Expr("r", "referer_id").Equals("ru", "id").End();

            SqliteQueryResultRow row = m_Db.Query((ISqliteCommandBuilder)query).rows.Single();
            Assert.Equal("u1@x", row.fields.First(f => f.Key.name == "referer").Value);
            Assert.Equal("u2@x", row.fields.First(f => f.Key.name == "referenced").Value);
            Assert.Equal("N/A", row.fields.First(f => f.Key.name == "dateline").Value);
        }

        [Fact]
        public void GroupByWithHavingOnASumKeepsOnlyTheGroupsAboveIt()
        {
            var query = new SqliteQueryBuilder()
                .Select("stats")
                    .Fields().Field("user_id").Sum("play_count", "play_count").End()
                .GroupBy("user_id")
                .Having().Sum("play_count").GreaterThan(9000).End()
                .OrderBy("play_count", OrderType.DESC);

            Assert.Equal(new object[] { 10000L, 9500L }, Column(query, "play_count"));
        }

        [Fact]
        public void WhereInSubQueryAndOrScopeFilterTheRows()
        {
            var inSub = new SqliteQueryBuilder()
                .Select("stats")
                .Where().Expr("user_id").In().Select("user").Fields("id").Limit(1, 1).End().End();
            Assert.Equal(new object[] { 100L }, Column(inSub, "play_count"));

            var orScope = new SqliteQueryBuilder()
                .Select("user")
                .Where().Expr("id").Equals(1).Or().Expr("id").Between(3, 4).End().End()
                .OrderBy("id", OrderType.ASC);
            Assert.Equal(new object[] { 1L, 3L, 4L }, Column(orScope, "id"));
        }

        [Fact]
        public void UnionAndCountCombineOrAggregateTheRows()
        {
            var union = new SqliteQueryBuilder()
                .Select("stats").Fields("user_id").Where("user_id = 1")
                .Union()
                .Select("stats").Fields("user_id").Where("user_id = 2")
                .End();
            Assert.Equal(new object[] { 1L, 2L }, Column(union, "user_id").OrderBy(v => (long)v).ToList());

            var count = new SqliteQueryBuilder().Select("user").Fields().Count("id", "user_count").End();
            Assert.Equal(4L, Column(count, "user_count").Single());
        }

        [Fact]
        public void CaseWhenThenElseMapsAColumnsValues()
        {
            var query = new SqliteQueryBuilder()
                .Select("user")
                .Fields().Field("id").Case<int>("id", "rank").When(1, 100).When(2, 200).Else(0).End()
                .OrderBy("id", OrderType.ASC);

            Assert.Equal(new object[] { 100L, 200L, 0L, 0L }, Column(query, "rank"));
        }

        [Fact]
        public void ExistsNotLikeNotInAndExceptNarrowTheRows()
        {
            var exists = new SqliteQueryBuilder()
                .Select("user", "u")
                .Where().Exists().Select("stats", "s").Where("s.user_id = u.id AND s.play_count > 9000").End().End()
                .Fields("u.id");
            Assert.Equal(new object[] { 3L }, Column(exists, "id"));

            var notLike = new SqliteQueryBuilder()
                .Select("user")
                .Where().Expr("email").Not().Like("u1%").End()
                .OrderBy("id", OrderType.ASC);
            Assert.Equal(new object[] { 2L, 3L, 4L }, Column(notLike, "id"));

            var notIn = new SqliteQueryBuilder()
                .Select("user")
                .Where().Expr("id").Not().In(1, 2).End()
                .OrderBy("id", OrderType.ASC);
            Assert.Equal(new object[] { 3L, 4L }, Column(notIn, "id"));

            var except = new SqliteQueryBuilder()
                .Select("user").Fields("id")
                .Except()
                .Select("stats").Fields("user_id")
                .End();
            Assert.Equal(new object[] { 4L }, Column(except, "id"));
        }
    }
}
