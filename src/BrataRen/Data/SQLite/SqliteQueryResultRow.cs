/*
 * Holds one row's values, keyed by SqliteField instance compared by reference.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteQueryResultRow
    {
        public readonly Dictionary<SqliteField, object> fields = new Dictionary<SqliteField, object>();
    }
}
