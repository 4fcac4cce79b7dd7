/*
 * ORDER BY builder whose Asc, Desc and Random calls chain on the same object; End returns the
 * owning query, which receives tokens through ApplySelectOrderBy.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectOrderByDelegate
    {
        void ApplySelectOrderBy(System.Type sender, string token);
    }

    public interface ISelectOrderBy<T> where T : ISelectOrderByDelegate
    {
        ISelectOrderBy<T> Asc(string fieldName);
        ISelectOrderBy<T> Asc(string fieldAlias, string fieldName);
        ISelectOrderBy<T> Desc(string fieldName);
        ISelectOrderBy<T> Desc(string fieldAlias, string fieldName);
        ISelectOrderBy<T> Random();
        T End();
    }
}
