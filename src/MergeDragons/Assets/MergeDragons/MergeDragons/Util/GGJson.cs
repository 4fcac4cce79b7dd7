/*
 * Wraps Newtonsoft.Json so that a serialization or parse failure logs an error and returns null or
 * default(T) instead of throwing.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGJson
    {
        static public string Serialize(object i_object)
        {
            try
            {
                return JsonConvert.SerializeObject(i_object);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception while serializing data: " + e);
                return null;
            }
        }


        static public T Deserialize<T>(string i_jsonString)
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(i_jsonString);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Exception while deserialing data: " + e);
                // Value types get their zero value, so a failed parse can't be told from JSON that
                // parses to that default.
                return default(T);
            }
        }
    }
}
