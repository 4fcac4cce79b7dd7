/*
 * Holds the rows returned by a query in a list that starts empty.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteQueryResult
    {
        public readonly List<SqliteQueryResultRow> rows = new List<SqliteQueryResultRow>();
    }
}
