using UnityEngine;


public class Singleton<T> : MonoBehaviour where T : MonoBehaviour {
    /// <summary>
    /// The field is static per closed generic type, so each T keeps its own instance.
    /// </summary>
    protected static T instance;

    public static bool Exists {
        get {
            // Also caches the found instance, so the search runs on every call while none is
            // cached. Unity's == treats a destroyed object as null, so a destroyed instance
            // triggers a fresh search.
            if ( instance == null ) instance = (T) FindObjectOfType( typeof (T) );

            return instance != null;
        }
    }

    public static T Instance {
        get {
            // If we don't have an instance yet, try to find one
            if ( instance == null ) {
                instance = ( T ) FindObjectOfType( typeof ( T ) );

                // If we STILL don't have an instance, we need to push up a warning about it
                if ( instance == null ) {
                    // Only logs; callers still receive null.
                    Debug.LogError ( "An instance of " + typeof ( T ) + " is needed in the scene, but there is none." );
                }
            }

            return instance;
        }
    }
}
