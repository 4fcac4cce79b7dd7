using System.Collections.Generic;
using UnityEngine;

/// Looping particle effects kept by prefab name and a caller key (for example an enemy's GUID), so the one
/// who started an effect can stop it; all are dropped at a scene change.
public static class ParticleManager
{
    private static readonly Dictionary<string, GameObject> s_looped = new Dictionary<string, GameObject>();

    static string Key( string prefabName, string key )
    {
        return prefabName + "|" + key;
    }

    public static GameObject AddLoopedParticlesTo( string prefabName, GameObject parent, string key )
    {
        GameObject particles = AddLoopedParticlesAt( prefabName, parent != null ? parent.transform.position : Vector3.zero, key );
        if( particles != null && parent != null )
        {
            particles.transform.parent = parent.transform;
        }
        return particles;
    }

    public static GameObject AddLoopedParticlesAt( string prefabName, Vector3 position, string key )
    {
        string k = Key( prefabName, key );
        GameObject existing;
        if( s_looped.TryGetValue( k, out existing ) && existing != null )
        {
            return existing;
        }
        GameObject particles = Globals.CreateFromPrefab( prefabName );
        if( particles == null )
        {
            return null;
        }
        particles.transform.position = position;
        s_looped[k] = particles;
        return particles;
    }

    public static void RemoveLoopedParticlesFrom( string prefabName, GameObject parent, string key, bool immediate )
    {
        RemoveLoopedParticlesFrom( prefabName, key, immediate );
    }

    public static void RemoveLoopedParticlesFrom( string prefabName, string key, bool immediate )
    {
        string k = Key( prefabName, key );
        GameObject particles;
        if( !s_looped.TryGetValue( k, out particles ) )
        {
            return;
        }
        s_looped.Remove( k );
        if( particles != null )
        {
            // without `immediate` the effect is let go and fades out before it goes
            Object.Destroy( particles, immediate ? 0f : 2f );
        }
    }

    public static void SceneChangeCleanup()
    {
        foreach( GameObject particles in s_looped.Values )
        {
            if( particles != null ) Object.Destroy( particles );
        }
        s_looped.Clear();
    }
}
