/*
 * Fluent interfaces for conditional SQL clauses: a scope chains And, Or, Expr, Batch and Exists
 * calls and returns its parent T from End. An expression chain returns to its scope once a
 * comparison completes it.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface IConditionalExprScope<T> : IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate where T : IConditionalExprDelegate
    {
        IConditionalExprScope<T> And(params string[] expressions);
        IConditionalExprInnerScope<IConditionalExprScope<T>> And();
        IConditionalExprScope<T> Or(params string[] expressions);
        IConditionalExprInnerScope<IConditionalExprScope<T>> Or();
        IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldName);
        IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldAlias, string fieldName);
        IConditionalExprScope<IConditionalExprScope<T>> Batch();
        ISubSelect<IConditionalExprScope<T>> Exists();
        T End();
    }

    /// <summary>
    /// Adds Not, EqualsOr and a null test to the comparison chain; EqualsToNull ends the chain and
    /// returns T directly.
    /// </summary>
    public interface IConditionalExpr<T> : IExpr<T>, ISubSelectDelegate where T : IConditionalExprDelegate, ISubSelectDelegate
    {
        IConditionalExpr<T> Not();
        IConditionalExpr<T> EqualsOr();
        T EqualsToNull();
    }
}
