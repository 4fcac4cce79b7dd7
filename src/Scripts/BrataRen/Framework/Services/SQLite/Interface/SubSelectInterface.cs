/*
 * Nested SELECT used inside IN or EXISTS conditions. ISubSelect redeclares each ISelect builder
 * method with new, so chained calls keep the ISubSelect<T> type. End returns T, the outer
 * expression, which receives the rendered query through ApplySubSelect.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISubSelectDelegate
    {
        void ApplySubSelect(System.Type sender, string query);
    }

    /// <summary>
    /// Because it still inherits ISelect, a reference typed as ISelect exposes the base methods,
    /// whose ISelect return type does not offer End.
    /// </summary>
    public interface ISubSelect<T> : ISelect where T : ISubSelectDelegate
    {
        new ISubSelect<T> Select(string tableName, string asAlias = null);
        new ISubSelect<T> Fields(params string[] fields);
        new ISelectFields<ISubSelect<T>> Fields();
        new ISubSelect<T> LeftJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ISubSelect<T>> LeftJoin(string tableName, string asAlias);
        new ISubSelect<T> RightJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ISubSelect<T>> RightJoin(string tableName, string asAlias);
        new ISubSelect<T> InnerJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ISubSelect<T>> InnerJoin(string tableName, string asAlias);
        new ISubSelect<T> CrossJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ISubSelect<T>> CrossJoin(string tableName, string asAlias);
        new ISubSelect<T> FullOuterJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ISubSelect<T>> FullOuterJoin(string tableName, string asAlias);
        new ISubSelect<T> Where(params string[] expressions);
        new IConditionalExprScope<ISubSelect<T>> Where();
        new ISubSelect<T> OrderBy(string fieldName, OrderType orderType);
        new ISubSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType);
        new ISelectOrderBy<ISubSelect<T>> OrderBy();

        new ISubSelect<T> GroupBy(string fieldName);
        new ISubSelect<T> GroupBy(string fieldAlias, string fieldName);
        new ISelectGroupBy<ISubSelect<T>> GroupBy();

        new ISubSelect<T> Having(params string[] expressions);
        new IHavingExprScope<ISubSelect<T>> Having();

        /// <summary>
        /// Union, UnionAll, Except and Intercept are not redeclared, so calling them here returns
        /// ICombineSelect&lt;ISelect&gt; rather than a sub-select type.
        /// </summary>
        new ISubSelect<T> Limit(int first, int skip = 0);

        T End();
    }
}
