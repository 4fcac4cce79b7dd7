namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// The right-hand value of IFNULL / NULLIF around an aggregate function.
    /// </summary>
    public interface ISqliteAggregateFunctionsScope<T> : ISqliteFunctionParams<T> where T : ISqliteFunctionParamsDelegate
    {
    }
}
