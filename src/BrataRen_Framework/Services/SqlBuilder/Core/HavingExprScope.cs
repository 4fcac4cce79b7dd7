/*
 * Builds HAVING conditions. Count, Sum, Avg, Max and Min create HavingExpr objects that wrap the
 * field in that function name and report back through ApplyHavingExpr. ApplyHavingExpr joins the
 * conditions with AND and wraps nested Batch blocks in parentheses. The token list and End come
 * from ConditionalExprScope, and the ApplyToken override sends the joined block to the parent's
 * ApplyHavingExpr. The new members hide the base versions so a chain keeps returning having-scope
 * types and their aggregate helpers.
 */
using System;
using System.Linq;

namespace BrataRen.Framework.Services.SQLite
{
    public class HavingExprScope<T> : ConditionalExprScope<T>, IHavingExprScope<T>
        where T : IHavingExprDelegate
    {
        public HavingExprScope(T parent) : base(parent)
        {
        }

        /*===HAVING SCOPE===*/

        public IHavingExpr<IHavingExprScope<T>> Count(string fieldName)
        {
            // Count("id").GreaterThan(3) adds "COUNT(id) > 3" to this scope.
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "COUNT");
        }

        public IHavingExpr<IHavingExprScope<T>> Count(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "COUNT");
        }

        public IHavingExpr<IHavingExprScope<T>> Sum(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "SUM");
        }

        public IHavingExpr<IHavingExprScope<T>> Sum(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "SUM");
        }

        public IHavingExpr<IHavingExprScope<T>> Avg(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "AVG");
        }

        public IHavingExpr<IHavingExprScope<T>> Avg(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "AVG");
        }

        public IHavingExpr<IHavingExprScope<T>> Max(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "MAX");
        }

        public IHavingExpr<IHavingExprScope<T>> Max(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "MAX");
        }

        public IHavingExpr<IHavingExprScope<T>> Min(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, null, "MIN");
        }

        public IHavingExpr<IHavingExprScope<T>> Min(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias, "MIN");
        }


        /// <summary>
        /// The base method adds the token. This scope is returned as an IHavingExprScope so the
        /// next call can still use the aggregate helpers.
        /// </summary>
        public new IHavingExprScope<T> And(params string[] expressions)
        {
            base.And(expressions);
            return this;
        }
        
        /// <summary>
        /// The inner scope's result comes back through ApplyHavingExpr, not ApplyConditionalExpr.
        /// </summary>
        public new IHavingExprInnerScope<IHavingExprScope<T>> And()
        {
            return new HavingExprInnerScope<IHavingExprScope<T>>(this, "AND");
        }


        public new IHavingExprScope<T> Or(params string[] expressions)
        {
            base.Or(expressions);
            return this;
        }

        public new IHavingExprInnerScope<IHavingExprScope<T>> Or()
        {
            return new HavingExprInnerScope<IHavingExprScope<T>>(this, "OR");
        }
        
        
        /// <summary>
        /// The nested scope's End reports through this scope's ApplyHavingExpr with a type
        /// implementing IHavingExprScope&lt;IHavingExprScope&lt;T&gt;&gt;. That selects the branch
        /// that adds parentheses.
        /// </summary>
        public new IHavingExprScope<IHavingExprScope<T>> Batch()
        {
            return new HavingExprScope<IHavingExprScope<T>>(this);
        }
        
        /// <summary>
        /// With no command name the field is not wrapped, but the condition still arrives through
        /// ApplyHavingExpr.
        /// </summary>
        public new IHavingExpr<IHavingExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName, fieldAlias);
        }

        public new IHavingExpr<IHavingExprScope<T>> Expr(string fieldName)
        {
            return new HavingExpr<IHavingExprScope<T>>(this, fieldName);
        }


        /// <summary>
        /// Tokens "COUNT(id) &gt; 3" and then "SUM(x) &lt; 10" are stored as "COUNT(id) &gt; 3" and
        /// "AND SUM(x) &lt; 10". A batch block "a OR b" is stored as "AND (a OR b)". The checks
        /// name closed generic types whose parent is this scope type, so only expressions and
        /// batches created here match. Tokens from any other sender are added unchanged.
        /// </summary>
        public void ApplyHavingExpr(Type sender, string token)
        {
            var interfaces = sender.GetInterfaces();
            if (interfaces.Contains(typeof(IHavingExpr<IHavingExprScope<T>>)))
            {
                if (_tokens.Count > 0)
                    token = "AND " + token;
            }
            else if (interfaces.Contains(typeof(IHavingExprScope<IHavingExprScope<T>>)))
            {
                token = "AND (" + Helper.LeftLogicalOprTrim(token) + ")";
            }

            _tokens.Add(token);
        }
        
        /// <summary>
        /// This makes End deliver the joined block to the parent as a HAVING token.
        /// </summary>
        protected override void ApplyToken(string token)
        {
            _parent.ApplyHavingExpr(GetType(), token);
        }
    }
    
}
