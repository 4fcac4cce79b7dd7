// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

using System;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Builds one comparison of the form "field operator value" and hands the text to the parent.
    /// Each terminal method returns the parent, so a chain continues from the scope that created
    /// this expression.
    /// </summary>
    public class Expr<T> : IExpr<T> where T : IExprDelegate, ISubSelectDelegate
    {
        protected readonly T _parent;
        protected readonly string _fieldName;
        protected readonly string _fieldAlias;


        /// <summary>
        /// Set by Not() and kept for the life of this instance. Every operator chosen afterwards is
        /// switched to its negation.
        /// </summary>
        protected bool _notToken;
        /// <summary>
        /// Set by EqualsOr(). It makes GreaterThan and LowerThan inclusive.
        /// </summary>
        protected bool _equalsOr;
        

        /// <summary>
        /// When fieldAlias is null or empty the field is rendered bare; otherwise it is rendered as
        /// "alias.field".
        /// </summary>
        public Expr(T parent, string fieldName, string fieldAlias = null)
        {
            _parent = parent;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }


        public IExpr<T> Not()
        {
            _notToken = true;
            return this;
        }

        public IExpr<T> EqualsOr()
        {
            _equalsOr = true;
            return this;
        }


        /* One overload for each type so that compiler checking the data type
         * of parameter as well. This make our query error-free during building process*/
        public T Equals(string expression)
        {
            Apply(Helper.ApplyLiteral(expression), GetEqualOpr());
            return _parent;
        }

        public T Equals(int value)
        {
            Apply(Helper.ApplyLiteral(value), GetEqualOpr());
            return _parent;
        }

        public T Equals(float value)
        {
            Apply(Helper.ApplyLiteral(value), GetEqualOpr());
            return _parent;
        }

        public T Equals(double value)
        {
            Apply(Helper.ApplyLiteral(value), GetEqualOpr());
            return _parent;
        }

        /// <summary>
        /// The bool is turned into the integer 1 or 0 before it is formatted, so the SQL compares
        /// against a number.
        /// </summary>
        public T Equals(bool value)
        {
            Apply(Helper.ApplyLiteral(value ? 1 : 0), GetEqualOpr());
            return _parent;
        }

        public T Equals(DateTime value)
        {
            Apply(Helper.ApplyLiteral(value), GetEqualOpr());
            return _parent;
        }


        public T GreaterThan(int value)
        {
            Apply(Helper.ApplyLiteral(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(float value)
        {
            Apply(Helper.ApplyLiteral(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(double value)
        {
            Apply(Helper.ApplyLiteral(value), GetGreaterThanOpr());
            return _parent;
        }

        public T GreaterThan(DateTime value)
        {
            Apply(Helper.ApplyLiteral(value), GetGreaterThanOpr());
            return _parent;
        }

        
        public T LowerThan(int value)
        {
            Apply(Helper.ApplyLiteral(value),GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(float value)
        {
            Apply(Helper.ApplyLiteral(value),GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(double value)
        {
            Apply(Helper.ApplyLiteral(value),GetLowerThanOpr());
            return _parent;
        }

        public T LowerThan(DateTime value)
        {
            Apply(Helper.ApplyLiteral(value),GetLowerThanOpr());
            return _parent;
        }


        /// <summary>
        /// Each value is formatted by ApplyLiteral. In("a", "b") yields "field IN ('a', 'b')", and
        /// after Not() it yields "field NOT IN ('a', 'b')".
        /// </summary>
        public T In(params string[] values)
        {
            var array = Helper.ApplyLiteralList(values);
            ApplyIn(array);
            return _parent;
        }

        public T In(params int[] values)
        {
            var array = Helper.ApplyLiteralList(values);
            ApplyIn(array);
            return _parent;
        }

        public T In(params float[] values)
        {
            var array = Helper.ApplyLiteralList(values);
            ApplyIn(array);
            return _parent;
        }

        public T In(params double[] values)
        {
            var array = Helper.ApplyLiteralList(values);
            ApplyIn(array);
            return _parent;
        }

        public T In(params DateTime[] values)
        {
            var array = Helper.ApplyLiteralList(values);
            ApplyIn(array);
            return _parent;
        }
        
        /// <summary>
        /// The subquery builder is constructed with _parent rather than with this Expr. IN or NOT
        /// IN is fixed here from _notToken, so Not() must come before In().
        /// </summary>
        public ISubSelect<T> In()
        {
            return new SqliteSubQueryBuilder<T>(_parent,_notToken ? "NOT IN" : "IN",_fieldName,_fieldAlias);
        }


        /// <summary>
        /// The pattern is quoted as a string literal, so any LIKE wildcards must already be in the
        /// argument.
        /// </summary>
        public T Like(string wildcard)
        {
            Apply(Helper.ApplyLiteral(wildcard), _notToken ? "NOT LIKE" : "LIKE");
            return _parent;
        }

        public T Glob(string unixWildcard)
        {
            Apply(Helper.ApplyLiteral(unixWildcard), _notToken ? "NOT GLOB" : "GLOB");
            return _parent;
        }


        /// <summary>
        /// Between(1, 10) yields "field BETWEEN 1 AND 10", or "field NOT BETWEEN 1 AND 10" after
        /// Not(). The bounds are emitted in the given order and are not checked.
        /// </summary>
        public T Between(int from, int to)
        {
            ApplyBetween(Helper.ApplyLiteral(from), Helper.ApplyLiteral(to));
            return _parent;
        }

        public T Between (float from, float to)
        {
            ApplyBetween(Helper.ApplyLiteral(from), Helper.ApplyLiteral(to));
            return _parent;
        }
        
        public T Between(double from, double to)
        {
            ApplyBetween(Helper.ApplyLiteral(from), Helper.ApplyLiteral(to));
            return _parent;
        }
        
        public T Between(DateTime from, DateTime to)
        {
            ApplyBetween(Helper.ApplyLiteral(from), Helper.ApplyLiteral(to));
            return _parent;
        }
        
        
        /// <summary>
        /// Compares against another column rather than a literal. The right side is rendered
        /// unquoted as "alias.fieldName", for example "t.id = u.id".
        /// </summary>
        public T Equals(string alias, string fieldName)
        {
            Apply(fieldName, alias, GetEqualOpr());
            return _parent;
        }

        public T GreaterThan(string alias, string fieldName)
        {
            Apply(fieldName, alias, GetGreaterThanOpr());
            return _parent;
        }

        public T LowerThan(string alias, string fieldName)
        {
            Apply(fieldName, alias, GetLowerThanOpr());
            return _parent;
        }
        
        
        protected string GetEqualOpr()
        {
            return _notToken ? "!=" : "=";
        }

        /// <summary>
        /// Each case is the exact negation of its pair. Plain gives "&gt;" and Not gives "&lt;=".
        /// EqualsOr gives "&gt;=" and Not with EqualsOr gives "&lt;".
        /// </summary>
        protected string GetGreaterThanOpr()
        {
            if (_equalsOr)
                return _notToken ? "<" : ">=";

            return _notToken ? "<=" : ">";
        }

        /// <summary>
        /// This mirrors GetGreaterThanOpr. Plain gives "&lt;" and Not gives "&gt;=". EqualsOr gives
        /// "&lt;=" and Not with EqualsOr gives "&gt;".
        /// </summary>
        protected string GetLowerThanOpr()
        {
            if (_equalsOr)
                return _notToken ? ">" : "<=";

            return _notToken ? ">=" : "<";
        }


        protected void ApplyBetween(string fromValue, string toValue)
        {
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), (_notToken ? "NOT " : "") + "BETWEEN "+fromValue+" AND "+toValue);
        }

        protected void ApplyIn(string[] expressions)
        {
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), (_notToken ? "NOT " : "") + "IN (" + string.Join(", ", expressions) + ")");
        }



        /// <summary>
        /// With a null operator the expression follows the field directly. Otherwise the operator
        /// and one space come first, as in "= 5".
        /// </summary>
        protected void Apply(string expression, string opr = null)
        {
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), (opr == null ? string.Empty : opr+" ") + expression);
        }

        /// <summary>
        /// The field part and the rest are kept apart until this point so that HavingExpr can wrap
        /// only the field part in an aggregate function.
        /// </summary>
        protected virtual void ApplyPartialToken(string valuePart, string rest)
        {
            ApplyToken(valuePart + " " + rest);
        }
        

        protected void Apply(string fieldName, string alias, string opr)
        {
            Apply(Helper.ApplyFieldAlias(fieldName, alias), opr);
        }


        /// <summary>
        /// Puts this field in front of the finished subquery text, which already contains its IN or
        /// NOT IN keyword.
        /// </summary>
        public void ApplySubSelect(Type sender, string query)
        {
            ApplyToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias)+"  "+query);
        }
        
        /// <summary>
        /// This is virtual so HavingExpr can report through ApplyHavingExpr instead of ApplyExpr.
        /// </summary>
        protected virtual void ApplyToken(string token)
        {
            _parent.ApplyExpr(GetType(), token);
        }
    }

}
