/*
 * Top-level fluent SELECT builder. Each clause has a shortcut that takes raw expression strings
 * and returns ISelect. Each clause also has an overload that opens a nested builder whose End
 * returns to ISelect. The many delegate interfaces it implements are how those nested builders
 * hand their tokens back, and GetCommandText yields the final SQL.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelect : ISqliteCommandBuilder, ISelectFieldsDelegate, IExprDelegate, IJoinOrSubQueryExprDelegate, IConditionalExprDelegate, ISelectGroupByDelegate, ISelectOrderByDelegate, IHavingExprDelegate, ISubSelectDelegate
    {
        ISelect Select(string tableName, string asAlias = null);
        ISelect Fields(params string[] fields);
        ISelectFields<ISelect> Fields();
        ISelect LeftJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISelect> LeftJoin(string tableName, string asAlias);
        ISelect RightJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISelect> RightJoin(string tableName, string asAlias);
        ISelect InnerJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISelect> InnerJoin(string tableName, string asAlias);
        ISelect CrossJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISelect> CrossJoin(string tableName, string asAlias);
        ISelect FullOuterJoin(string tableName, string asAlias, string expression);
        IJoinOrSubQueryExprScope<ISelect> FullOuterJoin(string tableName, string asAlias);
        ISelect Where(params string[] expressions);
        IConditionalExprScope<ISelect> Where();
        ISelect OrderBy(string fieldName, OrderType orderType);
        ISelect OrderBy(string fieldAlias, string fieldName, OrderType orderType);
        ISelectOrderBy<ISelect> OrderBy();

        ISelect GroupBy(string fieldName);
        ISelect GroupBy(string fieldAlias, string fieldName);
        ISelectGroupBy<ISelect> GroupBy();

        ISelect Having(params string[] expressions);
        IHavingExprScope<ISelect> Having();

        /// <summary>
        /// Limit takes the row count first, then an optional number of rows to skip, which defaults
        /// to 0.
        /// </summary>
        ISelect Limit(int first, int skip = 0);

        /// <summary>
        /// These open a second select that is combined with this one through the matching set
        /// operator.
        /// </summary>
        ICombineSelect<ISelect> Union();
        ICombineSelect<ISelect> UnionAll();
        ICombineSelect<ISelect> Except();
        ICombineSelect<ISelect> Intercept();
    }

    public enum OrderType {ASC, DESC}
}
