/*
 * Collects GROUP BY field names, each optionally table-aliased. On End it joins them with ", "
 * into one string, passes that to the parent's ApplySelectGroupBy and returns the parent; if no
 * fields were added, the parent receives an empty string.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    public class SelectGroupBy<T> : ISelectGroupBy<T> where T : ISelectGroupByDelegate
    {
        private T _parent;
        private List<string> _tokens = new List<string>();

        public SelectGroupBy(T parent)
        {
            _parent = parent;
        }

        public ISelectGroupBy<T> SetField(string fieldName)
        {
            _tokens.Add(fieldName);
            return this;
        }

        public ISelectGroupBy<T> SetField(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias));
            return this;
        }

        public T End()
        {
            _parent.ApplySelectGroupBy(GetType(), string.Join(", ", _tokens.ToArray()));
            return _parent;
        }
    }
}
