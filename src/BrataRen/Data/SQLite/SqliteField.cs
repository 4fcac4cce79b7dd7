/*
 * Describes one SQLite column or cell as a name, a field type and an optional boxed value. It maps
 * field types to the SQLite type names INTEGER, REAL and TEXT in both directions for table
 * creation.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite
{
    [Serializable]
    public class SqliteField
    {
        public string name;
        public SqliteFieldType type;
        public object value;

        /// <summary>
        /// Computed on every read; an Undefined type logs an error and yields "UNDEFINED".
        /// </summary>
        public string sqliteNativeType
        {
            get { return GetNativeTypeFromFieldType(type); }
        }

        public SqliteField(string n, SqliteFieldType t, object v = null)
        {
            name = n;
            type = t;
            value = v;
        }

        /// <summary>
        /// The type string must match INTEGER, REAL or TEXT exactly, including case; anything else,
        /// such as "integer", becomes Undefined and logs an error.
        /// </summary>
        public SqliteField(string n, string t, object v = null)
        {
            name = n;
            type = GetFieldTypeFromNativeType(t);
            value = v;
        }

        public SqliteField(SqliteField copyField)
        {
            name = copyField.name.ToString();
            type = copyField.type;
            // A null value is sent to the default branch, so the typed getters, which throw on
            // null, are never called and the copy's value stays null.
            switch (copyField.value == null ? SqliteFieldType.Undefined : copyField.type)
            {
                case SqliteFieldType.String:
                    value = copyField.GetStringValue();
                    break;
                case SqliteFieldType.Int:
                    value = copyField.GetIntValue();
                    break;
                case SqliteFieldType.Float:
                    value = copyField.GetFloatValue();
                    break;
                default:
                    value = copyField.value;
                    break;
            }
        }

        public string GetStringValue()
        {
            return value.ToString();
        }

        public int GetIntValue()
        {
            // Unboxing cast: value must hold a boxed int exactly, so a boxed long or double throws
            // InvalidCastException.
            return (int)value;
        }

        public float GetFloatValue()
        {
            // As with GetIntValue, only a boxed float unboxes here; a boxed double throws.
            return (float)value;
        }

        private static string GetNativeTypeFromFieldType(SqliteFieldType type)
        {
            switch (type)
            {
                case SqliteFieldType.Int:
                    return "INTEGER";
                case SqliteFieldType.Float:
                    return "REAL";
                case SqliteFieldType.String:
                    return "TEXT";
                default:
                    Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + type);
                    return "UNDEFINED";
            }
        }

        private static SqliteFieldType GetFieldTypeFromNativeType(string t)
        {
            switch (t)
            {
               case "INTEGER":
                    return SqliteFieldType.Int;
               case "REAL":
                    return SqliteFieldType.Float;
               case "TEXT":
                    return SqliteFieldType.String;
                default:
                    Debug.LogError("[SQLITE] Tried to get undefined SQLite field type=" + t);
                    return SqliteFieldType.Undefined;
            }
        }
    }
}
