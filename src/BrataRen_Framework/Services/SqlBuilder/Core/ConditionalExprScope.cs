// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace

using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Collects WHERE-style condition fragments in order and, on End, joins them into one block for
    /// the parent. Each fragment after the first carries its own leading AND or OR.
    /// </summary>
    public class ConditionalExprScope<T> : IConditionalExprScope<T> where T : IConditionalExprDelegate
    {
        protected readonly T _parent;
        /// <summary>
        /// Ordered condition fragments. Each entry after the first is expected to start with its
        /// logical operator, because End joins them with a single space and adds no operator of its
        /// own.
        /// </summary>
        protected List<string> _tokens = new List<string>();

        public ConditionalExprScope(T parent)
        {
            _parent = parent;
        }


        /// <summary>
        /// The returned ConditionalExpr reports its finished comparison back through
        /// ApplyConditionalExpr, and that method decides whether to prefix AND.
        /// </summary>
        public IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldName)
        {
            return new ConditionalExpr<IConditionalExprScope<T>>(this, fieldName);
        }

        /// <summary>
        /// The alias comes first in this signature but is passed to the ConditionalExpr constructor
        /// after the field name.
        /// </summary>
        public IConditionalExpr<IConditionalExprScope<T>> Expr(string fieldAlias, string fieldName)
        {
            return new ConditionalExpr<IConditionalExprScope<T>>(this, fieldName, fieldAlias);
        }


        /// <summary>
        /// Builds one fragment from raw SQL strings. For example, And("x = 1", "y = 2") adds "AND x
        /// = 1 AND y = 2".
        /// </summary>
        public IConditionalExprScope<T> And(params string[] expressions)
        {
            var token = "AND " + string.Join(" AND ", expressions);
            _tokens.Add(token);
            return this;
        }

        public IConditionalExprInnerScope<IConditionalExprScope<T>> And()
        {
            return new ConditionalExprInnerScope<IConditionalExprScope<T>>(this, "AND");
        }


        public IConditionalExprScope<T> Or(params string[] expressions)
        {
            var token = "OR " + string.Join(" OR ", expressions);
            _tokens.Add(token);
            return this;
        }
        
        public IConditionalExprInnerScope<IConditionalExprScope<T>> Or()
        {
            return new ConditionalExprInnerScope<IConditionalExprScope<T>>(this, "OR");
        }
        
        /// <summary>
        /// Opens a nested scope whose parent is this scope. Its End reports with a type
        /// implementing IConditionalExprScope&lt;IConditionalExprScope&lt;T&gt;&gt;, so
        /// ApplyConditionalExpr wraps the block in parentheses.
        /// </summary>
        public IConditionalExprScope<IConditionalExprScope<T>> Batch()
        {
            return new ConditionalExprScope<IConditionalExprScope<T>>(this);
        }


        public ISubSelect<IConditionalExprScope<T>> Exists()
        {
            return new SqliteSubQueryBuilder<IConditionalExprScope<T>>(this, "EXISTS");
        }


        /// <summary>
        /// Tokens ["a = 1", "AND b = 2"] become "a = 1 AND b = 2". An empty list passes an empty
        /// string up. The parent is returned so chaining continues at the outer level.
        /// </summary>
        public virtual T End()
        {
            var expressionBlock = string.Join(" ", _tokens.ToArray());
            ApplyToken(expressionBlock);

            return _parent;
        }


        /// <summary>
        /// The sender's type picks the joining rule. A single expression gets "AND " only when
        /// earlier tokens exist, so the first condition stays bare. A nested scope's block "OR a =
        /// 1 OR b = 2" has its leading OR stripped and becomes "AND (a = 1 OR b = 2)". Any other
        /// sender's token is added unchanged.
        /// </summary>
        public virtual void ApplyConditionalExpr(Type sender, string token)
        {
            var interfaces = sender.GetInterfaces();
            if (interfaces.Contains(typeof(IConditionalExpr<IConditionalExprScope<T>>)))
            {
                if (_tokens.Count > 0)
                    token = "AND " + token;
            }
            else if (interfaces.Contains(typeof(IConditionalExprScope<IConditionalExprScope<T>>)))
            {
                token = "AND (" + Helper.LeftLogicalOprTrim(token) + ")";
            }

            _tokens.Add(token);
        }

        /// <summary>
        /// GetType() is passed so the parent can classify this scope by its interfaces. Subclasses
        /// override this to route the block to a different delegate method.
        /// </summary>
        protected virtual void ApplyToken(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }

        public void ApplyExpr(Type sender, string token)
        {
        }

        /// <summary>
        /// A subquery returned through this scope, such as one from Exists(), is stored with an
        /// "AND " prefix whatever its position.
        /// </summary>
        public void ApplySubSelect(Type sender, string query)
        {
            _tokens.Add("AND " + query);
        }
    }
}
