/*
 * Groups named tables under a database name and produces one CREATE TABLE command per table, in
 * the order the tables were added.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    [Serializable]
    public class SqliteSchema
    {
        public string databaseName;
        public readonly List<SqliteTable> tables = new List<SqliteTable>();

        public SqliteSchema() {} // empty constructor for serialization

        public SqliteSchema(string dbName)
        {
            databaseName = dbName;
        }

        public SqliteSchema(string dbName, SqliteTable table)
        {
            databaseName = dbName;
            AddTable(table);
        }

        /// <summary>
        /// Copies each table through SqliteTable's copy constructor, so changes to the copy's
        /// tables do not touch the source's table objects.
        /// </summary>
        public SqliteSchema(SqliteSchema copySchema)
        {
            databaseName = copySchema.databaseName;
            foreach (var table in copySchema.tables)
            {
                AddTable(new SqliteTable(table));
            }
        }


        public void AddTable(SqliteTable table)
        {
            tables.Add(table);
        }

        /// <summary>
        /// Linear search by exact name; it returns the first match, or null when no table has that
        /// name.
        /// </summary>
        public SqliteTable GetTable(string tableName)
        {
            foreach (var table in tables)
            {
                if (table.name == tableName)
                {
                    return table;
                }
            }
            return null;
        }

        /// <summary>
        /// Tables with duplicate names each still produce their own command.
        /// </summary>
        public List<string> GetCreateCommands()
        {
            List<string> commands = new List<string>();

            foreach (var table in tables)
            {
                commands.Add(table.GetCreateCommand());
            }

            return commands;
        }
    }
}
