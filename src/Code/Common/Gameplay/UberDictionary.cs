using System.Collections.Generic;

// A Dictionary that knows its own name and the file that declares it: reading a missing key logs an error naming the
// table and the key, and gives the default value (null for objects), as callers that test the result with ?. expect.
public class UberDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
    public readonly string Name;
    public readonly string DeclaringFile;

    public UberDictionary() : this(string.Empty, string.Empty) { }

    public UberDictionary(string name, string declaringFile)
    {
        Name = name;
        DeclaringFile = declaringFile;
    }

    public new TValue this[TKey key]
    {
        get
        {
            TValue value;
            if (key != null && TryGetValue(key, out value)) return value;
            UnityEngine.Debug.LogError("UberDictionary '" + Name + "' (" + DeclaringFile + ") has no key '" + key + "'");
            return default(TValue);
        }
        set { base[key] = value; }
    }
}
