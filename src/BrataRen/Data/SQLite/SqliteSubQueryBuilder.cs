/*
 * The subquery form of SqliteQueryBuilder stores clauses in the inherited token lists. It hides
 * each chaining method with new, so calls return ISubSelect<T> and stay on the subquery. End
 * renders the full SELECT through the inherited GetCommandText and wraps it as an optional field,
 * a keyword and a parenthesized query. It passes that text to the parent's ApplySubSelect and
 * returns the parent. Methods called through a SqliteQueryBuilder or ISelect reference are the
 * base versions and return ISelect instead.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteSubQueryBuilder<T> : SqliteQueryBuilder, ISubSelect<T> where T: ISubSelectDelegate
    {
        /// <summary>
        /// Receives the finished subquery text in End, and End returns it so the outer chain can
        /// continue.
        /// </summary>
        private T _parent;
        private string _fieldName;
        private string _fieldAlias;

        /// <summary>
        /// Placed before the parenthesized query in End; set only by the constructor.
        /// </summary>
        public string Keyword { get; private set; }

        /// <summary>
        /// A null fieldName means no field comes before the keyword; fieldAlias is used only when
        /// fieldName is given.
        /// </summary>
        public SqliteSubQueryBuilder(T parent, string keyword, string fieldName = null, string fieldAlias = null)
        {
            _parent = parent;
            Keyword = keyword;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
        }

        /// <summary>
        /// Each hiding method delegates to the base so tokens land in the lists GetCommandText
        /// reads, then returns this typed as ISubSelect&lt;T&gt;.
        /// </summary>
        public new ISubSelect<T> Select(string tableName, string asAlias = null)
        {
            base.Select(tableName, asAlias);
            return this;
        }

        public new ISubSelect<T> Fields(params string[] fields)
        {
            base.Fields(fields);
            return this;
        }

        /// <summary>
        /// Scope overloads pass this as ISubSelect&lt;T&gt;, so the scope's callbacks reach the
        /// inherited Apply* methods and the chain comes back to the subquery.
        /// </summary>
        public new ISelectFields<ISubSelect<T>> Fields()
        {
            return new SelectFields<ISubSelect<T>>(this);
        }

        public new ISubSelect<T> LeftJoin(string tableName, string asAlias, string expression)
        {
            base.LeftJoin(tableName, asAlias, expression);
            return this;
        }

        public new IJoinOrSubQueryExprScope<ISubSelect<T>> LeftJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "LEFT JOIN", tableName, asAlias);
        }

        public new ISubSelect<T> RightJoin(string tableName, string asAlias, string expression)
        {
            base.RightJoin(tableName, asAlias, expression);
            return this;
        }

        public new IJoinOrSubQueryExprScope<ISubSelect<T>> RightJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "RIGHT JOIN", tableName, asAlias);
        }

        public new ISubSelect<T> InnerJoin(string tableName, string asAlias, string expression)
        {
            base.InnerJoin(tableName, asAlias, expression);
            return this;
        }

        public new IJoinOrSubQueryExprScope<ISubSelect<T>> InnerJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "INNER JOIN", tableName, asAlias);
        }

        public new ISubSelect<T> CrossJoin(string tableName, string asAlias, string expression)
        {
            base.CrossJoin(tableName, asAlias, expression);
            return this;
        }

        public new IJoinOrSubQueryExprScope<ISubSelect<T>> CrossJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "CROSS JOIN", tableName, asAlias);
        }

        public new ISubSelect<T> FullOuterJoin(string tableName, string asAlias, string expression)
        {
            base.FullOuterJoin(tableName, asAlias, expression);
            return this;
        }

        public new IJoinOrSubQueryExprScope<ISubSelect<T>> FullOuterJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISubSelect<T>>(this, "FULL OUTER JOIN", tableName, asAlias);
        }

        public new ISubSelect<T> Where(params string[] expressions)
        {
            base.Where(expressions);
            return this;
        }

        public new IConditionalExprScope<ISubSelect<T>> Where()
        {
            return new ConditionalExprScope<ISubSelect<T>>(this);
        }

        public new ISubSelect<T> OrderBy(string fieldName, OrderType orderType)
        {
            base.OrderBy(fieldName, orderType);
            return this;
        }

        public new ISubSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType)
        {
            base.OrderBy(fieldAlias, fieldName, orderType);
            return this;
        }

        public new ISelectOrderBy<ISubSelect<T>> OrderBy()
        {
            return new SelectOrderBy<ISubSelect<T>>(this);
        }

        public new ISubSelect<T> GroupBy(string fieldName)
        {
            base.GroupBy(fieldName);
            return this;
        }

        public new ISubSelect<T> GroupBy(string fieldAlias, string fieldName)
        {
            base.GroupBy(fieldAlias, fieldName);
            return this;
        }

        public new ISelectGroupBy<ISubSelect<T>> GroupBy()
        {
            return new SelectGroupBy<ISubSelect<T>>(this);
        }

        public new ISubSelect<T> Having(params string[] expressions)
        {
            base.Having(expressions);
            return this;
        }

        public new IHavingExprScope<ISubSelect<T>> Having()
        {
            return new HavingExprScope<ISubSelect<T>>(this);
        }

        /// <summary>
        /// Delegates to the base, so a skip of 0 still emits no OFFSET in the rendered subquery.
        /// </summary>
        public new ISubSelect<T> Limit(int first, int skip = 0)
        {
            base.Limit(first, skip);
            return this;
        }

        public T End()
        {
            // Example: fieldName "id", no alias and keyword "IN" give Helper.ApplyFieldAlias("id",
            // null) + " IN (" + the subquery SQL + ") "; with fieldName null, the text starts at
            // the keyword.
            string subQueryField = string.Empty;
            if (_fieldName != null)
            {
                subQueryField = Helper.ApplyFieldAlias(_fieldName, _fieldAlias) + " ";
            }
            // GetType() supplies the runtime type as the sender argument.
            _parent.ApplySubSelect(GetType(), subQueryField + Keyword + " (" + GetCommandText() + ") ");

            return _parent;
        }
    }
}
