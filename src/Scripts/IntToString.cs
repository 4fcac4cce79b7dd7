/*
 * Caches the strings for 0 to 99 when the class loads, so Get(42) returns the same stored "42" on
 * each call, while values like -1 or 100 fall back to a fresh ToString.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public static class IntToString
    {
        private static List<string> _keys;

        static IntToString()
        {
            _keys = new List<string>(100);

            for (var i = 0; i < 100; i++)
            {
                _keys.Add(i.ToString());
            }
        }

        public static string Get(int n)
        {
            if (n >= 0 && n < 100)
                return _keys[n];
            return n.ToString();
        }
    }
}
