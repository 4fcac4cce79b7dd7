/*
 * Integer 2D coordinate with component-wise arithmetic, value equality and a rectangle enumeration
 * helper, used as grid index and hash-set key.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    [Serializable]
    public struct GGIndex
    {
        public static readonly GGIndex zero = new GGIndex(0, 0);
        public int x;
        public int y;

        /// <summary>
        /// Lets Newtonsoft.Json build the struct through this constructor from x and y.
        /// </summary>
        [JsonConstructor]
        public GGIndex(int x, int y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        /// <summary>
        /// Half-open range from inclusive to exclusive, y outer and x inner: (0,0) to (2,1) visits
        /// (0,0) then (1,0). Nothing runs if to.x ≤ from.x or to.y ≤ from.y.
        /// </summary>
        public static void Enumerate(GGIndex from, GGIndex to, Action<GGIndex> fn)
        {
            for (int y = from.y; y < to.y; y++)
            {
                for (int x = from.x; x < to.x; x++)
                {
                    fn(new GGIndex(x, y));
                }
            }
        }

        public bool Equals(GGIndex other)
        {
            return x == other.x && y == other.y;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Boxed values of any other type are unequal.
            return obj is GGIndex && Equals((GGIndex)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Overflow wraps inside unchecked; (1, 2) hashes to 397 ^ 2 = 399.
                return (x * 397) ^ y;
            }
        }

        public override string ToString()
        {
            return string.Format("({0}, {1})", x, y);
        }

        public static GGIndex operator +(GGIndex lhs, GGIndex rhs)
        {
            return new GGIndex(lhs.x + rhs.x, lhs.y + rhs.y);
        }

        public static GGIndex operator -(GGIndex lhs, GGIndex rhs)
        {
            return new GGIndex(lhs.x - rhs.x, lhs.y - rhs.y);
        }

        /// <summary>
        /// Compares the same fields as Equals, so == and Equals agree.
        /// </summary>
        public static bool operator ==(GGIndex lhs, GGIndex rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y;
        }

        public static bool operator !=(GGIndex lhs, GGIndex rhs)
        {
            return !(lhs == rhs);
        }
    }
}
