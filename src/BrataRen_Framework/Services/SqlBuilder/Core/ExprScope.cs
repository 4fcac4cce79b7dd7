// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

using System;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Holds a single expression. Each ApplyExpr or ApplySubSelect call replaces _scopeToken, so
    /// only the latest one survives. End then hands that token, or null if none arrived, to the
    /// parent.
    /// </summary>
    public class ExprScope<T> : IExprScope<T> where T : IExprDelegate
    {
        /// <summary>
        /// The parent class
        /// </summary>
        private readonly T _parent;

        /// <summary>
        /// String to store the scope's token
        /// </summary>
        private string _scopeToken;

        public ExprScope(T parent)
        {
            _parent = parent;
        }
        
        public IExpr<IExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new Expr<IExprScope<T>>(this, fieldName, fieldAlias);
        }

        public IExpr<IExprScope<T>> Expr(string fieldName)
        {
            return new Expr<IExprScope<T>>(this, fieldName);
        }

        public T End()
        {
            // GetType() lets the parent tell by interface that the token came from a scope.
            _parent.ApplyExpr(GetType(), _scopeToken);
            return _parent;
        }
        
        public void ApplySubSelect(Type sender, string query)
        {
            _scopeToken = query;
        }
        
        public void ApplyExpr(Type sender, string token)
        {
            _scopeToken = token;
        }
    }

}
