namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// A condition of a HAVING clause, optionally on an aggregate (COUNT, SUM, ...) of the field.
    /// </summary>
    public interface IHavingExpr<T> : IConditionalExpr<T> where T : IHavingExprDelegate, ISubSelectDelegate
    {
    }
}
