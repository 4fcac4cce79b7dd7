/*
 * Core fluent contracts for single-field SQL expressions. IExprDelegate receives each finished
 * expression as a string token along with the sender's Type. A scope opens expressions with Expr
 * and returns to its parent through End, and each IExpr comparison method returns the parent T,
 * which closes the expression.
 */
using System;

namespace BrataRen.Framework.Services.SQLite
{
    public interface IExprDelegate
    {
        void ApplyExpr(Type sender, string token);
    }

    public interface IExprScope<T> : IExprDelegate, ISubSelectDelegate where T : IExprDelegate
    {
        IExpr<IExprScope<T>> Expr(string fieldAlias, string fieldName);
        IExpr<IExprScope<T>> Expr(string fieldName);
        T End();
    }

    /// <summary>
    /// Not and EqualsOr return the same chain, so these modifiers come before a comparison; every
    /// other member returns T, except In(), which opens a sub-select whose End returns T.
    /// </summary>
    public interface IExpr<T> : ISubSelectDelegate where T : IExprDelegate, ISubSelectDelegate
    {
        IExpr<T> Not();
        IExpr<T> EqualsOr();

        T Equals(string expression);
        T Equals(int value);
        T Equals(float value);
        T Equals(double value);
        T Equals(bool value);
        T Equals(DateTime value);

        T GreaterThan(int value);
        T GreaterThan(float value);
        T GreaterThan(double value);
        T GreaterThan(DateTime value);

        T LowerThan(int value);
        T LowerThan(float value);
        T LowerThan(double value);
        T LowerThan(DateTime value);

        T In(params string[] values);
        T In(params int[] values);
        T In(params float[] values);
        T In(params double[] values);
        T In(params DateTime[] value);

        ISubSelect<T> In();

        T Like(string wildcard);
        T Glob(string unixWildcard);

        T Between(int from, int to);
        T Between(float from, float to);
        T Between(double from, double to);
        T Between(DateTime from, DateTime to);

        // field name comparison
        T Equals(string fieldAlias, string fieldName);
        T GreaterThan(string fieldAlias, string fieldName);
        T LowerThan(string fieldAlias, string fieldName);
    }
}
