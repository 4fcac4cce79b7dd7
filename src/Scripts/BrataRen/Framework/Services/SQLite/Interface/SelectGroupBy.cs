/*
 * GROUP BY builder: SetField calls chain, each optionally qualified by an alias, and End returns
 * the owning query, whose delegate receives the tokens.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectGroupByDelegate
    {
        void ApplySelectGroupBy(System.Type sender, string token);
    }

    public interface ISelectGroupBy<T> where T : ISelectGroupByDelegate
    {
        ISelectGroupBy<T> SetField(string fieldName);
        ISelectGroupBy<T> SetField(string fieldAlias, string fieldName);
        T End();
    }
}
