/*
 * Wraps one Mono.Data.Sqlite connection for a schema. The constructor builds the connection
 * string, keeps its own copy of the schema for validation, opens the connection and runs the
 * schema's create commands. Reads go through Query, which turns each result row into a
 * field-to-value map. Writes go through the upsert and delete methods, which put table and column
 * names into the SQL text and bind values as parameters. Query and the write methods check
 * IsConnectionOpen first and return null or -1 rather than using a closed connection.
 */
using Mono.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BrataRen.Framework.Services.SQLite
{
    public class SqliteDatabase
    {
        // if true, schema will be validated on every insert/update/delete operation
        public static bool EnableSchemaValidation = false;

        private string _connectionString;
        /// <summary>
        /// Null until OpenConnection runs, and null again after CloseConnectionImmediately.
        /// </summary>
        private SqliteConnection _connection;
        private SqliteSchema _schema;

        public SqliteConnection Connection
        {
            get
            {
                return _connection;
            }
        }

        /// <summary>
        /// The order of steps matters: the connection must be open before CreateSchema runs,
        /// because CreateSchema creates its commands on _connection. The create commands come from
        /// the passed schema, not from the copy. Exceptions from opening or from a failing create
        /// command are not caught and leave the constructor.
        /// </summary>
        public SqliteDatabase(SqliteSchema schema)
        {
            _connectionString = SqliteUtilities.GetConnectionString(schema.databaseName);

            _schema = new SqliteSchema(schema); // create a deep copy of input schema
            OpenConnection();
            CreateSchema(schema);            
        }

        /// <summary>
        /// A missing connection object is reported as Closed, so callers never get a null state.
        /// </summary>
        public ConnectionState GetConnectionState()
        {
            if (_connection != null)
            {
                return _connection.State;
            }
            else
            {
                return ConnectionState.Closed;
            }
        }

        /// <summary>
        /// Any non-null connection in a state other than Closed counts as open, including Broken.
        /// </summary>
        public bool IsConnectionOpen()
        {
            if (_connection == null || _connection.State == ConnectionState.Closed)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each call builds a new SqliteConnection from the stored string and stores it in
        /// _connection; any earlier connection object in that field is not closed by this method.
        /// </summary>
        public void OpenConnection()
        {
            _connection = new SqliteConnection(_connectionString);
            _connection.Open();
            Debug.Log("[SQLITE] opened connection to database: " + _connectionString);            
        }

        // close connection if it is either open or broken
        // returns true if connection was closed, false otherwise
        public bool TryCloseConnection()
        {
            // Only the Open and Broken states are closed; a null connection or any other state
            // returns false and leaves the connection as it is.
            if (_connection != null &&
                (_connection.State == ConnectionState.Open ||
                _connection.State == ConnectionState.Broken))
            {
                CloseConnectionImmediately();
                return true;
            }

            return false;
        }

        // close and dispose connection immediately
        // WARNING: may cause crashes if you are executing commands on a background thread
        public void CloseConnectionImmediately()
        {
            // After this runs, _connection is null, so Query returns null and the write methods
            // return -1 until OpenConnection is called again.
            if (IsConnectionOpen())
            {
                _connection.Close();
                _connection.Dispose();
                _connection = null;
            }
        }

        // execute a query on database and return QueryResult
        public SqliteQueryResult Query(string query)
        {
            // A closed connection yields null rather than an empty result, so callers must check
            // for null.
            if (!IsConnectionOpen())
            {
                return null;
            }

            var queryResult = new SqliteQueryResult();

            // Errors from the command or the reader are not caught here, so a bad query throws to
            // the caller; the using blocks still dispose both objects.
            using (SqliteCommand dbcmd = _connection.CreateCommand())
            {
                dbcmd.CommandType = CommandType.Text;
                dbcmd.CommandText = query;
                using (SqliteDataReader reader = dbcmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // Each column becomes a new SqliteField key, built from the column name
                        // and the type name the reader reports, with null as its third argument,
                        // and mapped to the raw value from GetValue. A query that matches no rows
                        // returns a result with an empty rows list.
                        var row = new SqliteQueryResultRow();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            var fieldName = reader.GetName(i);
                            var dataTypeName = reader.GetDataTypeName(i);
                            var value = reader.GetValue(i);
                            var field = new SqliteField(fieldName, dataTypeName, null);
                            row.fields[field] = value;
                        }
                        queryResult.rows.Add(row);
                    }
                    return queryResult;
                }
            }            
        }

        /// <summary>
        /// Both builder overloads pass the builder's command text to the string Query and add no
        /// other handling.
        /// </summary>
        public SqliteQueryResult Query(ISqliteCommandBuilder builder)
        {
            return Query(builder.GetCommandText());
        }

        public SqliteQueryResult QueryTable(ISqliteCommandBuilder builder)
        {
            return Query(builder.GetCommandText());
        }

        // INSERT OR REPLACE (aka UPSERT) - replace single row in a table
        // returns number of rows updated, or -1 if update failed
        public int ReplaceRowInTable(string tableName, System.Collections.Generic.List<SqliteField> row)
        {
            if (!IsConnectionOpen())
            {
                Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but database connection is closed", tableName);
                return -1;
            }

            // A null or empty row is rejected before validation, because the SQL below reads
            // row[0].
            if (row == null || row.Count == 0)
            {
                Debug.LogErrorFormat("[SQLITE] tried to replace row in table {0} but no data was provided", tableName);
                return -1;
            }

            string validationError;
            if(EnableSchemaValidation)
            {
                validationError = ValidateSchemaTable(tableName, row);
                if (string.IsNullOrEmpty(validationError) == false)
                {
                    Debug.LogError("[SQLITE] INSERT OR REPLACE single row failed -- validation error: " + validationError);
                    return -1;
                }
            }

            using (SqliteCommand dbcmd = _connection.CreateCommand())
            {
                // For fields id and name in table players, the text becomes "INSERT OR REPLACE
                // INTO players (id, name) VALUES (@id, @name);". Table and column names go into
                // the text directly, while values are supplied only as parameters.
                StringBuilder builder = new StringBuilder("INSERT OR REPLACE INTO " + tableName + " (");
                builder.Append(row[0].name);
                for (int fieldNdx = 1; fieldNdx < row.Count; fieldNdx++)
                {
                    builder.AppendFormat(", {0}", row[fieldNdx].name);
                }

                builder.AppendFormat(") VALUES (@{0}", row[0].name);
                for (int fieldNdx = 1; fieldNdx < row.Count; fieldNdx++)
                {
                    builder.AppendFormat(", @{0}", row[fieldNdx].name);
                }
                builder.Append(");");

                foreach(var field in row)
                {
                    dbcmd.Parameters.AddWithValue(field.name, field.value);
                }

                try
                {
                    dbcmd.CommandType = CommandType.Text;
                    dbcmd.CommandText = builder.ToString();
                    int numRows = dbcmd.ExecuteNonQuery();
                    // Exactly one changed row counts as success; any other count is logged and
                    // reported as -1.
                    if (numRows != 1)
                    {
                        Debug.LogErrorFormat("[SQLITE] Tried to update a row in table {0} but got unexpected result={1}", tableName, numRows);
                        return -1;
                    }
                    return numRows;
                }
                catch (Exception e)
                {
                    // Execution errors are logged together with the built command text and turned
                    // into -1 instead of being thrown.
                    Debug.LogException(e);
                    Debug.LogError("[SQLITE] INSERT command failed, reason=" + e.Message + ", command=" + builder);
                    return -1;
                }
            }            
        }

        // INSERT OR REPLACE (aka UPSERT) - replace multiple rows in a table
        // returns number of rows updated, or -1 if update failed
        // transaction is rolled back if any sub-command fails
        public int ReplaceRowsInTable(string tableName, System.Collections.Generic.List<System.Collections.Generic.List<SqliteField>> rows)
        {
            if (!IsConnectionOpen())
            {
                Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but database connection is closed", tableName);
                return -1;
            }

            // rows itself must be non-null. An empty list is rejected, and a single row goes
            // straight to ReplaceRowInTable without a transaction.
            if (rows.Count == 0)
            {
                Debug.LogErrorFormat("[SQLITE] tried to replace rows in table {0} but no data was provided", tableName);
                return -1;
            }

            if (rows.Count == 1)
            {
                return ReplaceRowInTable(tableName, rows[0]);
            }

            string validationError;
            // All rows are validated before the transaction begins, so one invalid row stops the
            // whole batch before anything is written.
            if (EnableSchemaValidation)
            {
                foreach (var row in rows)
                {
                    validationError = ValidateSchemaTable(tableName, row);
                    if (string.IsNullOrEmpty(validationError) == false)
                    {
                        Debug.LogError("[SQLITE] INSERT OR REPLACE multiple rows failed -- validation error: " + validationError);
                        return -1;
                    }
                }
            }

            SqliteTransaction transaction = null;
            bool rollback = false;
            try
            {
                // Each row goes through ReplaceRowInTable on the same connection. That method
                // catches its own errors and returns -1, so a failure shows up here as a result
                // other than 1 rather than as an exception.
                transaction = _connection.BeginTransaction();

                for (int rowIndex = 0; rowIndex < rows.Count; rowIndex++)
                {
                    var row = rows[rowIndex];
                    var updateResult = ReplaceRowInTable(tableName, row);
                    // The first failing row stops the loop and skips Commit. For three rows where
                    // the second fails, the loop breaks at index 1 and the rollback below undoes
                    // the first row's write.
                    if (updateResult != 1)
                    {
                        rollback = true;
                        break;
                    }
                }

                if(rollback == false)
                {
                    transaction.Commit();
                }
            }
            catch(Exception e)
            {
                Debug.LogException(e);
                Debug.LogError("SQLITE] INSERT OR REPLACE multiple rows failed with exception: " + e.Message);
                // Exceptions from BeginTransaction or Commit also land here and force the rollback
                // path.
                rollback = true;
            }

            // If BeginTransaction itself threw, transaction is still null, so nothing is rolled
            // back and -1 is returned directly. A failing rollback is only logged, and the
            // transaction is disposed in either case.
            if (rollback)
            {
                if (transaction != null)
                {
                    try
                    {
                        Debug.LogError("[SQLITE] Transaction failed -- rolling back");
                        transaction.Rollback();
                    }
                    catch(Exception e)
                    {
                        Debug.LogException(e);
                        Debug.LogError("[SQLITE] Rollback failed with exception: " + e.Message);
                    }
                    finally
                    {
                        transaction.Dispose();
                    }                    
                }
                return -1;
            }

            // On success the number of input rows is returned; it equals the rows written, since
            // each row had to report exactly 1.
            transaction.Dispose();
            return rows.Count;
        }

        public int DeleteRowInTable(string tableName, SqliteField index)
        {
            if (!IsConnectionOpen())
            {
                Debug.LogErrorFormat("[SQLITE] tried to delete rows in table {0} but database connection is closed", tableName);
                return -1;
            }

            // Only the key value is checked for null; index.name is placed into the SQL text
            // exactly as given.
            if (index.value == null)
            {
                Debug.LogWarningFormat("[SQLITE]  tried to delete rows in table {0} but no data was provided", tableName);
                return -1;
            }

            string validationError;
            if (EnableSchemaValidation)
            {
                validationError = ValidateSchemaPrimaryKey(tableName, index);
                if (string.IsNullOrEmpty(validationError) == false)
                {
                    Debug.LogError("[SQLITE] DELETE command failed -- validation error: " + validationError);
                    return -1;
                }
            }

            using (SqliteCommand dbcmd = _connection.CreateCommand())
            {
                // For key id with value 7 in players, the text becomes "DELETE FROM players WHERE
                // id = @id;" with 7 bound as the parameter.
                string command = "DELETE FROM " + tableName + " WHERE " + index.name + " = @" + index.name + ";";
                dbcmd.Parameters.AddWithValue(index.name, index.value);                
                dbcmd.CommandType = CommandType.Text;
                dbcmd.CommandText = command;

                try
                {
                    int numRows = dbcmd.ExecuteNonQuery();                    
                    // Zero rows is an accepted outcome, meaning no row had that key. A count above
                    // one is logged and reported as -1, and no transaction surrounds the
                    // statement.
                    if (numRows != 1 && numRows != 0)
                    {
                        Debug.LogErrorFormat("[SQLITE] Tried to DELETE a row in table {0} but got unexpected result={1}", tableName, numRows);
                        return -1;
                    }
                    return numRows;
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Debug.LogError("[SQLITE] DELETE command failed, reason='"+e.Message+"', command=" + command);
                    return -1;
                }
            }
        }

        private void CreateSchema(SqliteSchema schema)
        {
            // Commands run one at a time in the order the schema returns them, each in its own
            // command object, and none is wrapped in a try.
            foreach (var commandText in schema.GetCreateCommands())
            {
                using (var dbcmd = _connection.CreateCommand())
                {
                    dbcmd.CommandType = System.Data.CommandType.Text;
                    dbcmd.CommandText = commandText;
                    dbcmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Callers treat a null or empty return as success and log any other string as the error. A
        /// table missing from the stored schema is reported as an error message rather than an
        /// exception.
        /// </summary>
        private string ValidateSchemaTable(string tableName, List<SqliteField> fields)
        {
            var table = _schema.GetTable(tableName);
            if(table == null)
            {
                return "[SQLITE] schema validation failed: table " + tableName + " not found in database " + _schema.databaseName;
            }

            return table.ValidateSchema(fields);
        }

        /// <summary>
        /// Uses the same table lookup as ValidateSchemaTable, but hands the single key field to the
        /// table's primary-key check.
        /// </summary>
        private string ValidateSchemaPrimaryKey(string tableName, SqliteField index)
        {
            var table = _schema.GetTable(tableName);
            if (table == null)
            {
                return "[SQLITE] schema validation failed: table " + tableName + " not found in database " + _schema.databaseName;
            }

            return table.ValidatePrimaryKey(index);
        }
    }
}
