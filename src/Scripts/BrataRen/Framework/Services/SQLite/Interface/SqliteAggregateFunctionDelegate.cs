/*
 * Parameter builder returned by select-field functions. SetField or SetExpr return T immediately,
 * IfNull and NullIf open a nested scope over a left-hand field, and End returns T.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteAggregateFunctionParams<T> : ISqliteFunctionParamsDelegate, ISqliteFunctionParams<T> where T : ISqliteFunctionParamsDelegate
    {
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldName);
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> IfNull(string leftValueFieldAlias, string leftValueFieldName);

        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldName);
        ISqliteAggregateFunctionsScope<ISqliteAggregateFunctionParams<T>> NullIf(string leftValueFieldAlias, string leftValueFieldName);

        T End();
    }
}
