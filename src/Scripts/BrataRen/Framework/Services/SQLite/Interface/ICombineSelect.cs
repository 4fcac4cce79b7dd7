namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// The second SELECT of a UNION / UNION ALL / EXCEPT / INTERSECT; End returns to the first one.
    /// </summary>
    public interface ICombineSelect<T> : ISelect
    {
        new ICombineSelect<T> Select(string tableName, string asAlias = null);
        new ICombineSelect<T> Fields(params string[] fields);
        new ISelectFields<ICombineSelect<T>> Fields();
        new ICombineSelect<T> LeftJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ICombineSelect<T>> LeftJoin(string tableName, string asAlias);
        new ICombineSelect<T> RightJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ICombineSelect<T>> RightJoin(string tableName, string asAlias);
        new ICombineSelect<T> InnerJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ICombineSelect<T>> InnerJoin(string tableName, string asAlias);
        new ICombineSelect<T> CrossJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ICombineSelect<T>> CrossJoin(string tableName, string asAlias);
        new ICombineSelect<T> FullOuterJoin(string tableName, string asAlias, string expression);
        new IJoinOrSubQueryExprScope<ICombineSelect<T>> FullOuterJoin(string tableName, string asAlias);
        new ICombineSelect<T> Where(params string[] expressions);
        new IConditionalExprScope<ICombineSelect<T>> Where();
        new ICombineSelect<T> OrderBy(string fieldName, OrderType orderType);
        new ICombineSelect<T> OrderBy(string fieldAlias, string fieldName, OrderType orderType);
        new ISelectOrderBy<ICombineSelect<T>> OrderBy();
        new ICombineSelect<T> GroupBy(string fieldName);
        new ICombineSelect<T> GroupBy(string fieldAlias, string fieldName);
        new ISelectGroupBy<ICombineSelect<T>> GroupBy();
        new ICombineSelect<T> Having(params string[] expressions);
        new IHavingExprScope<ICombineSelect<T>> Having();
        new ICombineSelect<T> Limit(int first, int skip = 0);
        T End();
    }
}
