using System;
using System.Collections.Generic;
using System.Linq;
using SRF;
using UnityEngine.Purchasing.MiniJSON;

using Debug = UnityEngine.Debug;

namespace BrataRen.MergeDragons
{
    #region SyncData - decoupled, nested sync objects
    public class GGSyncObject
    {
        private Dictionary<string, object> _data;

        public GGSyncObject()
        {
            _data = new Dictionary<string, object>();
        }

        //copy constructor
        public GGSyncObject(GGSyncObject copyObj) { DeepCopy(copyObj._data); }

        //copy of sub objects
        private GGSyncObject(Dictionary<string, object> copyObj) { DeepCopy(copyObj); }

        public GGSyncObject(string json)
        {
            ReadFromJson(json);
        }

        public void Copy(GGSyncObject copyObj) { DeepCopy(copyObj._data); }

        private void DeepCopy(Dictionary<string, object> source)
        {
            _data = new Dictionary<string, object>(source.Count, source.Comparer);
            foreach(var kvp in source)
            {
                var subObj = kvp.Value as Dictionary<string, object>;
                if (subObj != null)
                {
                    // if inner object is a dictionary, deep copy as well
                    GGSyncObject copy = new GGSyncObject(subObj);
                    _data[kvp.Key] = copy._data;
                }
                else
                    _data[kvp.Key] = kvp.Value;
            }
        }

        public void ReadFromJson(string json)
        {
            _data = Json.Deserialize(json) as Dictionary<string, object>;
            if (_data == null)
            {
                Debug.LogError("[GGSyncObject] Failed to read from json: " + json);
                _data = new Dictionary<string, object>();
            }
        }

        public string WriteToJson()
        {
            return Json.Serialize(_data);
        }

        public void ApplyPatch(GGSyncObject patch)
        {
            if (patch._data.Count == 0)
            {
                _data.Clear(); //massive simplification, don't need to do any of the updating below if the patch object is empty
                return;
            }

            foreach (var kvp in patch._data)
            {
                var subObj = kvp.Value as Dictionary<string, object>;
                object _val;
                if (_data.TryGetValue(kvp.Key, out _val) && subObj != null)
                {
                    // nested object inside the patch (not a replacement), recursively get object and patch it
                    var patchObj = new GGSyncObject(subObj);
                    if (TryGetSyncObject<GGSyncObject>(kvp.Key, out var curObj))
                    {
                        if (curObj == null)
                            curObj = new GGSyncObject();

                        curObj.ApplyPatch(patchObj);
                        SetValue(kvp.Key, curObj);
                        continue;
                    }
                    else
                        Debug.LogError("Detected incompatible value type while applying patch!");
                }

                if (subObj != null)
                    SetValue(kvp.Key, new GGSyncObject(subObj)); // need a deep copy here
                else
                    SetValue(kvp.Key, kvp.Value);
            }
        }

        #region Operations

        public string[] GetKeys() { return _data.Keys.ToArray(); }
        public bool ContainsKey(int key) { return ContainsKey(IntToString.Get(key)); }
        public bool ContainsKey(string key) { return _data.ContainsKey(key); }
        public bool IsEmpty() { return _data.Count == 0; }
        public int GetCount() { return _data.Count; }
        public void Clear() { _data.Clear(); }

        public bool HasKey(int key) { return _data.ContainsKey(IntToString.Get(key)); }
        public string GetString(int key) { return GetString(IntToString.Get(key)); }
        public string GetString(string key)
        {
            return GetValue(key)?.ToString();
        }

        public int GetInt<T>(T key) where T : struct, IConvertible { return GetInt(IntToString.Get(key.ToInt32(null))); }
        public int GetInt(int key) { return GetInt(IntToString.Get(key)); }
        public int GetInt(string key) { return Convert.ToInt32(GetValue(key)); }

        public long GetLong(int key) { return GetLong(IntToString.Get(key)); }
        public long GetLong(string key)
        {
            long.TryParse(GetString(key), out var output);
            return output;
        }

        public ulong GetULong(int key) { return GetULong(IntToString.Get(key)); }
        public ulong GetULong(string key)
        {
            ulong.TryParse(GetString(key), out var output);
            return output;
        }

        public float GetFloat<T>(T key) where T : struct, IConvertible { return GetFloat(IntToString.Get(key.ToInt32(null))); }
        public float GetFloat(int key) { return GetFloat(IntToString.Get(key)); }
        public float GetFloat(string key) { return Convert.ToSingle(GetValue(key)); }

        public bool GetBool<T>(T key) where T : struct, IConvertible { return GetBool(IntToString.Get(key.ToInt32(null))); }
        public bool GetBool(int key) { return GetBool(IntToString.Get(key)); }
        public bool GetBool(string key)
        {
            bool? val = (bool?)GetValue(key);
            return val != null && val.Value;
        }

        public List<string> GetStrings()
        {
            List<string> list = new List<string>();
            foreach (var kvp in _data)
            {
                list.Add(kvp.Value.ToString());
            }

            return list;
        }

        public GGSyncObject GetSyncObject(int key) { return GetSyncObject(IntToString.Get(key)); }
        public GGSyncObject GetSyncObject(string key) { return GetSyncObject<GGSyncObject>(key); }

        public T GetSyncObject<T>(int key) where T : GGSyncObject, new() { return GetSyncObject<T>(IntToString.Get(key)); }
        public T GetSyncObject<T>(string key) where T : GGSyncObject, new()
        {
            var val = GetValue(key);
            if(val != null)
            {
                if (val is Dictionary<string, object> obj)
                {
                    T o = new T();
                    o.DeepCopy(obj);
                    return o;
                }
                else
                {
                    Debug.LogError(string.Format("GGSyncObject tried to get an invalid nested object! key={0} type={1} value={2}", key, val.GetType(), val));
                }
            }

            return new T(); //return an empty one
        }

        public bool TryGetSyncObject<T>(int key, out T obj) where T : GGSyncObject, new() { return TryGetSyncObject(IntToString.Get(key), out obj); }

        public bool TryGetSyncObject<T>(string key, out T obj) where T : GGSyncObject, new()
        {
            if(ContainsKey(key) == false)
            {
                obj = new T();
                return false;

            }

            obj = GetSyncObject<T>(key);
            return true;
        }

        public GGSyncObject GetSyncObjectReference(string key)
        {
            var val = GetValue(key);
            if (val != null)
            {
                if (val is Dictionary<string, object> obj)
                {
                    return new GGSyncObject() { _data = obj };
                }
                else
                {
                    Debug.LogError(string.Format("GGSyncObject tried to get an invalid nested object! key={0} type={1} value={2}", key, val.GetType(), val));
                }
            }

            return new GGSyncObject(); //return an empty one
        }

        public List<T> GetUnorderedList<T>() where T : GGSyncObject, new()
        {
            List<T> list = new List<T>();
            foreach(var kvp in _data)
            {
                if(kvp.Value is Dictionary<string, object> obj)
                {
                    T o = new T();
                    o.DeepCopy(obj);
                    list.Add(o);
                }
                else
                {
                    Debug.LogError("GGSyncObject tried to get an invalid nested object!");
                }
            }

            return list;
        }

        private object GetValue(string key)
        {
            _data.TryGetValue(key, out object val);
            return val;
        }

        public T GetValue<T>(string key)
        {
            if (_data.TryGetValue(key, out object val))
                return val is IConvertible && !(val is T) ? (T)Convert.ChangeType(val, typeof(T)) : (T)val; // numbers read back from JSON are long/double

            return default;
        }

        public void SetValue(int key, object value) { SetValue(IntToString.Get(key), value); }
        public void SetValue(string key, object value) { _data[key] = value; }

        public void SetValue<T>(T key, GGSyncObject value) where T : struct, IConvertible { SetValue(IntToString.Get(key.ToInt32(null)), value); }
        public void SetValue(int key, GGSyncObject value) { SetValue(IntToString.Get(key), value); }
        public void SetValue(string key, GGSyncObject value)
        {
            var cpy = value == null ? new Dictionary<string, object>() : new Dictionary<string, object>(value._data);
            _data[key] = cpy;
        }

        public void InsertValue(object value, params int[] pathToValue)
        {
            if(pathToValue.Length == 0)
                return;
            else if(pathToValue.Length == 1)
            {
                SetValue(pathToValue[0], value);
                return;
            }

            InsertValueRecursive(this, value, new Queue<int>(pathToValue)); //wauw a queue with recursion
        }

        private static void InsertValueRecursive(GGSyncObject parentObj, object value, Queue<int> keys)
        {
            int currentKey = keys.Dequeue();
            if(keys.Count == 0)
            {
                if (value is GGSyncObject)
                    parentObj.SetValue(currentKey, value as GGSyncObject);
                else
                    parentObj.SetValue(currentKey, value);

                return;
            }

            var subSyncObj = parentObj.GetSyncObjectReference(IntToString.Get(currentKey));
            InsertValueRecursive(subSyncObj, value, keys); //recursion!

            parentObj.SetValue(currentKey, subSyncObj);
        }


        public override string ToString()
        {
            return WriteToJson();
        }

        #endregion
    }

    #endregion

    public static class GGSyncUtils
    {
        public static GGSyncObject SerializeArray<T>(T[] array)
        {
            var syncData = new GGSyncObject();
            if (array != null)
            {
                for (int i = 0; i < array.Length; i++)
                    syncData.SetValue(i, array[i]);
            }

            return syncData;
        }

        public static GGSyncObject SerializeList<T>(List<T> list)
        {
            var syncData = new GGSyncObject();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                    syncData.SetValue(i, list[i]);
            }

            return syncData;
        }

        public static GGSyncObject SerializeSyncObjectList<T>(List<T> list) where T : ISyncObject
        {
            var syncData = new GGSyncObject();
            if (list != null)
            {
                for (int i = 0; i < list.Count; i++)
                    syncData.SetValue(i, list[i].Export());
            }

            return syncData;
        }

        public static T[] TryDeserializeArray<T>(this GGSyncObject syncData, int key)
        {
            var list = TryDeserializeList<T>(syncData, key);
            if (list != null)
                return list.ToArray();

            return new T[] { };
        }

        public static List<T> TryDeserializeList<T>(GGSyncObject syncData, int key)
        {
            var list = new List<T>();
            if(syncData != null && syncData.TryGetSyncObject(key, out GGSyncObject obj))
            {
                int listCount = obj.GetCount();
                for (int i = 0; i < listCount; i++)
                {
                    var value = obj.GetValue<T>(i.ToString());
                    list.Add(value);
                }

                return list;
            }

            return list;
        }

        public static List<T> TryDeserializeSyncObjectList<T>(GGSyncObject syncData, int key) where T : GGSyncObject, new()
        {
            var list = new List<T>();
            if (syncData != null && syncData.TryGetSyncObject(key, out GGSyncObject obj))
            {
                int listCount = obj.GetCount();
                for (int i = 0; i < listCount; i++)
                {
                    var value = obj.GetSyncObject<T>(i.ToString());
                    list.Add(value);
                }
            }

            return list;
        }
    }
}
