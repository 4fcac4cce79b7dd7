using System.Collections.Generic;

// A Dictionary that knows its own name and the file that declares it, so that a missing key names the table.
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
            throw new KeyNotFoundException("UberDictionary '" + Name + "' (" + DeclaringFile + ") has no key '" + key + "'");
        }
        set { base[key] = value; }
    }
}
