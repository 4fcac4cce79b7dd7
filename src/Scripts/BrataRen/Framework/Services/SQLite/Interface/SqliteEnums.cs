/*
 * Column value types and sort directions; Undefined and Ascending are the zero defaults.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public enum SqliteFieldType
    {
        Undefined = 0,
        Int = 1,
        Float = 2,
        String = 3
    }

    public enum SqliteOrderType
    {
        Ascending = 0,
        Descending = 1
    }
}
