using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Persistence operations like saving & loading public fields of given
    /// object, also resetting is supported. This is a lightweight low-level
    /// persistence option. For more reliable persistence operations, please
    /// check BrataRen.MergeDragons.GGLocalSaveManager.
    /// </summary>
    public static class GGPersistance
    {
        /// <summary>
        /// Delete the specified key.
        /// </summary>
        /// <param name="key">Key.</param>
        public static void Delete(string key)
        {
            PlayerPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Checks the if the specified key exists.
        /// </summary>
        /// <returns><c>true</c>, if  data exists <c>false</c> otherwise.</returns>
        /// <param name="key">Key.</param>
        public static bool Has(string key)
        {
            return PlayerPrefs.HasKey(key);
        }

        /// <summary>
        /// Gets the object stored with given key.
        /// </summary>
        /// <returns>The object.</returns>
        /// <param name="key">Key.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T GetObject<T>(string key)
        {
            try
            {
                // A missing key yields null, which goes to Deserialize. Any exception is logged
                // and default(T) is returned.
                string data = PlayerPrefs.GetString(key, null);
                return GGJson.Deserialize<T>(data);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return default(T);
            }
        }

        /// <summary>
        /// Sets the object. This operation is done by serializing the object
        /// and saving the data with PlayerPrefs.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="obj">Object.</param>
        public static void SetObject(string key, object obj)
        {
            string data = GGJson.Serialize(obj);
            PlayerPrefs.SetString(key, data);
            // This flushes at once; without Save, PlayerPrefs writes to disk only on application
            // quit.
            PlayerPrefs.Save();
        }
    }
}
