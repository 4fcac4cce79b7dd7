/*
 * Supplies a function's operand: SetField names a column, optionally qualified by an alias, and
 * SetExpr takes a literal of several types, each returning T. The delegate receives the finished
 * function token and its optional alias.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface ISqliteFunctionParamsDelegate
    {
        void ApplySqliteFunction(Type sender, string token, string asAlias);
    }

    public interface ISqliteFunctionParams<T>
    {
        T SetField(string fieldName, string asAlias = null);
        T SetField(string fieldAlias, string fieldName, string asAlias);
        T SetExpr(string value, string asAlias = null);
        T SetExpr(int value, string asAlias = null);
        T SetExpr(float value, string asAlias = null);
        T SetExpr(double value, string asAlias = null);
        T SetExpr(bool value, string asAlias = null);
        T SetExpr(DateTime value, string asAlias = null);
    }
}
