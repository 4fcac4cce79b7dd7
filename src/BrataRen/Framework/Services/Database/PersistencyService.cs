/*
 * Keeps typed values in an in-memory cache and mirrors every write to a list of back-end adapters.
 * The cache is a dictionary of buckets keyed by the value's runtime type, each mapping keys to
 * values; the typed setters and the indexer write the matching bucket, forward the value to each
 * adapter, then call FireListeners. Reads are served only from the cache. SyncDatabases pushes the
 * whole cache to the adapters and then pulls every adapter value back in; it runs on Awake, on
 * Destroy and whenever an adapter is added or removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.Database
{
    public class PersistencyService : AbstractService, IPersistencyService
    {
        /// <summary>
        /// One bucket per value type: the five primitive buckets exist after construction or
        /// DeleteAll, and the indexer setter adds buckets for other types. A key can sit in more
        /// than one bucket at once, since no setter removes it from the others.
        /// </summary>
        readonly Dictionary<System.Type, Dictionary<object,object>> localCache;
        readonly List     <IDataStoreAdapter> adapters;

        private EventBroadcaster<object> _broadcaster = new EventBroadcaster<object>();
        public  EventBroadcaster<object> Broadcaster => _broadcaster;

        public PersistencyService(IDataStoreAdapter[] backEndDBs) : base(null)
        {
            localCache = new Dictionary<System.Type, Dictionary<object, object>>();
            localCache[typeof(int)]    = new Dictionary<object,object>();
            localCache[typeof(long)]   = new Dictionary<object,object>();
            localCache[typeof(float)]  = new Dictionary<object,object>();
            localCache[typeof(string)] = new Dictionary<object,object>();
            localCache[typeof(bool)]   = new Dictionary<object,object>();
            adapters = new List<IDataStoreAdapter>();
            // A null array makes AddRange throw ArgumentNullException.
            adapters.AddRange(backEndDBs);
        }

        public void Awake()
        {
            SyncDatabases();
        }

        public void Start()
        {
            ds.log.Info("Databases set up and ready!");
        }

        public void Destroy()
        {
            SyncDatabases();
        }

        /// <summary>
        /// An adapter already in the list is ignored; otherwise the full sync pushes every cached
        /// value into all adapters, not just the new one, and pulls their values back.
        /// </summary>
        public void AddDatabase(IDataStoreAdapter toAdd)
        {
            if (!adapters.Contains(toAdd))
            {
                adapters.Add(toAdd);
                SyncDatabases();
            }
        }

        public void RemoveDatabase(IDataStoreAdapter toRemove)
        {
            if (adapters.Contains(toRemove))
            {
                adapters.Remove(toRemove);
                SyncDatabases();
            }
        }

        /// <summary>
        /// The push runs before the pull, and the push persists each adapter once after writing all
        /// values.
        /// </summary>
        public void SyncDatabases()
        {
            ds.log.Info("Syncing databases!");

            LocalToForeignSync(true);
            ForeignToLocalSync();
        }

        // NOTE!  ASSUMPTION: pseudo primary key.  Only one object per key!  If they're the same object, and
        //                    it exists already, the update will get thrown away by Adapters.
        private void LocalToForeignSync(bool flush = false)
        {
            if (localCache.Count <= 0)   return;

            foreach (IDataStoreAdapter adapter in adapters)
            {
                foreach (var dictKey in localCache.Keys)
                {
                    foreach (var key in localCache[dictKey].Keys)
                    {
                        // Each value is read back through the typed getter, so an entry that fails
                        // to parse goes out as 0, 0.0f, 0L or false, and a null string as
                        // string.Empty; buckets of other types go through the adapter indexer
                        // unchanged.
                        if (dictKey == typeof(int))
                        {
                            adapter.SetInt(key, GetInt(key, 0), false);
                        }
                        else if (dictKey == typeof(float))
                        {
                            adapter.SetFloat(key, GetFloat(key, 0.0f), false);
                        }
                        else if (dictKey == typeof(long))
                        {
                            adapter.SetLong(key, GetLong(key, 0L), false);
                        }
                        else if (dictKey == typeof(bool))
                        {
                            adapter.SetBool(key, GetBool(key, false), false);
                        }
                        else if (dictKey == typeof(string))
                        {
                            adapter.SetString(key, GetString(key, string.Empty), false);
                        }
                        else
                        {
                            adapter[key] = localCache[dictKey][key];
                        }
                    }
                }

                // Values above were written with flush false, so each adapter persists once per
                // sync rather than once per key.
                if (flush)
                {
                    adapter.PersistData();
                }
            }
        }

        private void ForeignToLocalSync()
        {
            foreach (IDataStoreAdapter adapter in adapters)
            {
                // I hate that C# doesn't know how to gracefully iterate over all eligible types!
                foreach (var key in adapter.GetKeys())
                {
                    // Each non-null adapter value goes through the indexer setter, which writes it
                    // back into every adapter and calls FireListeners; with two adapters holding
                    // "score" as 5 and 7, the later one in the list wins and 7 is written to both.
                    if (adapter[key, null] != null)
                    {
                        this[key] = adapter[key, null];
                    }
                }
            }
        }
        
        public object this[object key]
        {
            set
            {
                // The bucket follows the value's runtime type, so an adapter returning "5" as a
                // string lands in the string bucket even if the key also sits in the int bucket; a
                // null value throws NullReferenceException here.
                System.Type type = value.GetType();
                CheckType(type);
                localCache[type][key] = value;
                foreach (var adapter in adapters)
                {
                    adapter[key] = value;
                }
                this.FireListeners(key, value);
            }
        }

        public object this[object key, object defaultValue]
        {
            get
            {
                // Returns the value from the first bucket in enumeration order that holds the key,
                // or defaultValue when none does.
                System.Type type = GetTypeForKey(key);
                if (type != null)
                {
                    return localCache[type][key];
                }

                return defaultValue;
            }
        }

        private void CheckType(System.Type typeToCheck)
        {
            if (!localCache.ContainsKey(typeToCheck))
            {
                localCache.Add(typeToCheck, new Dictionary<object, object>());
            }
        }

        private System.Type GetTypeForKey(object key)
        {
            foreach (var type in localCache.Keys)
            {
                if (localCache[type].ContainsKey(key))
                {
                    return type;
                }
            }

            return null;
        }

        /// <summary>
        /// Typed setters write only their own bucket and pass the caller's flush flag straight to
        /// each adapter.
        /// </summary>
        public void SetFloat(object key, float valueToSet, bool flush = false)
        {
            localCache[typeof(float)][key] = valueToSet;
            foreach (var adapter in adapters)
            {
                adapter.SetFloat(key, valueToSet, flush);
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetLong(object key, long valueToSet, bool flush = false)
        {
            localCache[typeof(long)][key] = valueToSet;
            foreach (var adapter in adapters)
            {
                adapter.SetLong(key, valueToSet, flush);
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetInt(object key, int valueToSet, bool flush = false)
        {
            localCache[typeof(int)][key] = valueToSet;
            foreach (var adapter in adapters)
            {
                adapter.SetInt(key, valueToSet, flush);
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetString(object key, string valueToSet, bool flush = false)
        {
            localCache[typeof(string)][key] = valueToSet;
            foreach (var adapter in adapters)
            {
                adapter.SetString(key, valueToSet, flush);
            }
            this.FireListeners(key, valueToSet);
        }

        public void SetBool(object key, bool valueToSet, bool flush = false)
        {
            localCache[typeof(bool)][key] = valueToSet;
            foreach (var adapter in adapters)
            {
                adapter.SetBool(key, valueToSet, flush);
            }
            this.FireListeners(key, valueToSet);
        }

        public void Remove(object key)
        {
            // Only the first matching bucket loses the key; every adapter is asked to remove it
            // whether or not the cache had it, and FireListeners is not called.
            System.Type type = GetTypeForKey(key);
            if (type != null)
            {
                localCache[type].Remove(key);
            }
            foreach (var adapter in adapters)
            {
                adapter.Remove(key);
            }
        }

        public object[] GetKeys()
        {
            int count = 0;
            List<object> tempList = new List<object>();
            // A key stored in two buckets appears twice in the result.
            foreach (System.Type key in localCache.Keys)
            {
                count += localCache[key].Keys.Count;
                tempList.AddRange(localCache[key].Keys);
            }
            object[] keys = new object[count];
            tempList.CopyTo(keys, 0);
            return keys;
        }

        public void PersistData()
        {
            foreach (var adapter in adapters)
            {
                adapter.PersistData();
            }
        }

        public void DeleteAll()
        {
            // Clearing drops any extra-type buckets the indexer created; the five primitive ones
            // are rebuilt empty so the typed setters keep working.
            localCache.Clear();
            localCache[typeof(int)] = new Dictionary<object, object>();
            localCache[typeof(long)] = new Dictionary<object, object>();
            localCache[typeof(float)] = new Dictionary<object, object>();
            localCache[typeof(string)] = new Dictionary<object, object>();
            localCache[typeof(bool)] = new Dictionary<object, object>();
            foreach (var adapter in adapters)
            {
                adapter.DeleteAll();
            }
        }

        public bool HasKey(object key)
        {
            System.Type type = GetTypeForKey(key);
            return type != null && localCache[type].ContainsKey(key);
        }

      /// <summary>
      /// Typed getters look only in their own bucket and parse the stored value's text; a missing
      /// key throws KeyNotFoundException, which the catch turns into def, so GetFloat("speed", 1f)
      /// with no entry returns 1f.
      /// </summary>
      public float GetFloat (object key, float def)
      {
        try
        { 
          return float.Parse(localCache[typeof(float)][key].ToString()); 
        }
        catch
        {
          return def;
        }
      }

      public long GetLong (object key, long def)
      {
        try
        { 
          return long.Parse(localCache[typeof(long)][key].ToString()); 
        }
        catch
        {
          return def;
        }
      }

      public int GetInt (object key, int def)
      {
        try
        { 
          return int.Parse(localCache[typeof(int)][key].ToString());
        }
        catch
        {
          return def;
        }
      }

      /// <summary>
      /// A stored null string makes ToString throw, so the caller gets def instead of null.
      /// </summary>
      public string GetString (object key, string def)
      {
        try
        { 
          return localCache[typeof(string)][key].ToString();
        }
        catch
        {
          return def;
        }
      }

      public bool GetBool (object key, bool def)
      {
        try
        { 
          return bool.Parse(localCache[typeof(bool)][key].ToString());
        }
        catch
        {
          return def;
        }
      }
    }
}
