/*
 * Lets a second SELECT be built inside a combined query while keeping the fluent chain typed.
 * SqliteCombineQueryBuilder reuses SqliteQueryBuilder for clause building: each method forwards to
 * the base implementation and returns this as ICombineSelect<T>, so further calls stay on the
 * combined select. Parameterless forms such as Fields(), Where(), OrderBy() and GroupBy() open
 * sub-builders with this builder as their parent, and those report back here when their own End
 * runs. End returns the outer parent T.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteCombineQueryBuilder<T> : SqliteQueryBuilder, 
        ICombineSelect<T>
    {
        private T _parent;
        /// <summary>
        /// Set only by the constructor and stored as given, with no check of its value.
        /// </summary>
        public string CombineKeyword { get; private set; }
        public SqliteCombineQueryBuilder(T parent, string combineKeyword)
        {
            _parent = parent;
            CombineKeyword = combineKeyword;
        }

        public ICombineSelect<T> Select(string tableName, string asAlias = null)
        {
            base.Select(tableName, asAlias);
            return this;
        }

        public ICombineSelect<T> Fields(params string[] fields)
        {
            base.Fields(fields);
            return this;
        }

        /// <summary>
        /// The returned list adds its items to this builder only when its End is called; until then
        /// the query is unchanged.
        /// </summary>
        public ISelectFields<ICombineSelect<T>> Fields()
        {
            return new SelectFields<ICombineSelect<T>>(this);
        }

        public ICombineSelect<T> LeftJoin(string tableName, string asAlias, string expression)
        {
            base.LeftJoin(tableName, asAlias, expression);
            return this;
        }

        /// <summary>
        /// The two-argument join forms leave the join expression to the returned scope, which is
        /// created with the keyword "LEFT JOIN" and this builder as parent. The right, inner, cross
        /// and full outer forms below follow the same pattern with their own keywords.
        /// </summary>
        public IJoinOrSubQueryExprScope<ICombineSelect<T>> LeftJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "LEFT JOIN", tableName, asAlias);
        }

        public ICombineSelect<T> RightJoin(string tableName, string asAlias, string expression)
        {
            base.RightJoin(tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ICombineSelect<T>> RightJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "RIGHT JOIN", tableName, asAlias);
        }

        public ICombineSelect<T> InnerJoin(string tableName, string asAlias, string expression)
        {
            base.InnerJoin(tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ICombineSelect<T>> InnerJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "INNER JOIN", tableName, asAlias);
        }

        public ICombineSelect<T> CrossJoin(string tableName, string asAlias, string expression)
        {
            base.CrossJoin(tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ICombineSelect<T>> CrossJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "CROSS JOIN", tableName, asAlias);
        }

        public ICombineSelect<T> FullOuterJoin(string tableName, string asAlias, string expression)
        {
            base.FullOuterJoin(tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ICombineSelect<T>> FullOuterJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ICombineSelect<T>>(this, "FULL OUTER JOIN", tableName, asAlias);
        }

        public ICombineSelect<T> Where(params string[] expressions)
        {
            base.Where(expressions);
            return this;
        }

        /// <summary>
        /// The returned conditional scope has this builder as its parent, so its conditions belong
        /// to the combined select rather than to the outer query.
        /// </summary>
        public IConditionalExprScope<ICombineSelect<T>> Where()
        {
            return new ConditionalExprScope<ICombineSelect<T>>(this);
        }

        public ICombineSelect<T> OrderBy(string fieldName, OrderType orderType)
        {
            base.OrderBy(fieldName, orderType);
            return this;
        }

        public ICombineSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType)
        {
            base.OrderBy(fieldAlias, fieldName, orderType);
            return this;
        }

        /// <summary>
        /// SelectOrderBy's End passes the joined terms to this builder's ApplySelectOrderBy and
        /// returns this builder, not the outer parent.
        /// </summary>
        public ISelectOrderBy<ICombineSelect<T>> OrderBy()
        {
            return new SelectOrderBy<ICombineSelect<T>>(this);
        }

        public ICombineSelect<T> GroupBy(string fieldName)
        {
            base.GroupBy(fieldName);
            return this;
        }

        public ICombineSelect<T> GroupBy(string fieldAlias, string fieldName)
        {
            base.GroupBy(fieldAlias, fieldName);
            return this;
        }

        /// <summary>
        /// Likewise, SelectGroupBy's End calls ApplySelectGroupBy on this builder and returns it.
        /// </summary>
        public ISelectGroupBy<ICombineSelect<T>> GroupBy()
        {
            return new SelectGroupBy<ICombineSelect<T>>(this);
        }

        public ICombineSelect<T> Having(params string[] expressions)
        {
            base.Having(expressions);
            return this;
        }

        public IHavingExprScope<ICombineSelect<T>> Having()
        {
            return new HavingExprScope<ICombineSelect<T>>(this);
        }

        /// <summary>
        /// first and skip are passed to the base unchanged, and skip defaults to 0.
        /// </summary>
        public ICombineSelect<T> Limit(int first, int skip = 0)
        {
            base.Limit(first, skip);
            return this;
        }

        /// <summary>
        /// Leaves the combined select and returns the query that created it, without calling back
        /// into that parent.
        /// </summary>
        public T End()
        {
            return _parent;
        }
    }
}
