/*
 * Reads and writes the embedded SQLite database of the open Navisworks document: it creates,
 * clears and drops tables, adds, updates and deletes rows, reads stored values back as typed
 * objects, and reads two legacy tables so their data can be moved. Most database methods turn off
 * Navisworks undo, open a transaction with DatabaseChangedAction.Embedded, run one command,
 * commit, and turn undo back on in a finally block. Most writers first call CheckIfExist, which
 * opens its own short transaction, so one call can run two or three transactions in a row. Most
 * failures are logged through PluginHost.Log and not rethrown, so callers get a default value or
 * nothing happens. GetEmbeddedDatabasePath has no catch, so its errors reach the caller.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Data;
using Newtonsoft.Json;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using static Veldalin.Plugins.Navisworks.ClashManager.Distill.DistillSettings;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;

namespace Veldalin.Plugins.Navisworks.ClashManager.Database
{
    /// <summary>
    /// A broker for performing navisworks database (embedded sqlite instance) operations.
    /// </summary>
    internal class NavisworksDb
    {
        /// <summary>
        /// Name of the legacy settings table. FetchSettingsModelInfo reads it and
        /// RemoveOldSettingsTable drops it.
        /// </summary>
        private readonly string _settingsTableName = "Settings";
        /// <summary>
        /// The legacy distill settings live in a table called ModelSelections, not in a table named
        /// after this field. FetchDistillSettingInfo reads it and RemoveOldDistillTable drops it.
        /// </summary>
        private readonly string _distillSettingsTableName = "ModelSelections";

        /// <summary>
        /// sqlCommand must be a complete CREATE statement. tableName is used only for the existence
        /// check and the log, so it must name the same table the statement creates, or the check
        /// cannot stop a second create.
        /// </summary>
        public void CreateTable(string tableName, string sqlCommand)
        {
            // Disable Navisworks undo while the embedded database is modified.
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();

            try
            {
                // A return inside the try still runs the finally block, so undo is turned back on
                // even when the table already exists.
                if (CheckIfExist(tableName)) { return; }

                // If ExecuteNonQuery throws, Commit is skipped and the using block disposes the
                // transaction before the catch logs the error.
                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    // The as cast gives null if the connection returns another command type. The
                    // next line would then throw, and the catch would log that error.
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    command.CommandText = sqlCommand;

                    command.ExecuteNonQuery();

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                // The error is not rethrown, so a caller can only learn that creation failed by
                // calling CheckIfExist afterwards.
                PluginHost.Log.Error(ex, "Failed to create table, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }

        }

        /// <summary>
        /// DELETE with no WHERE clause removes every row and keeps the table and its columns. A
        /// table that does not exist is skipped without a log entry.
        /// </summary>
        public void ClearTableRows(string tableName)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        // tableName goes into the statement as a bare identifier, not as a quoted
                        // literal, so it must be a plain table name.
                        var sqlCommand = string.Format("DELETE FROM {0}", tableName);

                        command.CommandText = sqlCommand;

                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to clear table, table was {0}", tableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// Used to remove the old Distill Table
        /// </summary>
        public void DropTable(string tableName)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        // This removes the table with all of its data. Later CheckIfExist calls
                        // for the same name return false until CreateTable runs again.
                        var sqlCommand = string.Format("DROP TABLE {0}", tableName);

                        command.CommandText = sqlCommand;

                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to drop table, table was {0}", tableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// The caller supplies the full INSERT text. A null parameter list means the statement
        /// carries its values inline, as the one built by AddClashDataRow does.
        /// </summary>
        public void AddRow(string tableName, string sqlCommand, List<SqlParameter> parameters = null)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                // When the table is missing, the insert is skipped with no log entry, so the row
                // is lost without notice.
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        command.CommandText = sqlCommand;

                        if (parameters != null)
                        {
                            foreach (var param in parameters)
                            {
                                // Only the name and the value of each SqlParameter reach the
                                // command. Any other settings on the parameter are not passed on.
                                command.Parameters.AddWithValue(param.ParameterName, param.Value);
                            }
                        }

                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to add row to table, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// This works the same way as AddRow: the method does not check that the text is an UPDATE,
        /// and the two differ only in their log message.
        /// </summary>
        public void UpdateRow(string tableName, string sqlCommand, List<SqlParameter> parameters = null)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        command.CommandText = sqlCommand;

                        if (parameters != null)
                        {
                            foreach (var param in parameters)
                            {
                                command.Parameters.AddWithValue(param.ParameterName, param.Value);
                            }
                        }

                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to update row in table, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// colVal is compared as a quoted string literal with its single quotes doubled, for
        /// example A'B becomes 'A''B'. colName and tableName are inserted without change.
        /// </summary>
        public void DeleteRow(string tableName, string colName, string colVal)
        {
            // The statement is built before the try so the catch can include it in the log.
            var sqlCommand = string.Format("DELETE FROM {0} WHERE {1} = '{2}'", tableName, colName, EscapeSqlLiteral(colVal));

            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        command.CommandText = sqlCommand;

                        command.ExecuteNonQuery();

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to delete row in table, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// This looks the name up in sqlite_master, which lists indexes, views and triggers as well
        /// as tables. The result must also equal tableName exactly in C#, so the match is
        /// case-sensitive.
        /// </summary>
        public bool CheckIfExist(string tableName)
        {
            var sqlCommand = "SELECT name FROM sqlite_master WHERE name='" + EscapeSqlLiteral(tableName) + "'";

            // Callers such as AddRow have already turned off undo, so these calls nest. Each Start
            // is matched by an End in its own finally block.
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    command.CommandText = sqlCommand;
                    var result = command.ExecuteScalar();
                    // The commit happens only when a name was found. In either case the
                    // transaction ran a single SELECT.
                    if (result != null) { transaction.Commit(); }

                    // A null scalar, meaning no matching entry, is treated as absent.
                    return result != null && result.ToString() == tableName;
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed check if table exists, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }


            // This is reached only after a caught exception, so a failed check reads as a missing
            // table. CreateTable would then try to create it.
            return false;
        }

        /// <summary>
        /// All values go into the SQL text as literals. The strings are quoted and escaped,
        /// numClashes is written bare because it is an int, and date is stored as the text given.
        /// The table name is format argument 10, which is why {10} appears first in the template.
        /// </summary>
        public void AddClashDataRow(string tableName, string clashName, string clashGuid, string clashModels,
            string fileName, string clashStatus, string clashTestName, string clashTestGuid, string isGroup, int numClashes, string date)
        {
            var sqlCommand = string.Format("insert into {10} (clash_name, clash_guid, clash_models, file_name, clash_status, " +
                "clash_test_name, clash_test_guid, is_group, num_clashes, date) " +
                "values ('{0}', '{1}', '{2}', '{3}', '{4}', '{5}', '{6}', '{7}', {8}, '{9}')",
                EscapeSqlLiteral(clashName), EscapeSqlLiteral(clashGuid), EscapeSqlLiteral(clashModels), EscapeSqlLiteral(fileName),
                EscapeSqlLiteral(clashStatus), EscapeSqlLiteral(clashTestName), EscapeSqlLiteral(clashTestGuid), EscapeSqlLiteral(isGroup), numClashes,
                EscapeSqlLiteral(date), tableName);

            try
            {
                // AddRow repeats this check, so each clash row queries sqlite_master twice before
                // the insert.
                if (CheckIfExist(tableName))
                {
                    AddRow(tableName, sqlCommand);
                }
            }
            catch (Exception ex)
            {
                // AddRow and CheckIfExist log their own failures, so their errors do not reach
                // this catch.
                PluginHost.Log.Error(ex, "Failed to add clash data row, table was {0}, sql command was {1}", tableName, sqlCommand);
            }
        }

        /// <summary>
        /// Reads one column from the first row that SELECT ... LIMIT 1 returns. There is no ORDER
        /// BY, so "first" is whichever row SQLite returns first.
        /// </summary>
        public T FetchSettingsFromFirstRow<T>(string tableName, string columnName)
        {
            // default(T) is returned after any failure, which is null for reference types and 0 or
            // false for value types. A stored zero and a failed read therefore look the same.
            T resultObj = default(T);
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    var sqlCommand = string.Format("SELECT * FROM {0} LIMIT 1", tableName);

                    command.CommandText = sqlCommand;

                    using (NavisWorksDataReader reader = command.ExecuteReader() as NavisWorksDataReader)
                    {
                        // The result of Read is not checked. If no row exists, the error from
                        // reading the column lands in the catch and the method returns default(T).
                        reader.Read();
                        var result = reader[columnName];
                        // This is an exact runtime type match, not an assignability test. Any
                        // other stored type goes through JSON: for T = List<string>, the text
                        // ["a","b"] deserializes into a two-item list, and for T = int, the text
                        // 42 becomes 42.
                        if (result.GetType() == typeof(T))
                        {
                            resultObj = (T)result;
                        }
                        else
                        {
                            resultObj = JsonConvert.DeserializeObject<T>(result.ToString());
                        }

                        reader.Close();
                    }
                    // The commit runs after the reader has been disposed by its using block.
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to read data from table, table was {0}", tableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }

            return resultObj;
        }

        /// <summary>
        /// This methods fetches the row id along with a generic typed object for every row for the requested table / column.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="tableName"></param>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public List<KeyValuePair<int, T>> FetchAllRows<T>(string tableName, string columnName)
        {
            List<KeyValuePair<int, T>> rowIdObjectPairList = new List<KeyValuePair<int, T>>();
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    var sqlCommand = string.Format("SELECT * FROM {0}", tableName);

                    command.CommandText = sqlCommand;

                    using (NavisWorksDataReader reader = command.ExecuteReader() as NavisWorksDataReader)
                    {
                        while (reader.Read())
                        {
                            var result = reader[columnName];
                            // Column 0 is read as an Int32. If that fails on any row, the loop
                            // stops, the catch logs the error, and the rows collected so far are
                            // still returned.
                            var rowId = reader.GetInt32(0);

                            if (result.GetType() == typeof(T))
                            {
                                rowIdObjectPairList.Add(new KeyValuePair<int, T>(rowId, (T)result));
                            }
                            else
                            {
                                // The column is read a second time through the indexer. It yields
                                // the same value as result, whose text is parsed as JSON into T.
                                rowIdObjectPairList.Add(new KeyValuePair<int, T>(rowId, JsonConvert.DeserializeObject<T>(reader[columnName].ToString())));
                            }
                        }

                        reader.Close();
                    }
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to read data from table, table was {0}", tableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }

            // The list may be partial after a mid-read failure, and empty if the table is missing
            // or the first row fails.
            return rowIdObjectPairList;

        }

        /// <summary>
        /// This method has been deprecated and exists only for migration of user data. <seealso cref="AreaDb"/>
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="fileName"></param>
        /// <param name="areaRectList"></param>
        [Obsolete("This method has been replaced by the AreaDb class. This remains only for migration of user data")]
        public void FetchAreaData(string tableName, string fileName, ref List<AreaRect> areaRectList)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (CheckIfExist(tableName))
                {
                    using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                    {
                        var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                        var sqlCommand = string.Format("SELECT * FROM '{0}'", tableName);

                        command.CommandText = sqlCommand;

                        var reader = command.ExecuteReader() as NavisWorksDataReader;

                        while (reader.Read())
                        {
                            var areaRect = new AreaRect();
                            areaRect.Name = reader["name"].ToString();
                            // world_point3d_list holds a JSON array that deserializes into a list
                            // of SimplePoint3D.
                            var pointList = JsonConvert.DeserializeObject<List<SimplePoint3D>>(reader["world_point3d_list"].ToString());
                            areaRect.World3DPointList = pointList;
                            areaRect.LevelFrom = reader["level_from"].ToString();
                            // This is an unboxing cast, so the stored value must come back as a
                            // boxed double. Any other type throws, which ends the loop and leaves
                            // the rows already added in the list.
                            areaRect.LevelFromElevation = (double)reader["level_from_elevation"];
                            areaRect.LevelTo = reader["level_to"].ToString();
                            areaRect.LevelToElevation = (double)reader["level_to_elevation"];
                            areaRect.GridSystem = reader["active_grid_system"].ToString();

                            // Rows are appended to the caller's list, which is never cleared or
                            // replaced, so repeated calls add duplicates.
                            areaRectList.Add(areaRect);
                        }

                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to read area data from table, table was {0}", tableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// Used to remove the old distill settings table, only used to migrate existing user data.
        /// </summary>
        [Obsolete("Do not use. Only used to migrate existing user data.")]
        public void RemoveOldDistillTable()
        {
            // This goes through DropTable, so a table that is already gone is skipped without an
            // error.
            DropTable(_distillSettingsTableName);
        }

        /// <summary>
        /// This method allows the end user to open the embedded database for a given document in "DB Browser for SQLite" 
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public static Process BrowseDocumentDatabase(Document doc)
        {
            string embeddedDatabasePath = GetEmbeddedDatabasePath(doc);

            if (string.IsNullOrEmpty(embeddedDatabasePath))
            {
                return null;
            }

            // open the embedded database for the specific document
            string ProgramLocation = @"C:\Program Files\DB Browser for SQLite\DB Browser for SQLite.exe";
            // Both paths are wrapped in double quotes so spaces in them survive as single
            // arguments. Nothing here catches a failure to start the program, so that error
            // reaches the caller.
            Process process = System.Diagnostics.Process.Start("\"" + ProgramLocation + "\"", "\"" + embeddedDatabasePath + "\"");
            return process;
        }

        /// <summary>
        ///  Used to fetch the Distill Settings data, used to migrate existing users data to new finder style.
        ///  This method has been deprecated and exists only for migration of user data. <seealso cref="DistillDb"/>
        /// </summary>
        /// <param name="clashTestViewModelList"></param>
        [Obsolete("This method has been replaced by DistillDb. Only used to migrate existing user data.")]
        public void FetchDistillSettingInfo(ref List<ClashTestSettings> clashTestViewModelList)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                // A return inside the try still runs the finally block, so undo is turned back on.
                if (!CheckIfExist(_distillSettingsTableName)) { return; }

                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    var sqlCommand = string.Format("SELECT * FROM {0}", _distillSettingsTableName);

                    command.CommandText = sqlCommand;

                    var reader = command.ExecuteReader() as NavisWorksDataReader;

                    while (reader.Read())
                    {
                        var testDataModel = new ClashTestSettings();
                        testDataModel.TestName = reader["test_name"].ToString();
                        // The column holds a JSON array of model names, which becomes a HashSet,
                        // so duplicate names collapse into one.
                        testDataModel.ModelNamesMostLikelyToMove = JsonConvert.DeserializeObject<HashSet<string>>(reader["model_names_mostlikely_to_move"].ToString());
                        // A NULL column's ToString gives an empty string, and int.Parse throws on
                        // that, so one missing number aborts the rest of the read.
                        testDataModel.MaxNumberUsed = int.Parse(reader["max_number_used"].ToString());
                        testDataModel.SliderSetting = int.Parse(reader["slider_setting"].ToString());
                        // Flag columns may hold 1 and 0 or True and False text. ToBool accepts
                        // both forms.
                        testDataModel.RegroupApproved = ToBool(reader["regroup_approved"].ToString());
                        testDataModel.RegroupReviewed = ToBool(reader["regroup_reviewed"].ToString());
                        testDataModel.RegroupNew = ToBool(reader["regroup_new"].ToString());
                        testDataModel.RegroupActive = ToBool(reader["regroup_active"].ToString());
                        testDataModel.InsertIntoNew = ToBool(reader["insert_into_new"].ToString());
                        testDataModel.InsertIntoActive = ToBool(reader["insert_into_active"].ToString());
                        testDataModel.InsertIntoReviewed = ToBool(reader["insert_into_reviewed"].ToString());
                        testDataModel.InsertIntoResolved = ToBool(reader["insert_into_resolved"].ToString());
                        testDataModel.InsertIntoApproved = ToBool(reader["insert_into_approved"].ToString());
                        clashTestViewModelList.Add(testDataModel);
                    }

                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to fetch distill setting info from table, table was {0}", _distillSettingsTableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }

        /// <summary>
        /// Used to remove the old settings table, don't use this, only used to migrate delete.
        /// </summary>
        [Obsolete("Do not use. Only used to migrate existing user data.")]
        public void RemoveOldSettingsTable()
        {
            DropTable(_settingsTableName);
        }

        /// <summary>
        /// This method has been deprecated and exists only for migration of user data. <seealso cref="SettingsDb"/>
        /// </summary>
        /// <returns></returns>
        [Obsolete("This method has been replaced by SettingsDb. Only used to migrate existing user data.")]
        public SettingsModel FetchSettingsModelInfo()
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                if (!CheckIfExist(_settingsTableName)) { return null; }
                var resultModel = new SettingsModel();
                using (var transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.Database.BeginTransaction(DatabaseChangedAction.Embedded))
                {
                    var command = transaction.Connection.CreateCommand() as NavisworksCommand;

                    var sqlCommand = string.Format("SELECT * FROM {0}", _settingsTableName);

                    command.CommandText = sqlCommand;

                    var reader = command.ExecuteReader() as NavisWorksDataReader;

                    // The same model object is overwritten for every row, so if the table has
                    // several rows, the last row's values win.
                    while (reader.Read())
                    {
                        resultModel.FederatedModelName = reader["federated_model_name"].ToString();
                        resultModel.FloorPlanDirection = reader["floor_plan_direction"].ToString();
                        resultModel.HeatMapIncludeNew = ToBool(reader["heat_map_include_new"].ToString());
                        resultModel.HeatMapIncludeActive = ToBool(reader["heat_map_include_active"].ToString());
                        resultModel.HeatMapIncludeReviewed = ToBool(reader["heat_map_include_reviewed"].ToString());
                        resultModel.HeatMapIncludeApproved = ToBool(reader["heat_map_include_approved"].ToString());
                        resultModel.HeatMapNumberOfHotSpots = int.Parse(reader["heat_map_number_of_hotspots"].ToString());
                        resultModel.DistillGlobalMaximum = int.Parse(reader["distill_global_maximum"].ToString());
                        resultModel.ExtractResolvedClashes = ToBool(reader["extract_resolved_clashes"].ToString());
                        resultModel.DistillInsertComment = ToBool(reader["distill_insert_comment"].ToString());
                        resultModel.SetNamesToPersist = JsonConvert.DeserializeObject<List<string>>(reader["set_names_to_persist"].ToString());
                        resultModel.PrependHotSpotNumbers = ToBool(reader["prepend_hotspot_numbers"].ToString());
                        resultModel.HeatMapCreateClashTests = ToBool(reader["heat_map_create_clash_tests"].ToString());
                        resultModel.HeatMapCreateViewpoint = ToBool(reader["heat_map_create_viewpoint"].ToString());
                        resultModel.DistillGroupNaming = reader["distill_group_naming"].ToString();
                        resultModel.HeatMapTestsToInclude = JsonConvert.DeserializeObject<HashSet<string>>(reader["heat_map_tests_to_include"].ToString());

                        // If we get an exception these are new properties migrated from the orginal Veldalin Clash Distill plugin for Navisworks
                        // So we will wrap this up in a try catch and allow the default values to be used for these properties
                        try
                        {
                            // These assignments run in order. If a later column is missing, the
                            // values already parsed are kept and the rest stay at their defaults.
                            resultModel.IsolateXExpansion = double.Parse(reader["isolate_x_expansion"].ToString());
                            resultModel.IsolateYExpansion = double.Parse(reader["isolate_y_expansion"].ToString());
                            resultModel.IsolateZExpansion = double.Parse(reader["isolate_z_expansion"].ToString());
                            resultModel.OrientOffset = double.Parse(reader["orient_offset"].ToString());
                        }
                        catch (Exception) { }

                    }

                    transaction.Commit();
                }

                return resultModel;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to fetch settings model from table, table was {0}", _settingsTableName);
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }

            // This is reached only after a caught exception.
            return new SettingsModel();
        }

        /// <summary>
        /// Accepts the 1 and 0 integer form first, then falls back to Convert.ToBoolean, which
        /// reads True and False in any letter case. Other text such as yes, or an empty string from
        /// a NULL column, throws FormatException to the caller.
        /// </summary>
        private bool ToBool(string boolish)
        {
            if (boolish == "1") { return true; }

            if (boolish == "0") { return false; }

            return Convert.ToBoolean(boolish);
        }

        #region Utils

        /// <summary>
        /// Doubling each single quote is how SQLite escapes a quote inside a '...' literal, for
        /// example it's becomes 'it''s'. A null input stays null, and string.Format writes null as
        /// empty text, so the column then receives ''.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null) { return null; }

            return value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the file path of the main database attached to the document's connection, or
        /// null when the connection is not open or reports no databases. There is no catch here, so
        /// any error reaches the caller.
        /// </summary>
        public static string GetEmbeddedDatabasePath(Document doc)
        {
            Autodesk.Navisworks.Api.Application.ActiveDocument.StartDisableUndo();
            try
            {
                // The connection belongs to the document's database value and is shared, so it
                // is left open here.
                NavisworksConnection navisworksConnection = doc.Database.Value;
                {
                    // The connection is only checked here, never opened, so a closed connection
                    // returns null instead of failing.
                    if (navisworksConnection.State != ConnectionState.Open) { return null; }

                    using (var cmd = new NavisworksCommand("PRAGMA database_list;", navisworksConnection))
                    using (var dr = cmd.ExecuteReader() as NavisWorksDataReader)
                    {
                        if (!dr.HasRows) { return null; }

                        dr.Read();
                        return dr.GetString(2);
                    }
                }
            }
            finally
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.EndDisableUndo();
            }
        }
        #endregion
    }
}
