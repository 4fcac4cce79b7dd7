// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace
namespace BrataRen.Framework.Services.SQLite
{
    public class ConditionalExpr<T> : Expr<T>, IConditionalExpr<T> where T : IConditionalExprDelegate, ISubSelectDelegate
    {
        public ConditionalExpr(T parent, string fieldName, string fieldAlias = null) : base(parent, fieldName, fieldAlias)
        {
        }

        public new IConditionalExpr<T> Not()
        {
            _notToken = true;
            return this;
        }

        public new IConditionalExpr<T> EqualsOr()
        {
            _equalsOr = true;
            return this;
        }

        public T EqualsToNull()
        {
            ApplyPartialToken(Helper.ApplyFieldAlias(_fieldName, _fieldAlias), _notToken ? "IS NOT NULL" : "IS NULL");
            return _parent;
        }

        protected override void ApplyToken(string token)
        {
            _parent.ApplyConditionalExpr(GetType(), token);
        }
    }
}
