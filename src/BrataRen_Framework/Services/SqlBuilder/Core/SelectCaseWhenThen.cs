/*
 * Builds a simple CASE expression over one column for a select list. When adds "WHEN value THEN
 * result" pairs, with both sides of type K formatted as literals. Else or End renders the whole
 * expression and hands it, with the optional AS alias, to the parent through ApplyCaseWhenThen.
 * Else both records the else branch and finishes the expression.
 */
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.SQLite
{
    public class SelectCaseWhenThen<T,K>: ISelectCaseWhenThen<T, K> where T: ISelectCaseWhenThenDelegate
    {
        private readonly T _parent;
        private readonly string _fieldName;
        private readonly string _fieldAlias;
        private readonly string _asAlias;
        private string _elseToken;
        
        private List<string> _whenTokens = new List<string>();

        public SelectCaseWhenThen(T parent, string fieldName, string fieldAlias = null, string asAlias = null)
        {
            _parent = parent;
            _fieldName = fieldName;
            _fieldAlias = fieldAlias;
            _asAlias = asAlias;
        }


        /// <summary>
        /// String values are quoted by ApplyLiteral, so When("a", "b") adds "WHEN 'a' THEN 'b'".
        /// </summary>
        public ISelectCaseWhenThen<T, K> When(K value, K thenValue)
        {
            _whenTokens.Add("WHEN "+Helper.ApplyLiteral(value)+" THEN "+Helper.ApplyLiteral(thenValue));
            return this;
        }

        public T Else(K value)
        {
            // The leading space is included here so Apply can append this token directly.
            _elseToken = " ELSE "+ Helper.ApplyLiteral(value);
            Apply();
            return _parent;
        }

        public T End()
        {
            Apply();
            return _parent;
        }

        /// <summary>
        /// Field "status" with pairs (1, 10) and (2, 20) and Else(0) renders "CASE status WHEN 1
        /// THEN 10 WHEN 2 THEN 20 ELSE 0 END". With no pairs it renders "CASE status END".
        /// </summary>
        private void Apply()
        {
            var stringBuilder = new StringBuilder();
            stringBuilder.Append("CASE "+ Helper.ApplyFieldAlias(_fieldName,_fieldAlias));

            foreach (string t in _whenTokens)
            {
                stringBuilder.Append(" " + t);
            }

            if (_elseToken != null)
                stringBuilder.Append(_elseToken);

            stringBuilder.Append(" END");

            _parent.ApplyCaseWhenThen(GetType(),stringBuilder.ToString(), _asAlias);
        }
    }
}
