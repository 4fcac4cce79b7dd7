// ReSharper disable InconsistentNaming
// ReSharper disable once CheckNamespace
namespace BrataRen.Framework.Services.SQLite
{

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

    public static class Helper
    {
        /// <summary>
        /// Produces "expression AS alias", for example "COUNT(id) AS total". The expression is
        /// returned alone when the alias is null or empty.
        /// </summary>
        public static string ApplyAsAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : expression + " AS " + alias;
        }

        /// <summary>
        /// Produces "alias.field", for example "t.name".
        /// </summary>
        public static string ApplyFieldAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : alias + "." + expression;
        }

        /// <summary>
        /// Produces "table alias" separated by a space, for example "users u".
        /// </summary>
        public static string ApplyTableAlias(string expression, string alias = null)
        {
            return string.IsNullOrEmpty(alias) ? expression : expression + " " + alias;
        }


        /// <summary>
        /// Strings are single-quoted with inner quotes doubled, so O'Neil becomes 'O''Neil', and a
        /// null string becomes ''. DateTimes are quoted in "yyyy-MM-dd HH:mm:ss" form. Bools become
        /// 1 or 0. All other values use the invariant culture, so 1.5 is always written "1.5". The
        /// object checks cover values typed as object.
        /// </summary>
        public static string ApplyLiteral<T>(T value)
        {
            if (typeof(T) == typeof(string) || (typeof(T) == typeof(object) &&  value is string))
            {
                return "'" + ((object)value as string ?? string.Empty).Replace("'", "''") + "'";
            }

            if (typeof(T) == typeof(DateTime) || (typeof(T) == typeof(object) && value is DateTime))
            {
                return "'" + ((DateTime)(object)value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            }

            if (typeof(T) == typeof(bool) || (typeof(T) == typeof(object) && value is bool))
            {
                return (bool)(object)value ? "1" : "0";
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Each item goes through ApplyLiteral in turn, keeping order, so {"a", "b"} becomes
        /// {"'a'", "'b'"}.
        /// </summary>
        public static string[] ApplyLiteralList<T>(IEnumerable<T> value)
        {
            var list = new List<string>();
            foreach (var item in value)
            {
                list.Add(ApplyLiteral(item));
            }
            
            return list.ToArray();
        }

        /// <summary>
        /// Removes one leading AND or OR in any letter case, together with the whitespace after it.
        /// "  and x = 1" becomes "x = 1". A word such as "ORDER" is kept because whitespace must
        /// follow the operator.
        /// </summary>
        public static string LeftLogicalOprTrim(string token)
        {
            token = token.Trim();
            var pattern = "^(AND|OR)\\s+";
            var rgx = new Regex(pattern,RegexOptions.IgnoreCase);
            var match = rgx.Match(token);
            if (match.Success)
                token = rgx.Replace(token, string.Empty);
            return token;
        }


        /// <summary>
        /// Each element is boxed to object in its original order.
        /// </summary>
        public static object[] ToObjectArray<T>(IEnumerable<T> value)
        {
            var list = new List<object>();
            foreach (var item in value)
            {
                list.Add(item);
            }
            
            return list.ToArray();
        }
        
        
    }

}
