/*
 * Fluent builder for the column list of a SELECT. A function can have up to three forms: one
 * taking a field name, one that adds a table alias, and one that opens a parameter builder whose
 * End returns here. Finished items come back through ApplySqliteFunction or ApplyCaseWhenThen. End
 * returns T, which receives the column tokens through ApplySelectFields.
 */
namespace BrataRen.Framework.Services.SQLite
{
    public interface ISelectCaseWhenThenDelegate
    {
        void ApplyCaseWhenThen(System.Type sender, string token, string asAlias);
    }

    /// <summary>
    /// CASE builder typed by value type K: When pairs a match value with its result and chains,
    /// while Else or End returns to the field list, so Else comes last.
    /// </summary>
    public interface ISelectCaseWhenThen<T, K> where T : ISelectCaseWhenThenDelegate
    {
        ISelectCaseWhenThen<T, K> When(K value, K thenValue);
        T Else(K value);

        T End();
    }

    /// <summary>
    /// Receives all finished column tokens as a string array, along with the sender's Type.
    /// </summary>
    public interface ISelectFieldsDelegate
    {
        void ApplySelectFields(System.Type sender, string[] tokens);
    }

    public interface ISelectFields<T> : IParental, ISelectCaseWhenThenDelegate, ISqliteFunctionParamsDelegate where T : ISelectFieldsDelegate
    {
        /// <summary>
        /// Two-name overloads qualify the field with a table alias and require asAlias; one-name
        /// overloads leave the alias optional, defaulting to null.
        /// </summary>
        ISelectFields<T> Count(string fieldName, string asAlias = null);
        ISelectFields<T> Count(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Count();

        ISelectFields<T> Sum(string fieldName, string asAlias = null);
        ISelectFields<T> Sum(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Sum();

        ISelectFields<T> Distinct(string fieldName, string asAlias = null);
        ISelectFields<T> Distinct(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Distinct();

        ISelectFields<T> Avg(string fieldName, string asAlias = null);
        ISelectFields<T> Avg(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Avg();

        ISelectFields<T> Max(string fieldName, string asAlias = null);
        ISelectFields<T> Max(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Max();

        ISelectFields<T> Min(string fieldName, string asAlias = null);
        ISelectFields<T> Min(string fieldAlias, string fieldName, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Min();

        /// <summary>
        /// GroupConcat always takes the separator, including in the form that opens a parameter
        /// builder.
        /// </summary>
        ISelectFields<T> GroupConcat(string fieldName, string separator, string asAlias = null);
        ISelectFields<T> GroupConcat(string fieldAlias, string fieldName, string separator, string asAlias);
        ISqliteAggregateFunctionParams<ISelectFields<T>> GroupConcat(string separator);

        /// <summary>
        /// Substr through Round, apart from JulianDay and Random, return a parameter builder whose
        /// SetField or SetExpr supplies the operand and returns straight to the field list.
        /// </summary>
        ISqliteAggregateFunctionParams<ISelectFields<T>> Substr(int start, int length);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Trim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Ltrim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Rtrim(string chars = null);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Length();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Replace(string pattern, string replacement);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Upper();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Lower();
        ISqliteAggregateFunctionParams<ISelectFields<T>> Instr(string substr);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Coalesce(params string[] expressions);
        ISqliteAggregateFunctionParams<ISelectFields<T>> IfNull(string rightExpression);
        ISqliteAggregateFunctionParams<ISelectFields<T>> NullIf(string rightExpression);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Date(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Time(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> DateTime(params string[] modifiers);
        ISqliteAggregateFunctionParams<ISelectFields<T>> Strftime(string format, params string[] modifiers);

        /// <summary>
        /// JulianDay and Random take no field and are added directly, with an optional alias.
        /// </summary>
        ISelectFields<T> JulianDay(string asAlias = null);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Abs();

        ISelectFields<T> Random(string asAlias = null);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Round(int precision);

        /// <summary>
        /// Batch adds several fields that share one table alias in a single call.
        /// </summary>
        ISelectFields<T> Batch(string fieldAlias, params string[] fieldNames);

        /// <summary>
        /// K is the type of the compared and returned values and stays fixed for the whole CASE
        /// builder.
        /// </summary>
        ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldAlias, string fieldName, string asAlias);
        ISelectCaseWhenThen<ISelectFields<T>, K> Case<K>(string fieldName, string asAlias = null);

        ISelectFields<T> Field(string fieldName, string asAlias = null);
        ISelectFields<T> Field(string fieldAlias, string fieldName, string asAlias);

        ISqliteAggregateFunctionParams<ISelectFields<T>> Expr();

        T End();
    }
}
