/*
 * Stores rows of one record type as JSON text in a table of the plugin's per-document database,
 * reached through NavisworksDb. The table is mirrored to a JSON backup file under a folder named
 * after the active document's source GUID. Each operation first checks that a document with a
 * non-empty source GUID is open, and otherwise does nothing or returns an empty or false result.
 * CreateMany, Update and DeleteRow each rewrite the backup from the table after writing. ReadAll
 * refills an empty table from that backup. SqlParameter carries a name and value for the
 * parameterised statements.
 */
using Newtonsoft.Json;
using Veldalin.Plugins.Navisworks.ClashManager.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    internal class SqlParameter
    {
        public string ParameterName;
        public object Value;
        public DbType DbType;
    }

    internal class BaseDb<T>
    {
        private readonly string _tableName;
        private readonly string _jsonBackupPath;

        public BaseDb(string tableName)
        {
            _tableName = tableName;

            var docGuid = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // The backup path is fixed at construction, so it keeps pointing at the document that
            // was active then.
            _jsonBackupPath = Path.Combine(PluginHost.SherlockCommonAppData, docGuid.ToString(), $"{tableName}.json");

            CreateTableIfNotExists();
        }

        private bool IsAfileOpen()
        {
            var a = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // An empty source GUID counts as no document open, and that gates every table and
            // backup operation.
            return a != System.Guid.Empty;
        }

        private void CreateTableIfNotExists()
        {
            if (!IsAfileOpen())
            {
                return;
            }

            var dbConnection = new NavisworksDb();
            var newTableSqlCreate = $"CREATE TABLE {_tableName}(id INTEGER NOT NULL PRIMARY KEY, json TEXT)";

            dbConnection.CreateTable(_tableName, newTableSqlCreate);

            // Create backup file
            try
            {
                // Only an absent backup file is created, and it is created empty. An existing
                // backup therefore survives a freshly created table and can refill it in ReadAll.
                if (!File.Exists(_jsonBackupPath))
                {
                    // Make directory if it doesnt exist
                    Directory.CreateDirectory(Path.GetDirectoryName(_jsonBackupPath));
                    // "using" doesnt work here because we need to create the file first
                    File.Create(_jsonBackupPath).Close();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to create backup file for {tableName}", _tableName);
            }
        }

        public KeyValuePair<int, T>[] ReadAll(bool skipBackupRead = false)
        {
            if (!IsAfileOpen())
            {
                return new KeyValuePair<int, T>[0];
            }

            CreateTableIfNotExists();

            var dbConnection = new NavisworksDb();

            var results = dbConnection.FetchAllRows<T>(_tableName, "json").ToArray();

            // Read from backup if sqlite file is empty
            if (results.Length == 0 && !skipBackupRead)
            {
                // Restore path: the file is read whole and its rows are inserted without rewriting
                // the backup. The table is then read again with skipBackupRead set, so the reread
                // cannot loop back into the restore.
                var file = new StreamReader(_jsonBackupPath);
                var json = file.ReadToEnd();
                file.Close();

                // An empty backup file, as CreateTableIfNotExists creates it, means there is
                // nothing to restore, and the empty result is returned.
                if (json == string.Empty || json == null)
                {
                    return results;
                }

                try
                {
                    var backupTables = JsonConvert.DeserializeObject<T[]>(json);

                    // A backup holding an empty array also falls through to the empty result.
                    if (backupTables.Length > 0)
                    {
                        PluginHost.Log.Info("Loaded data from backup file for {tableName}", _tableName);
                        CreateMany(backupTables, true);
                        return ReadAll(skipBackupRead: true);
                    }
                }
                catch (Exception ex)
                {
                    PluginHost.Log.Error(ex, "Failed to read backup file for {tableName}", _tableName);
                    return results;
                }
            }

            return results;
        }

        public bool ReplaceAll(T[] rows)
        {
            if (!IsAfileOpen())
            {
                return false;
            }

            try
            {
                var dbConnection = new NavisworksDb();
                dbConnection.ClearTableRows(_tableName);
                CreateMany(rows, skipBackup: false);
                // CreateMany returns early for an empty array without backing up. This empty case
                // therefore writes the backup here, so the file no longer holds the rows just
                // cleared.
                if (rows.Length == 0)
                    BackupTableToFile();
                return true;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to save to db {tableName}", _tableName);
                return false;
            }
        }

        public void CreateMany(T[] rows, bool skipBackup = false)
        {
            if (!IsAfileOpen())
            {
                return;
            }

            if (rows.Length == 0)
                return;

            // Nulls are omitted from each row's JSON, while the backup file, written with default
            // settings, includes them.
            string[] jsonArray = rows.Select(x => JsonConvert.SerializeObject(x, Formatting.None, settings: new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore
            })).ToArray();
            List<SqlParameter> sqlParameters = new List<SqlParameter>();
            List<string> paramPlaceholders = new List<string>();

            // Builds one multi-row INSERT with a numbered parameter per row. For example, three
            // rows give INSERT INTO table (json) VALUES (@p1),(@p2),(@p3), with @p1 to @p3 bound
            // to the three JSON strings.
            for (int i = 0; i < jsonArray.Length; i++)
            {
                string paramName = $"@p{i + 1}"; // Create unique parameter names
                paramPlaceholders.Add(paramName);
                sqlParameters.Add(new SqlParameter() { ParameterName = paramName, Value = jsonArray[i] });
            }

            var valuesStatementWithPlaceholders = string.Join("),(", paramPlaceholders);

            // generate an insert string with parameter placeholders
            var insertString = $"INSERT INTO {_tableName} (json) VALUES ({valuesStatementWithPlaceholders})";

            var dbConnection = new NavisworksDb();
            dbConnection.AddRow(_tableName, insertString, sqlParameters);

            // skipBackup is true only in ReadAll's restore, where the rows came from the backup
            // file itself.
            if (!skipBackup)
                BackupTableToFile();
        }

        internal void Update(int id, T record)
        {
            if (!IsAfileOpen())
            {
                return;
            }

            var dbConnection = new NavisworksDb();

            // The int id is formatted into the statement, while the JSON goes in as parameter @p1.
            string query = $"UPDATE {_tableName} SET json = @p1 WHERE id = {id}";

            var list = new List<SqlParameter>
            {
                new SqlParameter
                {
                    ParameterName = "@p1",
                    Value = JsonConvert.SerializeObject(record, Formatting.None, new JsonSerializerSettings()
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    })
                }
            };

            dbConnection.UpdateRow(_tableName, query, list);

            BackupTableToFile();
        }

        internal void DeleteRow(int id)
        {
            if (!IsAfileOpen())
            {
                return;
            }

            var dbConnection = new NavisworksDb();

            // Deletes the row whose id column matches the id's text form, then refreshes the
            // backup.
            dbConnection.DeleteRow(_tableName, "id", id.ToString());
            BackupTableToFile();
        }

        private void BackupTableToFile()
        {
            if (!IsAfileOpen())
            {
                return;
            }

            // skipBackupRead keeps an empty table from being refilled from the file about to be
            // overwritten. Only row values are written, so ids are not kept, and rows restored
            // later are inserted without their old ids.
            var rows = ReadAll(skipBackupRead: true).Select(x => x.Value).ToArray();

            var json = JsonConvert.SerializeObject(rows);

            try
            {
                // Overwrites the whole file each time. A write failure is logged, and the table
                // change stays in place.
                File.WriteAllText(_jsonBackupPath, json);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to write backup xml {tableName}", _tableName);
            }
        }
    }
}
