/*
 * Adds a List extension that returns a uniformly random element. The exclusive upper bound of
 * Range keeps the index below Count.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGRandomExtensions
    {
        public static T Random<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
