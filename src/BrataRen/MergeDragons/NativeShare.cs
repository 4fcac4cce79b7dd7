/*
 * Exposes a static Share entry point that takes a text string.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGNativeShare
    {
        public static void Share(string text)
        {
        }
    }
}
