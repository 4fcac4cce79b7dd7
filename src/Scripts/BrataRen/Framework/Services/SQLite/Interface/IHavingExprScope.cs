/*
 * Fluent contracts for SQL HAVING conditions. They mirror the conditional scope interfaces but
 * redeclare And, Or, Batch and Expr to return having-specific types. This keeps the aggregate
 * helpers available on chained calls, and finished tokens go to ApplyHavingExpr on the delegate.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface IHavingExprDelegate : IConditionalExprDelegate, IExprDelegate
    {
        void ApplyHavingExpr(Type sender, string token);
    }

    public interface IHavingExprInnerScope<T> : IConditionalExprInnerScope<T>, IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate, IHavingExprDelegate where T : IHavingExprDelegate
    {
        IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldName);
        IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldAlias, string fieldName);
    }

    /// <summary>
    /// Count, Sum, Avg, Max and Min each open a having expression over a field, which can be
    /// qualified by a table alias, and return to the same scope when the comparison completes.
    /// </summary>
    public interface IHavingExprScopeExtra<T> where T : IHavingExprDelegate
    {
        IHavingExpr<IHavingExprScope<T>> Count(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Count(string fieldAlias, string fieldName);

        IHavingExpr<IHavingExprScope<T>> Sum(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Sum(string fieldAlias, string fieldName);

        IHavingExpr<IHavingExprScope<T>> Avg(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Avg(string fieldAlias, string fieldName);

        IHavingExpr<IHavingExprScope<T>> Max(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Max(string fieldAlias, string fieldName);

        IHavingExpr<IHavingExprScope<T>> Min(string fieldName);
        IHavingExpr<IHavingExprScope<T>> Min(string fieldAlias, string fieldName);
    }

    /// <summary>
    /// Hides the inherited conditional-scope methods with same-named members that differ only in
    /// return type, so an implementing class must implement at least one of each pair explicitly.
    /// </summary>
    public interface IHavingExprScope<T> : IConditionalExprScope<T>, IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate, IHavingExprScopeExtra<T>, IHavingExprDelegate where T : IHavingExprDelegate
    {
        IHavingExprScope<T> And(params string[] expressions);
        IHavingExprInnerScope<IHavingExprScope<T>> And();
        IHavingExprScope<T> Or(params string[] expressions);
        IHavingExprInnerScope<IHavingExprScope<T>> Or();
        IHavingExprScope<IHavingExprScope<T>> Batch();
        IHavingExpr<IHavingExprScope<T>> Expr(string fieldAlias, string fieldName);
        IHavingExpr<IHavingExprScope<T>> Expr(string fieldName);
    }
}
