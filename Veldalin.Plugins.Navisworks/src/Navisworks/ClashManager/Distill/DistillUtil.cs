using System.Collections.Generic;
using System.Linq;
using System.IO;

using clashprog = Autodesk.Navisworks.Internal.ComApi;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.ComApi;
using Autodesk.Navisworks.Api.Plugins;
using Application = Autodesk.Navisworks.Api.Application;
using System.Windows.Forms;
using Veldalin.Plugins.Navisworks.ClashManager.Database;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    public static class DistillUtil
    {
        public static List<DistillSettings> GetAllSavedDistillModels(string settingsFilePath)
        {
            return FileUtils.LoadAndDeserializeXMLFile<List<DistillSettings>>(settingsFilePath);
        }
        /// <summary>
        /// Saves the distillation model to the settings file
        /// </summary>
        /// <param name="distillModel">The distillation model to save. Nothing happens if this value is null</param>
        /// <returns>Whether the model was successfully saved. Will still return true if the file does not exist, it'll just create a new file.</returns>
        public static bool SaveModelToDatabase(string settingsFilePath, DistillSettings distillModel)
        {
            if (distillModel == null)
            {
                return false;
            }
            else if (string.IsNullOrWhiteSpace(distillModel.FederatedModelName))
            {
                // A model with no file name has no key to store under, so the user is told and
                // nothing is written.
                MessageBox.Show("You have not yet saved this model. Distill settings will not be remembered", "Unsaved Model", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }

            List<DistillSettings> distillModels = GetAllSavedDistillModels(settingsFilePath);

            // Models match by file name only, so the same name in different folders shares one
            // entry.
            int indexOfFirstApplicableModel = distillModels.FindIndex(x => Path.GetFileName(x.FederatedModelName) == Path.GetFileName(distillModel.FederatedModelName));
            int indexOfLastApplicableModel = distillModels.FindLastIndex(x => Path.GetFileName(x.FederatedModelName) == Path.GetFileName(distillModel.FederatedModelName));

            if (indexOfFirstApplicableModel != -1)
            {
                distillModels[indexOfFirstApplicableModel] = distillModel;
            }
            else
            {
                distillModels.Add(distillModel);
            }

            // When first and last differ there were at least two matches; the first was
            // overwritten, so the last is dropped. Only one extra is removed per save, so three or
            // more duplicates leave some behind.
            if (indexOfLastApplicableModel != indexOfFirstApplicableModel)
            {
                distillModels.RemoveAt(indexOfLastApplicableModel); //just in case there were duplicates somehow this'll fix it.
            }

            return FileUtils.SerializeAndSaveToXMLFile(distillModels, settingsFilePath);
        }
        /// <summary>
        /// Gets a specific DistillModel from the settings file
        /// </summary>
        /// <returns>The DistillModel with the name of the current active document, a default DistillModel with the active document having the name of the current acitve document.</returns>
        public static DistillSettings GetModelForActiveDocument(string settingsFilePath)
        {
            // Only the file name is compared, so a saved entry from another folder with the same
            // name is reused.
            string activeFileName = Path.GetFileName(Application.ActiveDocument.FileName);
            
            DistillSettings model = GetAllSavedDistillModels(settingsFilePath).FirstOrDefault(x => Path.GetFileName(x.FederatedModelName) == activeFileName);

            if (model == null)
            {
                model = new DistillSettings();
            }
            // The name is overwritten even on a found entry, so a later save stores the active
            // file name rather than the stored path.
            model.FederatedModelName = activeFileName;

            return model;
        }

        /// <summary>
        /// Tests with no stored settings get a fresh default that is not added to distillModel, so
        /// changes to it are lost unless the caller adds it.
        /// </summary>
        public static DistillSettings.ClashTestSettings GetClashTestSetting(string clashTestName, DistillSettings distillModel)
        {
            int indexOfIndividualTestSettings = distillModel.GetIndexOfTest(clashTestName);

            if (indexOfIndividualTestSettings == -1)
            {
                return new DistillSettings.ClashTestSettings(clashTestName);
            }
            else
            {
                return distillModel.TestSettings[indexOfIndividualTestSettings];
            }
        }

        /// <summary>
        /// Reads the distill settings of the active document from the Navisworks Database
        /// </summary>
        public static DistillSettings GetDistillSettingsFromNavisworkDatabase()
        {
            string activeFileName = Path.GetFileName(Application.ActiveDocument.FileName);

            NavisworksDb navisDb = new NavisworksDb();
            DistillSettings distillSettings = new DistillSettings();

            DistillDb distillDb = new DistillDb();
            // An empty table triggers a one-off copy from the old table before that table is
            // removed below, so the old data is read first.
            var keyValuePairClashSettings = distillDb.ReadAll(false);

            // If table was empty, populate it (this will only work for a partially upgraded plugin, which means it won't kill the plugin)
            if (keyValuePairClashSettings.Length == 0)
            {
                List<DistillSettings.ClashTestSettings> clashSettings = new List<DistillSettings.ClashTestSettings>();
                navisDb.FetchDistillSettingInfo(ref clashSettings);
                // ReplaceAll is skipped for an empty list, so an empty old table leaves the new
                // one empty and the second read returns nothing.
                if (clashSettings.Any())
                    distillDb.ReplaceAll(clashSettings.ToArray());
                keyValuePairClashSettings = distillDb.ReadAll(false);
            }
            
            // The old table is removed on every read, not only after a copy.
            navisDb.RemoveOldDistillTable();

            distillSettings.TestSettings = keyValuePairClashSettings.Select(x => x.Value).ToList();
            distillSettings.FederatedModelName = activeFileName;

            return distillSettings;
        }

        public static bool SaveDistillSettingsToNavisworksDatabase(DistillSettings distillModel)
        {
            DistillDb distillDatabase = new DistillDb();
            return distillDatabase.ReplaceAll(distillModel.TestSettings.ToArray());
        }

        /// <summary>
        /// Moves this document's entry from the shared XML file into the document's own store, then
        /// rewrites or deletes the file.
        /// </summary>
        public static void MigrationModelSelectionsXML()
        {
            string modelSelectionsPath = Path.Combine(PluginHost.SherlockCommonAppData, "ModelSelections.xml");

            if (!File.Exists(modelSelectionsPath))
                return;

            // There's a file, load it up and check for last settings applied to the current model
            string activeFileName = Path.GetFileName(Application.ActiveDocument.FileName);
            List<DistillSettings> distillModel = GetAllSavedDistillModels(modelSelectionsPath);
            // FindIndex returns the first match, so with duplicates only the first is migrated and
            // the rest stay in the file.
            int indexOfLastApplicableModel = distillModel.FindIndex(x => Path.GetFileName(x.FederatedModelName) == Path.GetFileName(activeFileName));
            if (indexOfLastApplicableModel != -1)
            {
                // Save it if it exists
                SaveDistillSettingsToNavisworksDatabase(distillModel[indexOfLastApplicableModel]);

                // Clean up any entries for the migrated model settings
                distillModel.RemoveAt(indexOfLastApplicableModel);
                FileUtils.SerializeAndSaveToXMLFile(distillModel, modelSelectionsPath);
            }

            // Delete the old xml file if there's no more model settings in it
            if (distillModel.Count == 0)
            {
                // Runs also when nothing matched and the file already held an empty list.
                File.Delete(modelSelectionsPath);
                return;
            }
        }
    }
}
