/*
 * Defines a table as a name, a primary-key field, an ordered field list that starts with the key,
 * and a list of nullable field names, and generates its CREATE TABLE IF NOT EXISTS statement. It
 * also checks field lists and key fields against this definition, returning null when they match
 * and an error message otherwise.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace BrataRen.Framework.Services.SQLite
{
    [Serializable]
    public class SqliteTable
    {
        public string name;
        public SqliteField primaryKey;
        /// <summary>
        /// Column definitions; both constructors put the primary key first, and GetCreateCommand
        /// skips any entry that shares the key's name.
        /// </summary>
        public List<SqliteField> fields;
        /// <summary>
        /// Names of non-key fields declared NULL; every other non-key field is declared NOT NULL.
        /// </summary>
        public List<string> nullables;

        public SqliteTable(string tableName, string primaryKeyName, SqliteFieldType primaryKeyType)
        {
            name = tableName;
            primaryKey = new SqliteField(primaryKeyName, primaryKeyType);
            fields = new List<SqliteField> { primaryKey };
            nullables = new List<string> {};
        }

        /// <summary>
        /// Rebuilds fields from name and type only, so values held in the source fields are not
        /// copied; nullability is carried over by name.
        /// </summary>
        public SqliteTable(SqliteTable copyTable)
        {
            name = copyTable.name;
            primaryKey = new SqliteField(copyTable.primaryKey.name, copyTable.primaryKey.type);
            fields = new List<SqliteField> { primaryKey };
            nullables = new List<string>();
            foreach (var field in copyTable.fields)
            {
                if (field.name != copyTable.primaryKey.name)
                    AddField(field.name, field.type, copyTable.nullables.Contains(field.name));
            }
        }


        /// <summary>
        /// There is no duplicate check: a repeated name is added again, and GetField returns the
        /// first entry with that name.
        /// </summary>
        public void AddField(string fieldName, SqliteFieldType fieldType, bool isNullable = false)
        {
            fields.Add(new SqliteField(fieldName, fieldType));
            if(isNullable)
            {
                nullables.Add(fieldName);
            }
        }

        public SqliteField GetField(string fieldName)
        {
            foreach (var field in fields)
            {
                if (field.name == fieldName)
                {
                    return field;
                }
            }
            return null;
        }

        public string GetCreateCommand()
        {
            StringBuilder command = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
            // Example: table "player" with key "id" Int, "name" String and nullable "score" Float
            // gives CREATE TABLE IF NOT EXISTS 'player' ('id' INTEGER PRIMARY KEY, 'name' TEXT NOT
            // NULL, 'score' REAL NULL);
            command.AppendFormat("'{0}' ('{1}' {2} PRIMARY KEY", name, primaryKey.name, primaryKey.sqliteNativeType);
            foreach (var field in fields)
            {
                if (field.name != primaryKey.name)
                {
                    command.AppendFormat(", '{0}' {1} {2}", field.name,field.sqliteNativeType, (!nullables.Contains(field.name))? "NOT NULL" : "NULL");
                }
            }
            command.Append(");");
            return command.ToString();
        }

        /// <summary>
        /// Stops at the first problem: a null entry, a name not in the table, or a type mismatch.
        /// An empty list passes and returns null.
        /// </summary>
        public string ValidateSchema(List<SqliteField> validateFields)
        {
            foreach (var validate in validateFields)
            {
                if (validate == null)
                {
                    return "[SQLITE] schema validation failed in table " + name;
                }
                SqliteField field = GetField(validate.name);
                if (field == null)
                {
                    return "[SQLITE] schema validation failed in table " + name + ": field " + validate.name + " not found";
                }
                if (field.type != validate.type)
                {
                    return string.Format("[SQLITE] type {0} for field {1} in table {2} does not match expected type {3}", validate.type, validate.name, name, field.type);
                }
            }
            return null;
        }

        /// <summary>
        /// Both name and type must equal the primary key's; a match returns null.
        /// </summary>
        public string ValidatePrimaryKey(SqliteField index)
        {
            if (index.name != primaryKey.name)
            {
                return "[SQLITE] schema validation failed in table " + name + ": index " + index.name + " does not match primary key " + primaryKey.name;
            }
            if (index.type != primaryKey.type)
            {
                return string.Format("[SQLITE] schema validation failed in table {0}: index type {1} does not match primary key type {2}", name, index.type, primaryKey.type);
            }
            return null;
        }
    }
}
