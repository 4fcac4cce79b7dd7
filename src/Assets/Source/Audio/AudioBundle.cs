using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Picks one clip out of an audio bundle (an inspector-assigned array of clips): at random, in sequence (each bundle
/// remembers where it is; a level start resets every bundle), or by item level (the clip for that level of the chain,
/// the last clip for levels past the end).
/// </summary>
public static class AudioBundle
{
    static readonly Dictionary<AudioClip[], int> s_sequentialPlayIndices = new Dictionary<AudioClip[], int>();

    public static AudioClip GetClip(AudioClip[] bundle, BundlePlayTypeID playType)
    {
        if (bundle == null || bundle.Length == 0)
        {
            return null;
        }

        if (playType == BundlePlayTypeID.Sequential)
        {
            int index;
            s_sequentialPlayIndices.TryGetValue(bundle, out index);
            s_sequentialPlayIndices[bundle] = (index + 1) % bundle.Length;
            return bundle[index % bundle.Length];
        }

        return bundle[Random.Range(0, bundle.Length)];
    }

    /// <summary>Item levels count from 1: level 1 plays the first clip.</summary>
    public static AudioClip GetClip(AudioClip[] bundle, BundlePlayTypeID playType, int itemLevel)
    {
        if (bundle == null || bundle.Length == 0)
        {
            return null;
        }
        if (itemLevel <= 0)
        {
            return GetClip(bundle, playType);
        }
        return bundle[Mathf.Min(itemLevel, bundle.Length) - 1];
    }

    public static void ResetSequentialPlayIndicesForAllBundles()
    {
        s_sequentialPlayIndices.Clear();
    }
}
