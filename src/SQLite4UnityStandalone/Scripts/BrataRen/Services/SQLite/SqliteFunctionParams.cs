/*
 * Builds a SQLite function call around an inner expression and hands the finished text up to a
 * parent. SqliteAggregateFunctionParams stores a function name and extra arguments; when its Apply
 * receives the inner token, it renders name(token, args...) and passes that to the parent's
 * ApplySqliteFunction. Its IfNull and NullIf methods open a nested scope that wraps its token with
 * a field in IFNULL or NULLIF and feeds the result back into the outer object, so the null
 * operator ends up inside the outer function.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteAggregateFunctionParams<T> :
        SqliteFunctionParams<T>, ISqliteAggregateFunctionParams<T> where T : ISqliteFunctionParamsDelegate
    {
        private string _aggregateFunction;
        /// <summary>
        /// Set after the first expression is emitted; a second ApplySqliteFunction call throws, so
        /// each object produces at most one expression.
        /// </summary>
        private bool _isUsed;
        private object[] _functionParams;

        public SqliteAggregateFunctionParams(T parent, string aggregateFunction, params object[] functionParams) : 
            base(parent)
        {
            _aggregateFunction = aggregateFunction;
            _functionParams = functionParams;
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "IFNULL", leftValueFieldName);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(
            string leftValueFieldAlias, string leftValueFieldName)
        {
            // The scope constructor takes the name before the alias, so the two arguments are
            // swapped here relative to this method's signature.
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "IFNULL", leftValueFieldName, leftValueFieldAlias);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "NULLIF", leftValueFieldName);
        }

        public ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(
            string leftValueFieldAlias, string leftValueFieldName)
        {
            return new SqliteAggregateFunctionParamsScopeNullOpr<ISqliteAggregateFunctionParams<T>>(this, "NULLIF", leftValueFieldName, leftValueFieldAlias);
        }

        /// <summary>
        /// Only returns the parent; nothing is appended unless Apply or ApplySqliteFunction has
        /// already run.
        /// </summary>
        public T End()
        {
            return _parent;
        }

        protected override void Apply(string token, string asAlias)
        {
            ApplySqliteFunction(GetType(), token, asAlias);
        }

        public void ApplySqliteFunction(Type sender, string token, string asAlias)
        {
            if(_isUsed) throw  new Exception("This method is already used.");

            var prms = string.Empty;
            if (_functionParams != null &&
                _functionParams.Length > 0)
            {
                prms = ", " + string.Join(", ", Helper.ApplyLiteralList(_functionParams));
            }

            // With a null function name, as created by Expr, the token passes through unwrapped
            // and any parameters are ignored. Otherwise, for example, "SUBSTR" with parameters [2,
            // 3] gives "SUBSTR(" + token + ", " followed by the two literals joined by ", " and
            // then ")".
            var expression =  _aggregateFunction == null ? token : _aggregateFunction + "(" + token + prms + ")";
            _parent.ApplySqliteFunction(GetType(), expression, asAlias);
            _isUsed = true;
        }
    }

    public class SqliteAggregateFunctionParamsScopeNullOpr<T> : 
        SqliteFunctionParams<T>, ISqliteAggregateFunctionsScope<T> where T : ISqliteFunctionParamsDelegate
    {
        protected string _nullOpr;
        protected string _fieldName;
        protected string _fieldAlias;

        public SqliteAggregateFunctionParamsScopeNullOpr(T parent, string nullOpr, string fieldName, string fieldAlias = null) :
            base(parent)
        {
            _nullOpr = nullOpr;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }

        /// <summary>
        /// For IFNULL on field score and token t, the text is "IFNULL(" + aliased score + ", " + t
        /// + ")". That text goes to the outer params object, which then wraps it in its own
        /// function.
        /// </summary>
        protected override void Apply(string token, string asAlias)
        {
            _parent.ApplySqliteFunction(GetType(), 
                _nullOpr + "(" + Helper.ApplyFieldAlias(_fieldName, _fieldAlias)+", " + token + ")", 
                asAlias);
        }
    }
}
