// Stand-in for GameSparks.Core.GSData and GSRequestData of the GameSparks SDK for Unity: a JSON object (BaseData)
// read with typed getters (null when the key is missing) and written back as JSON.
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;

namespace GameSparks.Core
{
    public class GSData
    {
        protected readonly Dictionary<string, object> _data;

        public GSData() { _data = new Dictionary<string, object>(); }
        public GSData(IDictionary<string, object> data) { _data = data == null ? new Dictionary<string, object>() : new Dictionary<string, object>(data); }

        public IDictionary<string, object> BaseData { get { return _data; } }
        public string JSON { get { return Json.Serialize(_data); } }

        public bool ContainsKey(string key) { return _data.ContainsKey(key); }

        object GetObject(string key) { object v; return _data.TryGetValue(key, out v) ? v : null; }

        public string GetString(string key)
        {
            object v = GetObject(key);
            if (v == null) return null;
            return v is string ? (string)v : v is IDictionary<string, object> || v is IList<object> ? Json.Serialize(v) : Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);
        }

        public bool? GetBoolean(string key)
        {
            object v = GetObject(key);
            if (v is bool) return (bool)v;
            bool b;
            return v is string && bool.TryParse((string)v, out b) ? b : (bool?)null;
        }

        public double? GetDouble(string key)
        {
            object v = GetObject(key);
            return v is long || v is int || v is double || v is float ? Convert.ToDouble(v) : (double?)null;
        }


        public GSData GetGSData(string key)
        {
            var v = GetObject(key) as IDictionary<string, object>;
            return v == null ? null : new GSData(v);
        }

        public override string ToString() { return JSON; }
    }

    public class GSRequestData : GSData
    {
        public GSRequestData() { }
        public GSRequestData(IDictionary<string, object> data) : base(data) { }

        public GSRequestData Add(string key, object value)
        {
            _data[key] = value is GSData ? new Dictionary<string, object>(((GSData)value).BaseData) : value;
            return this;
        }

        public bool Remove(string key) { return _data.Remove(key); }
    }
}
