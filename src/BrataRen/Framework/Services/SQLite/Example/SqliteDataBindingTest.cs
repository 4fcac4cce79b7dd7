/*
 * A serializable field-and-value pair that Unity can edit in the inspector. fieldType decides
 * which of the three value fields GetValue returns, and the other two are ignored. The chosen
 * value comes back boxed as an object.
 */
using BrataRen.Framework.Services.SQLite;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace BrataRen.Framework.Services.SQLite.Example
{
    [System.Serializable]
    public struct UpdateField
    {
        public string fieldName;
        public SqliteFieldType fieldType;
        public string stringValue;
        public int intValue;
        public float floatValue;

        /// <summary>
        /// An unhandled fieldType logs an error that names the field, then returns null. Callers
        /// must therefore handle a null value.
        /// </summary>
        public object GetValue()
        {
            switch (fieldType)
            {
                case SqliteFieldType.String:
                    return stringValue;
                case SqliteFieldType.Int:
                    return intValue;
                case SqliteFieldType.Float:
                    return floatValue;
                default:
                    Debug.LogErrorFormat("[SQLITE] field {0} has unhandled field type: {1}", fieldName, fieldType);
                    return null;
            }
        }
    }
}
