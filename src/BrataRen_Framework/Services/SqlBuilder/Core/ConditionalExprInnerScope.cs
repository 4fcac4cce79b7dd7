// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// A group of conditions in parentheses; its expressions are joined by AND unless And/Or say otherwise,
    /// and the group is joined to the parent's conditions by its group operator ("AND (...)", "OR (...)").
    /// </summary>
    public class ConditionalExprInnerScope<T> : IConditionalExprInnerScope<T> where T : IConditionalExprDelegate
    {
        protected readonly T _parent;
        protected readonly string _groupOpr;
        protected List<string> _tokens = new List<string>();

        public ConditionalExprInnerScope(T parent, string groupOpr = null)
        {
            _parent = parent;
            _groupOpr = groupOpr;
        }


        public IConditionalExpr<IConditionalExprInnerScope<T>> Expr(string fieldName)
        {
            return new ConditionalExpr<IConditionalExprInnerScope<T>>(this, fieldName);
        }

        public IConditionalExpr<IConditionalExprInnerScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new ConditionalExpr<IConditionalExprInnerScope<T>>(this, fieldName, fieldAlias);
        }


        public IConditionalExprInnerScope<T> And(params string[] expressions)
        {
            _tokens.Add("AND " + string.Join(" AND ", expressions));
            return this;
        }

        public IConditionalExprInnerScope<T> Or(params string[] expressions)
        {
            _tokens.Add("OR " + string.Join(" OR ", expressions));
            return this;
        }


        public T End()
        {
            if (_tokens.Count > 0)
            {
                var block = "(" + Helper.LeftLogicalOprTrim(string.Join(" ", _tokens.ToArray())) + ")";
                Apply(_groupOpr == null ? block : _groupOpr + " " + block);
            }

            return _parent;
        }


        protected virtual void Apply(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }

        public virtual void ApplyConditionalExpr(Type sender, string token)
        {
            if (sender.GetInterfaces().Contains(typeof(IConditionalExpr<IConditionalExprInnerScope<T>>)) && _tokens.Count > 0)
            {
                token = "AND " + token;
            }

            _tokens.Add(token);
        }

        public virtual void ApplyExpr(Type sender, string token)
        {
        }

        public void ApplySubSelect(Type sender, string query)
        {
            _tokens.Add((_tokens.Count > 0 ? "AND " : string.Empty) + query);
        }
    }
}
