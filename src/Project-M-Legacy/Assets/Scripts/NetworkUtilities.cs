/*
 * Defines the patch sync command, which serializes its pairs under "data", and an extension that
 * shuffles a list in place.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class PatchServerAction : ISyncCommand
    {
        public SyncCommandType ActionID { get { return SyncCommandType.patch; } }

        [JsonProperty(PropertyName = "data")]
        public GGKeyValuePair[] Data { get; set; }
    }

    public static class RandomExtensions
    {
        public static void Shuffle<T> (this System.Random rng, List<T> array)
        {
            int n = array.Count;
            // Fisher–Yates shuffle: with 3 items, k is drawn from 0..2 and swapped with index 2,
            // then from 0..1 and swapped with index 1; lists of 0 or 1 items stay unchanged.
            while (n > 1) 
            {
                // Next(n) draws from 0 to n-1 before n is decremented, so the swap target includes
                // the current slot itself.
                int k = rng.Next(n--); 
                
                T temp = array[n];
                array[n] = array[k];
                array[k] = temp;
            }
        }
    }
}
