// Stand-in for SRF (the utility library of SRDebugger): the extension methods that the game calls,
// doing their work on the Unity stand-in's GameObjects and on lists.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SRF
{
    public static class SRFGameObjectExtensions
    {
        /// <summary>The GameObject's component of type T, added first if it has none.</summary>
        public static T GetComponentOrAdd<T>(this GameObject obj) where T : Component
        {
            T component = obj.GetComponent<T>();
            return component != null ? component : obj.AddComponent<T>();
        }

        /// <summary>Destroys every component of type T on the GameObject.</summary>
        public static void RemoveComponentsIfExists<T>(this GameObject obj) where T : Component
        {
            foreach (T component in obj.GetComponents<T>()) UnityEngine.Object.Destroy(component);
        }

    }

    public static class SRFIListExtensions
    {
        /// <summary>A random element of the list (UnityEngine.Random); throws on an empty list.</summary>
        public static T RandomElement<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0) throw new IndexOutOfRangeException("Cannot pick a random element from an empty list");
            return list[UnityEngine.Random.Range(0, list.Count)];
        }

        /// <summary>A random element of the list, as RandomElement.</summary>
        public static T Random<T>(this IList<T> list) { return list.RandomElement(); }

        /// <summary>Removes the last element and returns it; throws on an empty list.</summary>
        public static T PopLast<T>(this IList<T> list)
        {
            if (list == null || list.Count == 0) throw new InvalidOperationException("Cannot pop from an empty list");
            T last = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return last;
        }
    }
}
