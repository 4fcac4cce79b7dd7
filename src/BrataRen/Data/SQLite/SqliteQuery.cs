/*
 * A serializable description of a simple SELECT over one table. GetCommandText turns it into SQL
 * text, adding WHERE, ORDER BY and LIMIT clauses only when their fields are set.
 */
using System;
using System.Text;

namespace BrataRen.Framework.Services.SQLite
{
    [Serializable]
    public struct SqliteQuery : ISqliteCommandBuilder
    {
        public string tableName;
        public string orderByFieldName;
        public SqliteOrderType orderType;
        public int limit;
        public string condition;

        public string sqliteOrderType {
            get {
                switch (orderType)
                {
                    case SqliteOrderType.Ascending:
                        return "ASC";
                    case SqliteOrderType.Descending:
                        return "DESC";
                    default:
                        return "UNDEFINED";
                }
            }
        }

        /// <summary>
        /// Starts with no condition, no ordering and no limit, so the command text is just SELECT *
        /// FROM the table.
        /// </summary>
        public SqliteQuery(string tblName)
        {
            tableName = tblName;
            orderByFieldName = string.Empty;
            orderType = SqliteOrderType.Ascending;
            limit = 0;
            condition = null;
        }

        public string GetCommandText()
        {
            // Example: tableName "scores", condition "points > 5", orderByFieldName "points",
            // Descending and limit 3 give SELECT * FROM scores WHERE points > 5 ORDER BY points
            // DESC LIMIT 3; a limit of 0 or less leaves LIMIT out.
            StringBuilder command = new StringBuilder("SELECT * FROM " + tableName);
            if (!string.IsNullOrEmpty(condition))
            {
                command.AppendFormat(" WHERE {0}", condition);
            }
            if (!string.IsNullOrEmpty(orderByFieldName))
            {
                command.AppendFormat(" ORDER BY {0} {1}", orderByFieldName, sqliteOrderType);
            }
            if (limit > 0)
            {
                command.AppendFormat(" LIMIT {0}", limit);
            }
            command.Append(";");

            return command.ToString();
        }
    }
}
