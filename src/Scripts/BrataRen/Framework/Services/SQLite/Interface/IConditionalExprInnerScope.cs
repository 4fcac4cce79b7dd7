namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// A parenthesised group of conditions joined to its parent's conditions by AND or OR.
    /// </summary>
    public interface IConditionalExprInnerScope<T> : IConditionalExprDelegate, IExprDelegate, ISubSelectDelegate where T : IConditionalExprDelegate
    {
        IConditionalExprInnerScope<T> And(params string[] expressions);
        IConditionalExprInnerScope<T> Or(params string[] expressions);
        IConditionalExpr<IConditionalExprInnerScope<T>> Expr(string fieldName);
        IConditionalExpr<IConditionalExprInnerScope<T>> Expr(string fieldAlias, string fieldName);
        T End();
    }
}
