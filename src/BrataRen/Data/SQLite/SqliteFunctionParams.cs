/*
 * A fluent helper that turns a field reference or a literal into a token and hands it, with an
 * optional AS alias, to the parent builder through ApplySqliteFunction. Every setter then returns
 * that parent, so calls keep chaining on it.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteFunctionParams<T> : ISqliteFunctionParams<T> where T : ISqliteFunctionParamsDelegate
    {
        protected T _parent;

        public SqliteFunctionParams(T parent)
        {
            _parent = parent;
        }

        public T SetField(string fieldAlias, string fieldName, string asAlias)
        {
            // Arguments reach Helper.ApplyFieldAlias as (fieldName, fieldAlias), the reverse of
            // this method's own parameter order.
            Apply(Helper.ApplyFieldAlias(fieldName, fieldAlias), asAlias);
            return _parent;
        }

        public T SetField(string fieldName, string asAlias = null)
        {
            Apply(fieldName, asAlias);
            return _parent;
        }

        public T SetExpr(string value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<string>(value), asAlias);
            return _parent;
        }

        public T SetExpr(int value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<int>(value), asAlias);
            return _parent;
        }

        public T SetExpr(float value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<float>(value), asAlias);
            return _parent;
        }

        public T SetExpr(double value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<double>(value), asAlias);
            return _parent;
        }

        public T SetExpr(bool value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<bool>(value), asAlias);
            return _parent;
        }

        public T SetExpr(DateTime value, string asAlias = null)
        {
            Apply(Helper.ApplyLiteral<DateTime>(value), asAlias);
            return _parent;
        }

        protected virtual void Apply(string token, string asAlias)
        {
            // GetType() gives the runtime type, so the parent receives the concrete subclass type
            // when a subclass is used. Subclasses can override this method to change how the token
            // is forwarded.
            _parent.ApplySqliteFunction(GetType(), token, asAlias);
        }
    } 
}
