/*
 * Collects ORDER BY terms in call order, each already suffixed with ASC or DESC, or a bare
 * RANDOM() term. End joins them with ", ", passes that single string to the parent's
 * ApplySelectOrderBy and then returns the parent.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    public class SelectOrderBy<T> : ISelectOrderBy<T> where T : ISelectOrderByDelegate
    {
        private T _parent;
        private List<string> _tokens = new List<string>();

        public SelectOrderBy(T parent)
        {
            _parent = parent;
        }
        
        /// <summary>
        /// For example, Asc("name") followed by Desc("p", "score") yields "name ASC, " then the
        /// aliased score field and " DESC".
        /// </summary>
        public ISelectOrderBy<T> Asc(string fieldName)
        {
            _tokens.Add(fieldName + " ASC");
            return this;
        }

        public ISelectOrderBy<T> Asc(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " ASC");
            return this;
        }

        public ISelectOrderBy<T> Desc(string fieldName)
        {
            _tokens.Add(fieldName + " DESC");
            return this;
        }

        public ISelectOrderBy<T> Desc(string fieldAlias, string fieldName)
        {
            _tokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " DESC");
            return this;
        }

        public ISelectOrderBy<T> Random()
        {
            _tokens.Add("RANDOM()");
            return this;
        }

        public T End()
        {
            _parent.ApplySelectOrderBy(GetType(), string.Join(", ", _tokens.ToArray()));
            return _parent;
        }
    }
}
