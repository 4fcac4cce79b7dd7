/*
 * Demonstrates SqliteQueryBuilder by running a series of SELECT variants against an "Example"
 * database and logging each one. For every query, the log shows the generated command text
 * followed by a padded text table of the rows. The constructor must run first: it copies the
 * bundled sqlite file into persistentDataPath when it is absent, then creates the SqliteDatabase
 * used by every query. RunAll calls each example in a fixed order. Each example builds one query
 * and hands it to ExecResult, which runs it and formats the output with AdjustPadding.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite.Example
{
    public class SqliteQueryExample
    {
        /// <summary>
        /// Created once in the constructor and shared by every query that ExecResult runs.
        /// </summary>
        private SqliteDatabase _database;

        public SqliteQueryExample()
        {
            string filepath = Application.persistentDataPath + Path.DirectorySeparatorChar + "Example.db";

            // The copy runs only when the target is missing, so a database that earlier runs wrote
            // to is never overwritten. A relative source path like this one resolves against the
            // process working directory, so the copy depends on where the process was started.
            if (!File.Exists(filepath))
            {
                // Copy DB to persistent path to get file permission to write
                File.Copy("Assets/Vendor/brataren/sqlite-unity/Example/Example.sqlite", filepath);
            }

            _database = new SqliteDatabase(new SqliteSchema("Example"));
        }

        /// <summary>
        /// Exceptions from _database.Query are caught inside ExecResult. A query that fails is
        /// logged as an ERROR block, and the remaining examples still run.
        /// </summary>
        public void RunAll()
        {
            SimpleSelect();
            SimpleSelectWithFields();
            SimpleSelectWithFieldsOrderBy();
            SelectWithFieldsAndAlias();
            SelectWithFieldsAndAliasAndOrderByEmail();
            SelectWithFieldsAndAliasAndOrderByEmailAndLimit();
            SelectJoinAndLimit();
            SelectJoinAndLimitAndOrderByRandom();
            SelectCount();
            SelectLastUserId();
            SelectGroupAndHaving();
            SelectInSubQuery();
            SelectUnion();
        }

        /// <summary>
        /// The builder is given only a table name. Its logged command text is the baseline for the
        /// variants below, which add fields, ordering, aliases and limits.
        /// </summary>
        public void SimpleSelect()
        {
            ExecResult(new SqliteQueryBuilder().Select("user"));
        }

        /// <summary>
        /// Same table, with an explicit field list of id and email.
        /// </summary>
        public void SimpleSelectWithFields()
        {
            ExecResult(new SqliteQueryBuilder().Select("user").Fields(new string[] { "id", "email" }));
        }

        /// <summary>
        /// Adds ascending ordering on email to the previous field list.
        /// </summary>
        public void SimpleSelectWithFieldsOrderBy()
        {
            ExecResult(new SqliteQueryBuilder().Select("user").Fields(new string[] { "id", "email" })
                .OrderBy("email", OrderType.ASC));
        }

        /// <summary>
        /// The table gets the alias "u", and its fields are listed through Batch against that alias
        /// instead of as bare names.
        /// </summary>
        public void SelectWithFieldsAndAlias()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("user", "u")
                .Fields()
                    .Batch("u", new string[] { "id", "email" })
                    .End());
        }

        /// <summary>
        /// Two sort keys on the aliased table: email ascending first, then id descending.
        /// </summary>
        public void SelectWithFieldsAndAliasAndOrderByEmail()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("user", "u")
                .Fields()
                    .Batch("u", new string[] { "id", "email" })
                    .End()
                .OrderBy()
                    .Asc("u", "email")
                    .Desc("u", "id")
                    .End());
        }

        /// <summary>
        /// Identical to SelectWithFieldsAndAliasAndOrderByEmail, plus Limit(5, 5).
        /// </summary>
        public void SelectWithFieldsAndAliasAndOrderByEmailAndLimit()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("user", "u")
                .Fields()
                    .Batch("u", new string[] { "id", "email" })
                .End()
                .OrderBy()
                    .Asc("u", "email")
                    .Desc("u", "id")
                .End()
                .Limit(5, 5));
        }

        /// <summary>
        /// The same "user" table is joined twice under the aliases "u" and "ru", each on a
        /// different referer column. The two email fields therefore need their own output names,
        /// "referenced" and "referer". An IfNull expression over r.inserted_at is also built, with
        /// "N/A" and the name "dateline".
        /// </summary>
        public void SelectJoinAndLimit()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("referer", "r")
                    .Fields()
                    .Field("ru", "email", "referer")
                    .Field("u", "email", "referenced")
                        .Expr()
                        .IfNull("r", "inserted_at")
                            .SetExpr("N/A", "dateline")
                        .End()
                    .End()

                .LeftJoin("user", "u")
                    .Expr("r", "user_id")
                        .Equals("u", "id").End()

                .LeftJoin("user", "ru")
                    .Expr("r", "referer_id")
                        .Equals("ru", "id").End()
                .Limit(5, 5));
        }

        /// <summary>
        /// The same joins and fields as SelectJoinAndLimit, with OrderBy().Random() placed before
        /// the limit.
        /// </summary>
        public void SelectJoinAndLimitAndOrderByRandom()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("referer", "r")
                    .Fields()
                    .Field("ru", "email", "referer")
                    .Field("u", "email", "referenced")
                        .Expr()
                        .IfNull("r", "inserted_at")
                            .SetExpr("N/A", "dateline")
                        .End()
                    .End()

                .LeftJoin("user", "u")
                    .Expr("r", "user_id")
                        .Equals("u", "id").End()

                .LeftJoin("user", "ru")
                    .Expr("r", "referer_id")
                        .Equals("ru", "id").End()
                .OrderBy().Random().End()
                .Limit(5, 5));
        }

        /// <summary>
        /// A Count aggregate over id, exposed under the name user_count.
        /// </summary>
        public void SelectCount()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("user")
                    .Fields().Count("id", "user_count").End());
        }

        /// <summary>
        /// A Max aggregate over id, exposed under the name last_user_id.
        /// </summary>
        public void SelectLastUserId()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("user")
                    .Fields().Max("id", "last_user_id").End());
        }

        /// <summary>
        /// Sums play_count per user_id, keeps the groups that pass Having with GreaterThan(9000),
        /// and orders them by the summed play_count descending.
        /// </summary>
        public void SelectGroupAndHaving()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("stats")
                    .Fields()
                        .Field("user_id")
                        .Sum("play_count", "play_count")
                    .End()
                .GroupBy("user_id")
                .Having()
                    .Expr("play_count")
                    .GreaterThan(9000).End()
                .OrderBy("play_count", OrderType.DESC));
        }

        /// <summary>
        /// The Where clause compares user_id against a nested Select on "user" that is built inside
        /// In(), using Fields("id") and Limit(5, 0).
        /// </summary>
        public void SelectInSubQuery()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("stats")
                .Where()
                    .Expr("user_id")
                .In()
                .Select("user")
                    .Fields("id").Limit(5, 0)
                .End().End());
        }

        /// <summary>
        /// Two Selects on "stats", each with a raw string Where clause, are combined through
        /// Union().
        /// </summary>
        public void SelectUnion()
        {
            ExecResult(new SqliteQueryBuilder()
                .Select("stats")
                .Where("user_id = 1")
                .Union()
                .Select("stats")
                .Where("user_id = 2")
                .End());
        }


        /// <summary>
        /// Builds a single log message with a separator, the command text and a second separator.
        /// Then comes exactly one of three bodies: an ERROR line, a "No result found" line, or a
        /// table. The message is emitted through a single Debug.Log call, so each query appears as
        /// one console entry.
        /// </summary>
        private void ExecResult(ISelect builder)
        {
            StringBuilder outputBuilderStr = new StringBuilder();
            outputBuilderStr.Append("======================================================== \n");
            outputBuilderStr.Append(" \n");
            // GetCommandText runs outside the try block, so an exception thrown while generating
            // the text is not caught here.
            outputBuilderStr.Append(builder.GetCommandText() + "\n");
            outputBuilderStr.Append("-------------------------------------------------------- \n");
            outputBuilderStr.Append(" \n");

            SqliteQueryResult result = null;
            try
            {
                // The cast sits inside the try block. A builder that does not implement
                // ISqliteCommandBuilder throws InvalidCastException, which is then logged as an
                // ERROR line like any query failure.
                result = _database.Query((ISqliteCommandBuilder)builder);
            }
            catch (Exception ex)
            {
                outputBuilderStr.Append(" ERROR: " + ex.Message + "\n");
            }

            if (result != null)
            {
                if (result.rows.Count == 0)
                {
                    outputBuilderStr.Append(" ~ No result found ~ \n");
                }
                else
                {
                    // The header is written once, taken from the first row's fields. Later rows
                    // are assumed to enumerate their fields in the same order, so their values
                    // line up under the header.
                    bool tableHeadExist = false;

                    for (int i = 0; i < result.rows.Count; i++)
                    {
                        SqliteQueryResultRow resultRow = result.rows[i];

                        if (!tableHeadExist)
                        {
                            StringBuilder tableHeadStr = new StringBuilder(" ");

                            // First pass: column names. Second pass: an underline of '='
                            // characters of the same width, for example 20 '=' for a non-string
                            // column.
                            foreach (KeyValuePair<SqliteField, object> fieldValue in resultRow.fields)
                            {
                                tableHeadStr.Append(AdjustPadding(fieldValue.Key, fieldValue.Key.name));
                            }

                            tableHeadStr.Append("\n");

                            foreach (KeyValuePair<SqliteField, object> fieldValue in resultRow.fields)
                            {
                                tableHeadStr.Append(AdjustPadding(fieldValue.Key, "=", '='));
                            }

                            tableHeadStr.Append("\n");

                            outputBuilderStr.Append(tableHeadStr.ToString());
                            tableHeadExist = true;
                        }

                        StringBuilder rowStr = new StringBuilder(" ");

                        foreach (KeyValuePair<SqliteField, object> fieldValue in resultRow.fields)
                        {
                            // Each value is padded to its field's column width. A value longer
                            // than the width is not truncated, so it pushes later columns to the
                            // right.
                            rowStr.Append(AdjustPadding(fieldValue.Key, fieldValue.Value.ToString()));
                        }

                        outputBuilderStr.Append(rowStr.ToString() + "\n");
                    }
                }
            }

            outputBuilderStr.Append(" \n");
            outputBuilderStr.Append("======================================================== \n\n\n");
            Debug.Log(outputBuilderStr.ToString());
        }

        /// <summary>
        /// Column width is 15 for non-string fields and 60 for string fields, plus spacing. With
        /// the default spacing of 5, an Int column named "id" becomes "id" followed by 18 spaces,
        /// 20 characters in all. A String column is padded to 65.
        /// </summary>
        private string AdjustPadding(SqliteField field, string str, char padding = ' ', int spacing = 5)
        {
            int charPadding = 15;
            if (field.type == SqliteFieldType.String)
                charPadding = 60;

            return str.PadRight(charPadding + spacing, padding);
        }
    }
}
