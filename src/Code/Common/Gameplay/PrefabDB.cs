using System;
using System.Collections.Generic;
using BrataRen.Framework.Services.AssetBundles;
using BrataRen.MergeDragons;
using UnityEngine;

// Finds prefabs (and atlases and other assets) by name: from the asset bundles when the asset bundle service has
// the asset, else from Resources ("Prefabs/<name>", then "<name>"). Found prefabs are kept.
public static class PrefabDB
{
    // The asset bundles the game needs before anything else (loaded during the boot).
    public static List<string> CoreAssetBundleNames = new List<string> { "core_prefabs", "core_ui", "core_atlases" };

    // Loot tables a level may spawn from when it turns dead land to life on winning.
    public static readonly string[] kPrefabNames_DeathToLife = { "Loot_DeathToLife_1", "Loot_DeathToLife_2", "Loot_DeathToLife_3" };

    // The fallen star prefabs, by star reward index.
    public static readonly string[] kPrefabNames_FallenStars = { "FallenStar_1", "FallenStar_2", "FallenStar_3", "FallenStar_4", "FallenStar_5" };

    static readonly Dictionary<string, UnityEngine.Object> s_cache = new Dictionary<string, UnityEngine.Object>();

    public static T GetPrefab<T>(string name) where T : UnityEngine.Object
    {
        if (string.IsNullOrEmpty(name)) return null;
        UnityEngine.Object found;
        if (s_cache.TryGetValue(name, out found) && found is T) return (T)found;

        T asset = null;
        IAssetBundleService bundles = GGServices.GetAssetBundleService();
        if (bundles != null && bundles.IsReady() && bundles.IsAssetBundled(name)) asset = bundles.GetAsset<T>(name);
        if (asset == null) asset = Resources.Load<T>("Prefabs/" + name);
        if (asset == null) asset = Resources.Load<T>(name);
        if (asset != null) s_cache[name] = asset;
        return asset;
    }

    public static GameObject GetPrefab(string name)
    {
        return GetPrefab<GameObject>(name);
    }

    public static bool PrefabExists(string name)
    {
        return GetPrefab(name) != null;
    }

    public static void GetPrefabAsync<T>(string name, Action<T> onLoaded) where T : UnityEngine.Object
    {
        T asset = GetPrefab<T>(name);
        if (asset == null) UnityEngine.Debug.LogWarning("PrefabDB: no asset named " + name);
        if (onLoaded != null) onLoaded(asset);
    }

    public static void GetPrefabAsync(string name, Action<GameObject> onLoaded)
    {
        GetPrefabAsync<GameObject>(name, onLoaded);
    }

    // Loads all the named assets, then calls back once with those found (by name).
    public static void GetPrefabsAsync<T>(List<string> names, Action<Dictionary<string, T>> onLoaded) where T : UnityEngine.Object
    {
        var found = new Dictionary<string, T>();
        foreach (string name in names)
        {
            T asset = GetPrefab<T>(name);
            if (asset != null) found[name] = asset;
        }
        if (onLoaded != null) onLoaded(found);
    }

    public static void ClearCache()
    {
        s_cache.Clear();
    }
}
