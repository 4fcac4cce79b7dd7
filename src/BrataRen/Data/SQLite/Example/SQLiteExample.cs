/*
 * Drives a SQLite database from the Unity inspector. Awake can delete the database file first,
 * then wraps the configured table in a schema and builds the database object that every later
 * action uses. Each frame, Update copies the connection state out for display and polls a set of
 * public bool flags. It clears each flag before running that flag's action, so the action runs
 * once per tick of the box. Open runs before close, new-row preparation before inserts, then
 * deletes, then queries, so flags set together act in that order within one frame.
 */
using System.Data;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.SQLite.Example
{
    public class SQLiteExample : MonoBehaviour
    {
        /// <summary>
        /// When set, the database file is removed in Awake before the schema and database object
        /// are created.
        /// </summary>
        public bool _deleteDatabaseOnAwake = false;

        [Header("Database Schema")]
        public string _databaseName;
        public SqliteTable _tableDefinition;

        [Header("Update Rows")]
        public List<UpdateRow> _rowData;
        public bool _prepareNewRow;
        public bool _doInsertRows;

        [Header("Delete Row")]
        public string _deleteFromTable;
        public UpdateField _deleteIndex;
        public bool _deleteRow;

        [Header("Query Database")]
        public SqliteQuery _query;
        public bool _doQuery;
        
        [Header("Database Connection")]
        public bool _doOpenConnection;
        public bool _doCloseConnection;
        /// <summary>
        /// Written every frame from the database for display, so values typed into it are
        /// overwritten on the next frame.
        /// </summary>
        public ConnectionState _connectionState;
        
        private SqliteDatabase _database;

        #region Unity Lifecycle

        void Awake()
        {
            Debug.Log("SQLite version: " + SqliteUtilities.GetSqliteVersion());

            if (_deleteDatabaseOnAwake)
            {
                SqliteUtilities.DeleteDatabaseFile(_databaseName);
            }

            // The database object is created only here, and Update reads it every frame, so Update
            // relies on Awake having run.
            SqliteSchema schema = new SqliteSchema(_databaseName, _tableDefinition);
            _database = new SqliteDatabase(schema);
        }

        void Update()
        {
            _connectionState = _database.GetConnectionState();
            if (_doOpenConnection)
            {
                _doOpenConnection = false;
                DoOpenConnection();
            }
            if (_doCloseConnection)
            {
                _doCloseConnection = false;
                DoCloseConnection();
            }

            if (_prepareNewRow)
            {
                _prepareNewRow = false;
                DoPrepareNewRow();
            }

            // A bulk insert takes the whole frame: per-row doInsertRow flags are not checked until
            // a later frame.
            if (_doInsertRows)
            {
                _doInsertRows = false;
                DoUpdateRows();
            }
            else
            {
                // The break means only the first flagged row is sent per frame; other flagged rows
                // wait for later frames.
                for (int i = 0; i < _rowData.Count; ++i)
                {
                    UpdateRow rowData = _rowData[i];
                    if (rowData.doInsertRow)
                    {
                        rowData.doInsertRow = false;
                        // The cleared flag is stored back into the list entry so the same row is
                        // not sent again on the next frame.
                        _rowData[i] = rowData;
                        DoUpdateRow(rowData);
                        break;
                    }
                }
            }

            if (_deleteRow)
            {
                _deleteRow = false;
                DoDeleteRow();
            }

            if (_doQuery)
            {
                _doQuery = false;
                DoQuery();
            }
        }
        
        #endregion // UNITY LIFECYCLE
        
        private void DoOpenConnection()
        {
            _database.OpenConnection();
            Debug.Log("Opened the database connection.");
        }

        private void DoCloseConnection()
        {
            if (_database.TryCloseConnection())
            {
                Debug.Log("Closed the database connection.");
            }
            else
            {
                Debug.LogWarning("Failed to close the database connection!");
            }
        }

        private void DoPrepareNewRow()
        {
            UpdateRow newRow = new UpdateRow();
            newRow.fields = new List<UpdateField>();
            // Each new row gets one UpdateField per table column with only the column name filled
            // in, leaving type and value to be set in the inspector.
            foreach (SqliteField field in _tableDefinition.fields)
            {
                newRow.fields.Add(new UpdateField { fieldName = field.name });
            }
            _rowData.Add(newRow);
        }

        private void DoUpdateRows()
        {
            List<List<SqliteField>> data = new List<List<SqliteField>>();
            foreach (UpdateRow row in _rowData)
            {
                List<SqliteField> updatedData = new List<SqliteField>();
                foreach (UpdateField uf in row.fields)
                {
                    updatedData.Add(new SqliteField (uf.fieldName, uf.fieldType, uf.GetValue()));
                }
                data.Add(updatedData);
            }
            // All rows go to the database in one call, each as a field list in the order its
            // fields appear in the row.
            _database.ReplaceRowsInTable(_tableDefinition.name, data);
        }

        private void DoUpdateRow(UpdateRow row)
        {
            List<SqliteField> data = new List<SqliteField>();
            foreach (UpdateField uf in row.fields)
            {
                data.Add(new SqliteField(uf.fieldName, uf.fieldType, uf.GetValue()));
            }
            _database.ReplaceRowInTable(_tableDefinition.name, data);
        }

        private void DoDeleteRow()
        {
            // The table comes from _deleteFromTable rather than the table definition, and the row
            // is identified by a single field built from _deleteIndex.
            _database.DeleteRowInTable(_deleteFromTable, new SqliteField(_deleteIndex.fieldName, _deleteIndex.fieldType, _deleteIndex.GetValue()));
        }

        private void DoQuery()
        {
            SqliteQueryResult result = _database.QueryTable(_query);
            // A null result is treated as failure; otherwise each row's fields are logged with
            // that row's position in the result.
            if (result != null)
            {
                Debug.LogFormat ("Query result: found {0} rows", result.rows.Count);
                for (int i = 0; i < result.rows.Count; ++i)
                {
                    foreach (KeyValuePair<SqliteField, object> fp in result.rows[i].fields)
                    {
                        Debug.LogFormat(" [{0}] name={1}, type={2}, value={3}", i, fp.Key.name, fp.Key.type, fp.Value);
                    }
                }
            }
            else
            {
                Debug.LogError ("Query failed!");
            }
        }
    }
}
