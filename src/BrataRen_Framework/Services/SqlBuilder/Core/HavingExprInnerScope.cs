// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

using System;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Variant of the inner scope for HAVING clauses. Expressions created here report through
    /// ApplyHavingExpr and are stored in _tokens as given. The finished result goes to the parent's
    /// ApplyHavingExpr instead of the conditional route.
    /// </summary>
    public class HavingExprInnerScope<T> : ConditionalExprInnerScope<T>, IHavingExprInnerScope<T>
        where T : IHavingExprDelegate
    {
        public HavingExprInnerScope(T parent, string groupOpr = null) : base(parent, groupOpr)
        {
        }

        public IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldName)
        {
            return new HavingExpr<IHavingExprInnerScope<T>>(this, fieldName,null);
        }

        public IHavingExpr<IHavingExprInnerScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprInnerScope<T>>(this, fieldName, fieldAlias);
        }

        protected override void Apply(string token)
        {
            _parent.ApplyHavingExpr(GetType(), token);
        }


        /// <summary>
        /// No logical operator is added here, so each token keeps exactly the text the expression
        /// produced.
        /// </summary>
        public void ApplyHavingExpr(Type type, string token)
        {
            _tokens.Add(token);
        }


        public override void ApplyConditionalExpr(Type sender, string token)
        {
        }

        public override void ApplyExpr(Type sender, string token)
        {
        }
    }

}
