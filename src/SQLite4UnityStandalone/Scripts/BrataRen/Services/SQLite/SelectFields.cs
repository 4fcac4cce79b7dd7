/*
 * Collects the select-list items of a query as strings and hands them to the owning builder in one
 * batch. Direct methods such as Count, Field or GroupConcat format a token at once and append it
 * to _tokens. The parameterless function methods instead return a SqliteAggregateFunctionParams,
 * and Case returns a SelectCaseWhenThen; these later call back into ApplySqliteFunction or
 * ApplyCaseWhenThen to append their finished expression. End passes every collected token to the
 * parent's ApplySelectFields and returns the parent, so the outer chain can continue.
 */
using System;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// T is the builder that owns this list and receives the finished tokens through
    /// ApplySelectFields when End runs.
    /// </summary>
    public class SelectFields<T> : ISelectFields<T> where T : ISelectFieldsDelegate
    {
        private readonly T _parent;
        /// <summary>
        /// Exposes the owning builder as an untyped object; the typed reference is only returned by
        /// End.
        /// </summary>
        public object Parent { get { return _parent; } }

        /// <summary>
        /// Holds one entry per select-list item, in the order the items are appended, and each
        /// entry already carries its AS alias. End passes them on as an array without joining them.
        /// </summary>
        private List<string> _tokens = new List<string>();

        public SelectFields(T parent)
        {
            _parent = parent;
        }

        /// <summary>
        /// The two-argument overloads (name plus optional AS alias) and the three-argument
        /// overloads (table alias, name, AS alias) of each aggregate differ only in whether Apply
        /// receives a field alias. For example, Count("id") appends ApplyAsAlias of "COUNT(" +
        /// ApplyFieldAlias("id", null) + ")" with a null alias.
        /// </summary>
        public ISelectFields<T> Count(string fieldName, string asAlias = null)
        {
            Apply("COUNT", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Count(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("COUNT", fieldName, fieldAlias, asAlias);
            return this;
        }

        /// <summary>
        /// The parameterless form defers the work: the returned params object builds "COUNT(" +
        /// expression + ")" once its inner expression is given, then appends the result here
        /// through ApplySqliteFunction.
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Count()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "COUNT");
        }

        public ISelectFields<T> Sum(string fieldName, string asAlias = null)
        {
            Apply("SUM", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Sum(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("SUM", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Sum()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "SUM");
        }

        /// <summary>
        /// DISTINCT goes through the same Apply path as the aggregates, so it is written in
        /// function form as "DISTINCT(" + field + ")".
        /// </summary>
        public ISelectFields<T> Distinct(string fieldName, string asAlias = null)
        {
            Apply("DISTINCT", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Distinct(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("DISTINCT", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Distinct()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DISTINCT");
        }

        public ISelectFields<T> Avg(string fieldName, string asAlias = null)
        {
            Apply("AVG", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Avg(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("AVG", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Avg()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "AVG");
        }

        public ISelectFields<T> Max(string fieldName, string asAlias = null)
        {
            Apply("MAX", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Max(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("MAX", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Max()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "MAX");
        }

        public ISelectFields<T> Min(string fieldName, string asAlias = null)
        {
            Apply("MIN", fieldName, null, asAlias);
            return this;
        }

        public ISelectFields<T> Min(string fieldAlias, string fieldName, string asAlias)
        {
            Apply("MIN", fieldName, fieldAlias, asAlias);
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Min()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "MIN");
        }

        /// <summary>
        /// The separator is passed through Helper.ApplyLiteral and added as a second argument only
        /// when it is non-empty, so a null or empty separator gives just "GROUP_CONCAT(" +
        /// fieldName + ")". Unlike the other aggregates, the field name here is used as given,
        /// without ApplyFieldAlias.
        /// </summary>
        public ISelectFields<T> GroupConcat(string fieldName, string separator, string asAlias = null)
        {
            var expr = string.Empty;
            if(string.IsNullOrEmpty(separator) == false) expr = ", " + Helper.ApplyLiteral(separator);
            _tokens.Add(Helper.ApplyAsAlias("GROUP_CONCAT(" + fieldName + expr + ")", asAlias));
            return this;
        }

        /// <summary>
        /// Works like the overload above, except that the field name first goes through
        /// ApplyFieldAlias with the given table alias.
        /// </summary>
        public ISelectFields<T> GroupConcat(string fieldAlias, string fieldName, string separator, string asAlias)
        {
            var expr = string.Empty;
            if (string.IsNullOrEmpty(separator) == false) expr = ", " + Helper.ApplyLiteral(separator);
            _tokens.Add(Helper.ApplyAsAlias("GROUP_CONCAT(" + Helper.ApplyFieldAlias(fieldName, fieldAlias) + expr + ")", asAlias));
            return this;
        }

        /// <summary>
        /// Here the separator is stored as a function parameter, so the params object places it
        /// after the inner expression as "GROUP_CONCAT(" + expression + ", " + literal + ")".
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> GroupConcat(string separator)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "GROUP_CONCAT", separator);
        }

        /// <summary>
        /// start and length become the extra arguments after the inner expression, in that order,
        /// and are rendered through Helper.ApplyLiteralList when the expression is finished.
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Substr(int start, int length)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "SUBSTR", start, length);
        }

        /// <summary>
        /// The chars argument is always stored as one function parameter, even when it is null,
        /// because a single string argument is wrapped into a one-element params array.
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Trim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "TRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Ltrim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LTRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Rtrim(string chars = null)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "RTRIM", chars);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Length()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LENGTH");
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Replace(string pattern, string replacement)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "REPLACE", pattern, replacement);
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Upper()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "UPPER");
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Lower()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "LOWER");
        }
        
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Instr(string substr)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "INSTR", substr);
        }

        /// <summary>
        /// The expressions become the trailing arguments after the inner expression;
        /// Helper.ToObjectArray converts them for the params object.
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Coalesce(params string[] expressions)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "COALESCE", Helper.ToObjectArray(expressions));
        }
        
        public ISqliteAggregateFunctionParams<ISelectFields<T>> IfNull(string rightExpression)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "IFNULL", rightExpression);
        }
        
        public ISqliteAggregateFunctionParams<ISelectFields<T>> NullIf(string rightExpression)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "NULLIF", rightExpression);
        }
        
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Date(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DATE", Helper.ToObjectArray(modifiers));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Time(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "TIME", Helper.ToObjectArray(modifiers));
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> DateTime(params string[] modifiers)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "DATETIME", Helper.ToObjectArray(modifiers));
        }
        
        /// <summary>
        /// format is inserted in front of the modifiers so that it becomes the first argument after
        /// the inner expression. For example, Strftime("%Y", "start of month") stores the
        /// parameters ["%Y", "start of month"].
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Strftime(string format, params string[] modifiers)
        {
            var list = new List<object>(Helper.ToObjectArray(modifiers));
            list.Insert(0, format);
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "STRFTIME", list.ToArray());
        }
        
        /// <summary>
        /// Appends a fixed call that has no arguments and takes no field, with only the optional AS
        /// alias applied; Random below works the same way.
        /// </summary>
        public ISelectFields<T> JulianDay(string asAlias = null)
        {
            _tokens.Add(Helper.ApplyAsAlias("JulianDay()", asAlias));
            return this;
        }

        public ISqliteAggregateFunctionParams<ISelectFields<T>> Abs()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "Abs");
        }
        
        public ISelectFields<T> Random(string asAlias = null)
        {
            _tokens.Add(Helper.ApplyAsAlias("Random()", asAlias));
            return this;
        }
        
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Round(int precision)
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, "Round", precision);
        }

        /// <summary>
        /// Every name gets the same table alias and no AS alias, and each becomes its own token, so
        /// Batch("p", "id", "name") appends two entries. An empty list adds nothing.
        /// </summary>
        public ISelectFields<T> Batch(string fieldAlias, params string[] fieldNames)
        {
            foreach (var field in fieldNames)
            {
                _tokens.Add(Helper.ApplyFieldAlias(field, fieldAlias));
            }
            return this;
        }

        /// <summary>
        /// Only the AS alias is applied here; the name itself is passed through exactly as given.
        /// </summary>
        public ISelectFields<T> Field(string fieldName, string asAlias = null)
        {
            _tokens.Add(Helper.ApplyAsAlias(fieldName, asAlias));
            return this;
        }

        public ISelectFields<T> Field(string fieldAlias, string fieldName, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(Helper.ApplyFieldAlias(fieldName, fieldAlias), asAlias));
            return this;
        }

        /// <summary>
        /// The params object is created with a null function name, so the expression it receives is
        /// appended without any wrapping.
        /// </summary>
        public ISqliteAggregateFunctionParams<ISelectFields<T>> Expr()
        {
            return new SqliteAggregateFunctionParams<ISelectFields<T>>(this, null);
        }

        /// <summary>
        /// The Case builder gets this list as its parent. Its constructor takes fieldName before
        /// fieldAlias, the reverse of this method's order.
        /// </summary>
        public ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldAlias, string fieldName, string asAlias)
        {
            return new SelectCaseWhenThen<ISelectFields<T>, K>(this, fieldName, fieldAlias, asAlias);
        }

        public ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldName, string asAlias = null)
        {
            return new SelectCaseWhenThen<ISelectFields<T>, K>(this, fieldName, null, asAlias);
        }

        /// <summary>
        /// Hands the parent this type and an array copy of the tokens, then returns the parent.
        /// _tokens is not cleared, so calling End again hands over the same items plus any added
        /// since.
        /// </summary>
        public T End()
        {
            var parent = _parent;
            parent.ApplySelectFields(GetType(), _tokens.ToArray());
            return _parent;
        }

        /// <summary>
        /// Shared formatter for the simple aggregates: it wraps the field, with its optional table
        /// alias, in command + "(...)" and then applies the AS alias.
        /// </summary>
        private void Apply(string command, string fieldName, string fieldAlias, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(command + "(" + Helper.ApplyFieldAlias(fieldName, fieldAlias) + ")", asAlias));
        }

        /// <summary>
        /// The sender type is not used here; the token is only aliased and appended at the current
        /// end of the list.
        /// </summary>
        public void ApplyCaseWhenThen(Type sender, string token, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(token, asAlias));
        }

        /// <summary>
        /// Receives the finished expression from a params object. The token is appended when the
        /// deferred function is completed, not when it was started, so its place in the list
        /// follows completion order.
        /// </summary>
        public void ApplySqliteFunction(Type sender, string token, string asAlias)
        {
            _tokens.Add(Helper.ApplyAsAlias(token, asAlias));
        }
    }
}
