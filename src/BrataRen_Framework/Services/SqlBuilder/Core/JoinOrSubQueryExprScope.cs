// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace
namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Collects ON conditions as in the base scope, then renders a whole join clause at End instead
    /// of passing up a bare condition block.
    /// </summary>
    public class JoinOrSubQueryExprScope<T> : ConditionalExprScope<T>, IJoinOrSubQueryExprScope<T> where T : IJoinOrSubQueryExprDelegate, ISubSelectDelegate
    {
        private string _tableName;
        private string _tableAlias;
        private string _joinOpr;

        public JoinOrSubQueryExprScope(T parent, string joinOpr, string tableName, string tableAlias) : base(parent)
        {
            _joinOpr = joinOpr;
            _tableName = tableName;
            _tableAlias = tableAlias;
        }

        public override T End()
        {
            // With joinOpr "LEFT JOIN", table "orders", alias "o" and tokens ["o.uid = u.id"], the
            // result is "LEFT JOIN orders o ON (o.uid = u.id) ", including the trailing space.
            _parent.ApplyJoinOrSubQueryExpr(GetType(), _joinOpr + " " + Helper.ApplyTableAlias(_tableName, _tableAlias) + " ON (" + string.Join(" ", _tokens.ToArray()) + ") ");

            return _parent;
        }

        protected override void ApplyToken(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }
        
    }

}
