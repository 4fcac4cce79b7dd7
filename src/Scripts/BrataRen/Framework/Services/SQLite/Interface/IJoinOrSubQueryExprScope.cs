namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// The ON conditions of a JOIN.
    /// </summary>
    public interface IJoinOrSubQueryExprScope<T> : IConditionalExprScope<T> where T : IJoinOrSubQueryExprDelegate
    {
    }
}
