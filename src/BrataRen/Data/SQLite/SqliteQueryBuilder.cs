/*
 * Builds SQLite SELECT statements through chained calls that store SQL fragments in one token list
 * per clause. GetCommandText then joins those lists into one string in SQL clause order. The
 * direct overloads format their tokens themselves. The parameterless overloads return scope
 * objects that are given this builder and write finished tokens back through the Apply* callbacks,
 * which append them unchanged. One UNION, UNION ALL, EXCEPT or INTERSECT partner query can be
 * attached, and its text follows this query's own clauses.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteQueryBuilder : ISelect, ISqliteCommandBuilder,
        ISelectFieldsDelegate, IExprDelegate, IJoinOrSubQueryExprDelegate,
        IConditionalExprDelegate, ISelectGroupByDelegate, ISelectOrderByDelegate,
        IHavingExprDelegate, ISubSelectDelegate
    {
        /// <summary>
        /// Table token used after FROM; it stays null until Select is called.
        /// </summary>
        private string _selectTableToken;
        private List<string> _fieldsTokens = new List<string>();
        private List<string> _joinTokens = new List<string>();
        private List<string> _whereTokens = new List<string>();
        private List<string> _orderByTokens = new List<string>();
        private List<string> _groupByTokens = new List<string>();
        private List<string> _havingTokens = new List<string>();
        /// <summary>
        /// Both stay null until Limit is called, and GetCommandText emits LIMIT only when
        /// _limitFirst has a value.
        /// </summary>
        private int?     _limitFirst;
        private int?     _limitSkip;

        /// <summary>
        /// Partner query for a set operation; assertCombineQuery keeps this to at most one per
        /// builder.
        /// </summary>
        private SqliteCombineQueryBuilder<ISelect> _combineQuery;

        public ISelect Select(string tableName, string asAlias = null)
        {
            _selectTableToken = Helper.ApplyTableAlias(tableName, asAlias);
            return this;
        }

        /// <summary>
        /// Adds each string as it is; calling Fields again extends the list rather than replacing
        /// it.
        /// </summary>
        public ISelect Fields(params string[] fields)
        {
            foreach (var field in fields)
            {
                _fieldsTokens.Add(field);
            }
            return this;
        }

        /// <summary>
        /// The returned scope writes its tokens back through ApplySelectFields, which feeds them
        /// into Fields.
        /// </summary>
        public ISelectFields<ISelect> Fields()
        {
            return new SelectFields<ISelect>(this);
        }

        public ISelect LeftJoin(string tableName, string asAlias, string expression)
        {
            AddJoin("LEFT JOIN", tableName, asAlias, expression);
            return this;
        }

        /// <summary>
        /// The scope form lets the ON expression be built in steps; the scope writes the finished
        /// join token back through ApplyJoinOrSubQueryExpr.
        /// </summary>
        public IJoinOrSubQueryExprScope<ISelect> LeftJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISelect>(this, "LEFT JOIN", tableName, asAlias);
        }

        public ISelect RightJoin(string tableName, string asAlias, string expression)
        {
            AddJoin("RIGHT JOIN", tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ISelect> RightJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISelect>(this, "RIGHT JOIN", tableName, asAlias);
        }

        public ISelect InnerJoin(string tableName, string asAlias, string expression)
        {
            AddJoin("INNER JOIN", tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ISelect> InnerJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISelect>(this, "INNER JOIN", tableName, asAlias);
        }

        public ISelect CrossJoin(string tableName, string asAlias, string expression)
        {
            AddJoin("CROSS JOIN", tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ISelect> CrossJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISelect>(this, "CROSS JOIN", tableName, asAlias);
        }

        public ISelect FullOuterJoin(string tableName, string asAlias, string expression)
        {
            AddJoin("FULL OUTER JOIN", tableName, asAlias, expression);
            return this;
        }

        public IJoinOrSubQueryExprScope<ISelect> FullOuterJoin(string tableName, string asAlias)
        {
            return new JoinOrSubQueryExprScope<ISelect>(this, "FULL OUTER JOIN", tableName, asAlias);
        }

        private void AddJoin(string joinLiteral, string tableName, string asAlias, string expression)
        {
            // Example: ("LEFT JOIN", "orders", "o", "o.uid = u.id") gives LEFT JOIN, then
            // Helper.ApplyTableAlias("orders", "o"), then ON (o.uid = u.id). CROSS JOIN also gets
            // an ON clause through this path.
            _joinTokens.Add(joinLiteral + " " + Helper.ApplyTableAlias(tableName, asAlias) + " ON (" + expression + ")");
        }

        public ISelect Where(params string[] expressions)
        {
            foreach (var expression in expressions)
            {
                // Each expression gets an "AND " prefix and becomes its own token, so conditions
                // from several calls combine with AND.
                _whereTokens.Add("AND " + expression);
            }
            return this;
        }

        public IConditionalExprScope<ISelect> Where()
        {
            return new ConditionalExprScope<ISelect>(this);
        }

        public ISelect OrderBy(string fieldName, OrderType orderType)
        {
            // orderType is appended through its ToString(), so the SQL receives the enum member's
            // name.
            _orderByTokens.Add(fieldName + " " + orderType);
            return this;
        }

        public ISelect OrderBy(string fieldAlias, string fieldName, OrderType orderType)
        {
            _orderByTokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias) + " " + orderType);
            return this;
        }

        public ISelectOrderBy<ISelect> OrderBy()
        {
            return new SelectOrderBy<ISelect>(this);    
        }

        public ISelect GroupBy(string fieldName)
        {
            _groupByTokens.Add(fieldName);
            return this;
        }

        public ISelect GroupBy(string fieldAlias, string fieldName)
        {
            _groupByTokens.Add(Helper.ApplyFieldAlias(fieldName, fieldAlias));
            return this;
        }

        public ISelectGroupBy<ISelect> GroupBy()
        {
            return new SelectGroupBy<ISelect>(this);
        }

        public ISelect Having(params string[] expressions)
        {
            foreach (var expression in expressions)
            {
                _havingTokens.Add("AND " + expression);
            }
            return this;
        }

        public IHavingExprScope<ISelect> Having()
        {
            return new HavingExprScope<ISelect>(this);
        }

        /// <summary>
        /// The default skip of 0 emits no OFFSET; only a positive skip adds one.
        /// </summary>
        public ISelect Limit(int first, int skip = 0)
        {
            _limitFirst = first;
            _limitSkip = skip;
            return this;
        }

        public ICombineSelect<ISelect> Union()
        {
            // This check runs before a partner is created, so a second set operation throws
            // instead of replacing the first.
            assertCombineQuery();
            _combineQuery = new SqliteCombineQueryBuilder<ISelect>(this, "UNION");
            return _combineQuery;
        }

        public ICombineSelect<ISelect> UnionAll()
        {
            assertCombineQuery();
            _combineQuery = new SqliteCombineQueryBuilder<ISelect>(this, "UNION ALL");
            return _combineQuery;
        }

        public ICombineSelect<ISelect> Except()
        {
            assertCombineQuery();
            _combineQuery = new SqliteCombineQueryBuilder<ISelect>(this, "EXCEPT");
            return _combineQuery;
        }

        public ICombineSelect<ISelect> Intercept()
        {
            assertCombineQuery();
            _combineQuery = new SqliteCombineQueryBuilder<ISelect>(this, "INTERSECT");
            return _combineQuery;
        }

        private void assertCombineQuery()
        {
            if (_combineQuery != null)
            {
                throw new Exception("Cannot use combined Query second time.");
            }
        }

        #region Parent interface implementation

        public void ApplySelectFields(Type sender, string[] tokens)
        {
            Fields(tokens);
        }

        public void ApplyExpr(Type sender, string token){}

        public void ApplyConditionalExpr(Type type, string token)
        {
            // Scope tokens arrive complete, so no "AND " prefix is added here, unlike in
            // Where(params).
            _whereTokens.Add(token);
        }

        public void ApplyJoinOrSubQueryExpr(Type type, string token)
        {
            _joinTokens.Add(token);
        }

        public void ApplySelectGroupBy(Type sender, string token)
        {
            _groupByTokens.Add(token);
        }

        public void ApplySelectOrderBy(Type sender, string token)
        {
            _orderByTokens.Add(token);
        }

        public void ApplyHavingExpr(Type type, string token)
        {
            _havingTokens.Add(token);
        }
        public void ApplySubSelect(Type sender, string query) {}

        #endregion

        public string GetCommandText()
        {
            // Example: Select("users", "u"), Fields("u.id", "u.name"), Where("u.age > 3"),
            // Limit(10, 5) give SELECT u.id, u.name, then a FROM line with the table token, a
            // WHERE block built from "AND u.age > 3", and LIMIT 10 OFFSET 5, with each clause on a
            // new line.
            StringBuilder command = new StringBuilder("SELECT ");

            // With no field tokens the query selects every column.
            if (_fieldsTokens.Count == 0)
            {
                command.Append("* ");
            }
            else
            {
                string fieldItems = string.Join(", ", _fieldsTokens.ToArray());
                command.Append(fieldItems);
            }

            command.Append("\nFROM " + _selectTableToken);

            if (_joinTokens.Count > 0)
            {
                foreach (var joinToken in _joinTokens)
                {
                    command.Append("\n" + joinToken + " ");
                }
            }

            if (_whereTokens.Count > 0)
            {
                // The tokens are joined with newline and tab and still carry the "AND " prefixes
                // from Where(params); the joined text passes through Helper.LeftLogicalOprTrim
                // before it is appended.
                string whereItems = "\nWHERE \n\t" + Helper.LeftLogicalOprTrim(string.Join("\n\t", _whereTokens.ToArray()));
                command.Append(whereItems + " ");
            }

            if (_groupByTokens.Count > 0)
            {
                // GROUP BY and ORDER BY items are joined with commas, while WHERE and HAVING
                // tokens are joined with newlines.
                string groupItems = "\nGROUP BY \n\t" + string.Join(", ", _groupByTokens.ToArray()) + "\n ";
                command.Append(groupItems);
            }

            if (_havingTokens.Count > 0)
            {
                // HAVING is assembled the same way as WHERE, including the LeftLogicalOprTrim pass
                // over the "AND "-prefixed tokens.
                string havingItems = "\nHAVING \n\t" + Helper.LeftLogicalOprTrim(string.Join("\n\t", _havingTokens.ToArray()));
                command.Append(havingItems + " ");
            }

            if (_orderByTokens.Count > 0)
            {
                string orderItems = "\nORDER BY \n\t" + string.Join(", ", _orderByTokens.ToArray());
                command.Append(orderItems + " ");
            }

            if (_limitFirst != null)
            {
                command.Append("\nLIMIT " + _limitFirst.Value);
                if (_limitSkip != null && _limitSkip.Value > 0)
                {
                    command.Append(" OFFSET " + _limitSkip.Value);
                }
            }

            command.Append("\n");

            // The set keyword and the partner's command text come after this query's LIMIT clause,
            // separated by a newline.
            if (_combineQuery != null)
            {
                command.Append(_combineQuery.CombineKeyword + "\n" + _combineQuery.GetCommandText());
            }

            command.Append("\n");

            return command.ToString();
        }
    }
}
