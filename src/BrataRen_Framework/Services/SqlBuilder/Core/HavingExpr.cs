// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace
namespace BrataRen.Framework.Services.SQLite
{
    /// <summary>
    /// Works like ConditionalExpr, but it can wrap the field in an aggregate function, and it
    /// reports through ApplyHavingExpr so the having scope receives the condition.
    /// </summary>
    public class HavingExpr<T> : ConditionalExpr<T>, IHavingExpr<T> where T : IHavingExprDelegate, ISubSelectDelegate
    {
        private string _commandName;
        
        public HavingExpr(T parent, string fieldName, string fieldAlias = null, string commandName = null) 
            : base(parent, fieldName, fieldAlias)
        {
            _commandName = commandName;
        }
        
        protected override void ApplyPartialToken(string valuePart, string rest)
        {
            // With commandName "COUNT", field "id" and alias "t", the condition starts
            // "COUNT(t.id)", giving for example "COUNT(t.id) > 5". With no command the field stays
            // plain.
            valuePart = _commandName == null ? valuePart : _commandName + "(" + valuePart + ")";
            ApplyToken(valuePart + " " + rest);
        }

        protected override void ApplyToken(string token)
        {
            _parent.ApplyHavingExpr(GetType(), token);
        }
    }
}
