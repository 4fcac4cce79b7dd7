/*
 * Stores typed values in Unity PlayerPrefs under an optional key prefix, and keeps an index of
 * written keys per value type so they can be listed, typed and wiped later. Setters write the
 * value at once, record the key in the in-memory index, then call FireListeners. The index reaches
 * PlayerPrefs only through PersistData, which joins each type's keys with the delimiter and saves.
 * ReadKeys rebuilds the index at construction and in Awake, dropping entries whose value is gone.
 * Non-string keys and values of other types become text via a TypeConverter plus a
 * type-and-assembly suffix, which DeserializeObject reads back.
 */
using BrataRen.Framework.Services.Database;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Assertions;

namespace BrataRen.Framework.Services.Database
{
  public class PlayerPrefsAdapter : IDataStoreAdapter, IWDataStore, IRDataStore, IListenable<object>
  {
    #region Constants
    private const string KEY_FLOAT_KEYS = "database_float_Keys";
    private const string KEY_INT_KEYS = "database_int_Keys";
    private const string KEY_STRING_KEYS = "database_string_Keys";
    private const string KEY_BOOL_KEYS = "database_bool_Keys";
    private const string KEY_LONG_KEYS = "database_long_Keys";
    private const string DELIMETER = "||";
    private const string TYPE_DELIMETER = "#T#";
    /// <summary>
    /// Maps each indexed value type to the PlayerPrefs key, before the prefix, that holds its
    /// delimiter-joined key list.
    /// </summary>
    private readonly Dictionary<Type, string> KEYSTORAGE_KEYS = new Dictionary<Type, string>
            {
                {typeof(float), KEY_FLOAT_KEYS},
                {typeof(int), KEY_INT_KEYS},
                {typeof(string), KEY_STRING_KEYS},
                {typeof(bool), KEY_BOOL_KEYS},
                {typeof(long), KEY_LONG_KEYS}
            };
    #endregion

    #region Members
    private EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();
    /// <summary>
    /// Per-type key lists; a string key is listed as is, any other key in its serialized form, e.g.
    /// int 42 as "42#T#System.Int32#T#" followed by the assembly name.
    /// </summary>
    private Dictionary<Type, List<string>> keys;
    /// <summary>
    /// Maps a key's plain text form, without the type suffix, to the type it was last stored as;
    /// the typed indexer getter uses it to pick a reader.
    /// </summary>
    private Dictionary<string, Type> _typeLookupTable;

    /// <summary>
    /// When true, ints, floats and bools are written and read as text instead of PlayerPrefs' typed
    /// slots.
    /// </summary>
    private readonly bool _onlyUseStrings;
    /// <summary>
    /// Prepended to every PlayerPrefs key this adapter touches, values and index keys alike, so
    /// different prefixes keep separate stores.
    /// </summary>
    private readonly string _prefix;
    #endregion

    public object this[object key]
    {
      set
      {
        // Dispatch on the runtime type: the five known types use their setters (long ends up
        // serialized via SetLong), and anything else is stored as a serialized string, so it needs
        // a TypeConverter that handles strings both ways.
        Type valType = value.GetType();
        if (valType == typeof(int)) SetInt(key, (int)value);
        else if (valType == typeof(float)) SetFloat(key, (float)value);
        else if (valType == typeof(bool)) SetBool(key, (bool)value);
        else if (valType == typeof(long)) SetLong(key, (long)value);
        else if (valType == typeof(string)) SetString(key, value.ToString());
        else SetString(key, SerializeObject(value));
      }
    }

    public object this[object key, object defaultValue]
    {
      get
      {
        if (HasKey(key))
        {
          // The type comes from the index; a key whose value exists but has no index entry gets
          // null and falls through to the string branch.
          Type retType = GetTypeForKey(ConvertObjectToString(key));
          if (retType == typeof(int))
          {
            // A null default is replaced by the type's zero value so the cast below succeeds.
            if (defaultValue == null)
            {
              defaultValue = 0;
            }
            return GetInt(key, (int)defaultValue);
          }
          else if (retType == typeof(float))
          {
            if (defaultValue == null)
            {
              defaultValue = 0.0f;
            }
            return GetFloat(key, (float)defaultValue);
          }
          else if (retType == typeof(bool))
          {
            if (defaultValue == null)
            {
              defaultValue = false;
            }
            return GetBool(key, (bool)defaultValue);
          }
          else
          {
            // Strings, longs and other serialized values all land here, since SetLong and the
            // object setter store them as strings.
            if (defaultValue == null)
            {
              defaultValue = string.Empty;
            }
            string retRaw = GetString(key, defaultValue.ToString());
            if (retRaw.Contains(TYPE_DELIMETER)) //Is a serialized value
            {
              if (retRaw == defaultValue.ToString()) //Dafault is returned! NO need to deserialize!
              {
                return defaultValue;
              }
              else //Value was found and will be deserialized
              {
                // E.g. "7#T#System.Int64#T#..." becomes a boxed 7L; a failed rebuild returns null.
                return DeserializeObject(retRaw);
              }
            }
            else
            {
              return retRaw;
            }
          }
        }
        else
        {
          // A missing key returns the default unchanged, even when it is null.
          return defaultValue;
        }
      }
    }

    public EventBroadcaster<object> Broadcaster
    {
      get { return _broadcaster; }
    }

    /// <summary>
    /// Pre-creates an empty list for each indexed type before ReadKeys, which indexes into these
    /// lists without checking.
    /// </summary>
    public PlayerPrefsAdapter(bool onlyUseStrings = false, string prefix = "")
    {      
      _onlyUseStrings = onlyUseStrings;
      _prefix = prefix;

      keys = new Dictionary<Type, List<string>>();
      keys[typeof(int)] = new List<string>();
      keys[typeof(long)] = new List<string>();
      keys[typeof(float)] = new List<string>();
      keys[typeof(string)] = new List<string>();
      keys[typeof(bool)] = new List<string>();

      _typeLookupTable = new Dictionary<string, Type>();

      ReadKeys();
    }

    #region Key Management Methods
    private void ReadKeys()
    {
      foreach (Type dataType in KEYSTORAGE_KEYS.Keys)
      {
        string keyStr = KEYSTORAGE_KEYS[dataType];

        if (PlayerPrefs.HasKey(_prefix + keyStr))
        {
          // Split on the delimiter, dropping empty entries; a key whose text contains the
          // delimiter would come back as separate entries.
          string[] keyArr = PlayerPrefs.GetString(_prefix + keyStr).Split(new string[] { DELIMETER }, StringSplitOptions.RemoveEmptyEntries);

          for (int i = 0; i < keyArr.Length; i++)
          {
            string key = keyArr[i];
            string lookupKey = key;
            // Serialized entries are rebuilt into the original key object and converted back to
            // plain text, the form the value was stored under; entries that can't be rebuilt are
            // skipped.
            if (key.Contains(TYPE_DELIMETER))
            {
              object deserializedKey = DeserializeObject(key);
              if (deserializedKey == null) continue;

              lookupKey = ConvertObjectToString(deserializedKey);
            }

            // Only keys whose value still exists are kept, and the Contains check stops a second
            // ReadKeys from Awake from adding duplicates.
            if (PlayerPrefs.HasKey(_prefix + lookupKey) && !keys[dataType].Contains(key))
            {
              // If a key is listed under several types, the first type read keeps the lookup
              // entry.
              if (_typeLookupTable.ContainsKey(lookupKey) == false)
              {
                _typeLookupTable.Add(lookupKey, dataType);
              }

              keys[dataType].Add(key);
            }
          }
        }
      }
    }

    /// <summary>
    /// Rewrites the index from scratch: every index key is deleted first, so a type whose list is
    /// now empty leaves no stale entry behind.
    /// </summary>
    private void WriteKeys()
    {
      StringBuilder keyBuilder = new StringBuilder();
      foreach (string key in KEYSTORAGE_KEYS.Values)
      {
        PlayerPrefs.DeleteKey(_prefix + key);
      }

      foreach (Type dataType in keys.Keys)
      {
        if (keys[dataType].Count > 0)
        {
          StringBuilder subKeyBuilder = new StringBuilder();
          string delim = DELIMETER;
          foreach (string key in keys[dataType])
          {
            subKeyBuilder.Append(key + delim);
          }
          // Each key got a trailing delimiter and the last one is cut off, e.g. ["a","b"] gives
          // "a||b||" then "a||b"; the Count check above keeps this from running on an empty
          // builder.
          subKeyBuilder.Remove(subKeyBuilder.Length - delim.Length, delim.Length);

          if (KEYSTORAGE_KEYS.ContainsKey(dataType))
          {
            PlayerPrefs.SetString(_prefix + KEYSTORAGE_KEYS[dataType], subKeyBuilder.ToString());
          }
          else
          {
            keyBuilder.Append(subKeyBuilder);
          }
        }
      }
      if (keyBuilder.Length > 0)
      {
        UpdatePlayerPrefsStringKVPair(KEYSTORAGE_KEYS[typeof(string)], keyBuilder.ToString());
      }
    }

    /// <summary>
    /// Appends to a delimiter-joined PlayerPrefs string, or sets it outright when the key is
    /// missing or empty, so no leading delimiter appears.
    /// </summary>
    private void UpdatePlayerPrefsStringKVPair(string key, string valueToAdd, string delim = DELIMETER)
    {
      if (PlayerPrefs.HasKey(_prefix + key) == false || string.IsNullOrEmpty(PlayerPrefs.GetString(_prefix + key)))
      {
        PlayerPrefs.SetString(_prefix + key, valueToAdd);
      }
      else
      {
        string oldValue = PlayerPrefs.GetString(_prefix + key);
        PlayerPrefs.SetString(_prefix + key, oldValue + delim + valueToAdd);
      }
    }

    /// <summary>
    /// Records a key under a type: the list gets the serialized form for non-string keys while the
    /// lookup table uses the plain text, and later calls overwrite the lookup type, so the last
    /// setter used decides how the indexer reads the key back.
    /// </summary>
    private void AddKey(Type dataType, object key)
    {
      if (keys.ContainsKey(dataType) == false)
      {
        keys[dataType] = new List<string>();
      }

      string sKey = key.GetType() == typeof(string) ? (string)key : SerializeObject(key);
      // Setting the same key under a second type lists it under both types, so GetKeys then
      // returns it twice.
      if (!keys[dataType].Contains(sKey))
      {
        keys[dataType].Add(sKey);

        _typeLookupTable[ConvertObjectToString(key)] = dataType;
      }
    }

    /// <summary>
    /// Checks the table first, then scans the lists for the exact text, which can only match string
    /// keys since other keys are listed serialized.
    /// </summary>
    private Type GetTypeForKey(string key)
    {
      if (_typeLookupTable.ContainsKey(key))
      {
        return _typeLookupTable[key];
      }

      foreach (Type type in keys.Keys)
      {
        if (keys[type].Contains(key))
        {
          return type;
        }
      }
      return null;
    }
    #endregion

    #region Serialization Methods
    private object DeserializeObject(string objectDefinition)
    {
      // E.g. "42#T#System.Int32#T#mscorlib, ..." splits into the value text, the full type name
      // and the assembly name, which together form an assembly-qualified name for Type.GetType.
      string[] objectDefData = objectDefinition.Split(new string[] { TYPE_DELIMETER }, StringSplitOptions.RemoveEmptyEntries);

      string valData = objectDefData[0];
      string objTypeString = objectDefData[1];
      string asmString = objectDefData[2];
      Type type = Type.GetType(objTypeString + ", " + asmString);
      try
      {
        // Parsing uses the invariant culture. If the type can't be resolved, GetConverter receives
        // null and throws, so that case also ends in the log and a null result.
        return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(valData);
      }
      catch (Exception e)
      {
        Debug.LogError("[PlayerPrefsDB] Something went wrong rebuilding our object! Error: '" + e.Message + "', Stack trace: " + e.StackTrace);
        return null;
      }
    }

    private string GetTypeAndAssemblyString(Type type)
    {
      // The type's ToString gives its full name, e.g. System.Int64, and FullName gives the
      // assembly's display name.
      return TYPE_DELIMETER + type + TYPE_DELIMETER + type.Assembly.FullName;
    }

    private string SerializeObject(object objToSerialize)
    {
      return ConvertObjectToString(objToSerialize) + GetTypeAndAssemblyString(objToSerialize.GetType());
    }

    /// <summary>
    /// Returns strings unchanged; any other type needs a TypeConverter that converts both to and
    /// from string, otherwise the error is logged and an InvalidOperationException names the
    /// failing directions.
    /// </summary>
    private string ConvertObjectToString(object objToConvert)
    {
      Type type = objToConvert.GetType();
      if (type == typeof(string)) return (string)objToConvert;
      TypeConverter tConv = TypeDescriptor.GetConverter(type);
      if (tConv.CanConvertTo(typeof(string)) && tConv.CanConvertFrom(typeof(string)))
      {
        return (string)tConv.ConvertTo(objToConvert, typeof(string));
      }
      else
      {
        Debug.LogError("[PlayerPrefsDB] Converter type: " + tConv.GetType() + 
                     " is unable to read/write from a string, throwing an exception...");
        string exMessage = "Can't convert object: '" + objToConvert + "' of type: '" + type + "' to a string, because: ";
        if (!tConv.CanConvertTo(typeof(string)))
        {
          exMessage += "We can't convert it to a string! ";

          if (!tConv.CanConvertFrom(typeof(string)))
          {
            exMessage += "...nor can we convert it back from a string! ";
          }
        }
        else if (!tConv.CanConvertFrom(typeof(string)))
        {
          exMessage += "We can't convert it back from a string! ";
        }
        throw new InvalidOperationException(exMessage);
      }
    }
    #endregion

    #region Implimenting IDB methods
    public void Awake()
    {
      // Re-reads the persisted index into the existing lists; entries already present are not
      // added again.
      ReadKeys();
    }

    public void Start()
    {

    }

    public void Destroy()
    {

    }

    #region Setters
    // Simple Values
    public void SetFloat(object key, float valueToSet, bool flush = false)
    {
      if (_onlyUseStrings)
      {
        // The key is recorded before the write; with onlyUseStrings the float is stored as
        // converter text and GetFloat parses it back.
        AddKey(typeof(float), key);
        PlayerPrefs.SetString(_prefix + ConvertObjectToString(key), ConvertObjectToString(valueToSet));
      }
      else
      {
        AddKey(typeof(float), key);
        PlayerPrefs.SetFloat(_prefix + ConvertObjectToString(key), valueToSet);
      }
      // FireListeners runs after the write; the index reaches PlayerPrefs only when flush is true
      // or PersistData is called later.
      this.FireListeners(key, valueToSet);
      if (flush)
      {
        PersistData();
      }
    }

    public void SetLong(object key, long valueToSet, bool flush = false)
    {
      // Longs get no slot of their own: the value is stored as a serialized string and indexed as
      // a string, e.g. 5L becomes "5#T#System.Int64#T#" plus the assembly name, and GetLong reads
      // it back through the indexer.
      SetString(key, SerializeObject(valueToSet), flush);
    }

    public void SetInt(object key, int valueToSet, bool flush = false)
    {
      if (_onlyUseStrings)
      {
        AddKey(typeof(int), key);
        PlayerPrefs.SetString(_prefix + ConvertObjectToString(key), ConvertObjectToString(valueToSet));
      }
      else
      {
        AddKey(typeof(int), key);
        PlayerPrefs.SetInt(_prefix + ConvertObjectToString(key), valueToSet);
      }
      this.FireListeners(key, valueToSet);
      if (flush)
      {
        PersistData();
      }
    }

    public void SetString(object key, string valueToSet, bool flush = false)
    {
      AddKey(typeof(string), key);
      PlayerPrefs.SetString(_prefix + ConvertObjectToString(key), valueToSet);
      this.FireListeners(key, valueToSet);
      if (flush)
      {
        PersistData();
      }
    }

    public void SetBool(object key, bool valueToSet, bool flush = false)
    {
      if (_onlyUseStrings)
      {
        AddKey(typeof(bool), key);
        // Bools are stored as 1 or 0, as text or as an int, and GetBool treats only 1 as true.
        PlayerPrefs.SetString(_prefix + ConvertObjectToString(key), ConvertObjectToString(valueToSet ? 1 : 0));
      }
      else
      {
        AddKey(typeof(bool), key);
        PlayerPrefs.SetInt(_prefix + ConvertObjectToString(key), valueToSet ? 1 : 0);
      }
      this.FireListeners(key, valueToSet);
      if (flush)
      {
        PersistData();
      }
    }
    #endregion

    #region Getters/Checks	
    /// <summary>
    /// Drops the key's plain text from each list holding that exact text and deletes the value; the
    /// lookup table is left as is, the persisted index changes only on the next PersistData, and
    /// FireListeners is not called.
    /// </summary>
    public void Remove(object key)
    {
      foreach (var keyList in keys.Values)
      {
        if (keyList.Contains(ConvertObjectToString(key)))
        {
          keyList.Remove(ConvertObjectToString(key));
        }
      }
      PlayerPrefs.DeleteKey(_prefix + ConvertObjectToString(key));
    }

    /// <summary>
    /// Flattens all lists and turns serialized entries back into key objects, null where rebuilding
    /// fails; plain entries come back as strings.
    /// </summary>
    public object[] GetKeys()
    {
      List<string> iKeys = new List<string>();
      foreach (var keyList in keys.Values)
      {
        iKeys.AddRange(keyList);
      }

      object[] rawKeys = new object[iKeys.Count];
      for (int i = 0; i < rawKeys.Length; i++)
      {
        if (iKeys[i].Contains(TYPE_DELIMETER))
        {
          rawKeys[i] = DeserializeObject(iKeys[i]);
        }
        else
        {
          rawKeys[i] = iKeys[i];
        }
      }
      return rawKeys;
    }

    /// <summary>
    /// Writes the index before Save so the values and the key lists are saved together.
    /// </summary>
    public void PersistData()
    {
      WriteKeys();
      PlayerPrefs.Save();
    }

    public void DeleteAll()
    {
      // GetKeys runs before the lists are cleared, since they are the only record of which values
      // to delete; null keys from failed rebuilds are skipped. PlayerPrefs.Save is not called
      // here.
      foreach (object storedKey in GetKeys())
      {
        if (storedKey != null)
        {
          PlayerPrefs.DeleteKey(_prefix + ConvertObjectToString(storedKey));
        }
      }
      foreach (string storageKey in KEYSTORAGE_KEYS.Values)
      {
        PlayerPrefs.DeleteKey(_prefix + storageKey);
      }
      keys.Clear();
      // The lists are recreated because ReadKeys indexes into them without checking.
      keys[typeof(int)] = new List<string>();
      keys[typeof(long)] = new List<string>();
      keys[typeof(float)] = new List<string>();
      keys[typeof(string)] = new List<string>();
      keys[typeof(bool)] = new List<string>();
      _typeLookupTable = new Dictionary<string, Type>();
    }

    public bool HasKey(object key)
    {
      // Checks PlayerPrefs directly, not the index, so a value under the prefixed key counts even
      // if it was never indexed.
      return PlayerPrefs.HasKey(_prefix + ConvertObjectToString(key));
    }

    public float GetFloat(object key, float def)
    {
      if (!HasKey(key))
      {
        return def;
      }

      // With onlyUseStrings the value is parsed from text, and text that is not a number makes
      // Parse throw.
      if (_onlyUseStrings)
      {
        return float.Parse(PlayerPrefs.GetString(_prefix + ConvertObjectToString(key)));
      }
      else
      {
        return PlayerPrefs.GetFloat(_prefix + ConvertObjectToString(key));
      }
    }

    public long GetLong(object key, long def)
    {
      // Goes through the indexer because SetLong stores a serialized string; the default is boxed
      // as a long so the cast back works when the key is missing.
      return (long)this[key, (object)def];
    }

    public int GetInt(object key, int def)
    {
      if (!HasKey(key))
      {
        return def;
      }

      if (_onlyUseStrings)
      {
        return int.Parse(PlayerPrefs.GetString(_prefix + ConvertObjectToString(key)));
      }
      else
      {
        return PlayerPrefs.GetInt(_prefix + ConvertObjectToString(key));
      }
    }

    public string GetString(object key, string def)
    {
      if (!HasKey(key))
      {
        return def;
      }

      // Returns the raw text, including the type suffix for longs and serialized objects.
      return PlayerPrefs.GetString(_prefix + ConvertObjectToString(key));
    }

    public bool GetBool(object key, bool def)
    {
      if (!HasKey(key))
      {
        return def;
      }

      if (_onlyUseStrings)
      {
        // Only stored text that parses to 1 counts as true.
        return int.Parse(PlayerPrefs.GetString(_prefix + ConvertObjectToString(key))) == 1;
      }
      else
      {
        return PlayerPrefs.GetInt(_prefix + ConvertObjectToString(key)) == 1;
      }
    }
    #endregion
    #endregion
  }
}
