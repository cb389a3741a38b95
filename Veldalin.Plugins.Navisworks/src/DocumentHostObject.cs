using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Veldalin.Plugins
{
    /// <summary>
    /// JavaScript shim object to work with the current document.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class DocumentHostObject : BaseHostObject, IDisposable, IRecipient<DocumentsChangedMessage>
    {
        /// <summary>
        /// Registers for DocumentsChangedMessage so that script can react to document list changes.
        /// </summary>
        public DocumentHostObject()
        {
            PluginHost.Messenger.RegisterAll(this);
        }

        /// <summary>
        /// Get a value indicating if updates are available and apply that
        /// to the plugin state.
        /// </summary>
        public bool UpdatesAvailable
        {
            get => PluginHost.Document.UpdatesAvailable;
            set => PluginHost.Document.UpdatesAvailable = value;
        }

        /// <summary>
        /// Append Cloud Documents to an existing model.
        /// </summary>
        /// <param name="documentsJson">JSON array of Cloud Documents to append.</param>
        public async Task AppendDocuments(string documentsJson)
        {
            try
            {
                var documents = JsonConvert.DeserializeObject<CloudDocument[]>(documentsJson);
                await PluginHost.Document.AppendFiles(documents);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex, documentsJson);
            }
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            PluginHost.Messenger.UnregisterAll(this);
            UnsubscribeAll();
        }

        /// <summary>
        /// Export the current model to Veldalin.
        /// </summary>
        /// <param name="companyId">Company Id to save the exported document.</param>
        /// <param name="projectId">Project Id to save the exported document.</param>
        /// <param name="parentId">Parent Id to save the exported document.</param>
        /// <param name="parentType">Parent type to save the exported document.</param>
        /// <param name="filename">Name of file to save the export.</param>
        /// <param name="settingsJson">JSON settings to use when exporting the file for the selected extension.</param>
        public async Task ExportDocument(long companyId,
                                         long projectId,
                                         long parentId,
                                         string parentType,
                                         string filename,
                                         string settingsJson)
        {
            try
            {
                // parentType must match a FileParentType name exactly, because this TryParse
                // overload is case-sensitive. Numeric strings also parse, since Enum.TryParse
                // accepts them. When parsing fails, nothing is exported and only a warning is
                // logged.
                if (!Enum.TryParse(parentType, out FileParentType fileParentType))
                {
                    PluginHost.Log.Warn("Invalid parent type", parentType);
                    return;
                }

                // A null or empty settingsJson yields null settings, which are passed on to
                // ExportFile as they are.
                var settings = JsonConvert.DeserializeObject<SaveSettings>(settingsJson);
                await PluginHost.Document.ExportFile(companyId,
                                                     projectId,
                                                     parentId,
                                                     fileParentType,
                                                     filename,
                                                     settings);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex,
                    companyId,
                    projectId,
                    parentId,
                    parentType,
                    filename,
                    settingsJson);
            }
        }

        /// <summary>
        /// Get the save settings for the current model.
        /// </summary>
        /// <returns>JSON serialized object.</returns>
        public async Task<string> GetSettings()
        {
            try
            {
                return JsonConvert.SerializeObject(await PluginHost.Document.GetSettings());
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Get a list of documents associated with the current model.
        /// </summary>
        /// <returns>JSON array of Veldalin documents.</returns>
        public async Task<string> ListDocuments()
        {
            try
            {
                return JsonConvert.SerializeObject(await PluginHost.Document.ListFiles());
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Open a Cloud Document.
        /// </summary>
        /// <param name="documentJson">Cloud Document as a DTO.</param>
        public async Task OpenDocument(string documentJson)
        {
            try
            {
                var document = JsonConvert.DeserializeObject<CloudDocument>(documentJson);
                await PluginHost.Document.OpenFile(document);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex, documentJson);
            }
        }

        /// <summary>
        /// Publishes without a payload; script calls ListDocuments to fetch the new list.
        /// </summary>
        public void Receive(DocumentsChangedMessage message)
        {
            Publish("documentsChanged");
        }

        /// <summary>
        /// Refresh the Cloud Documents associated with the current model.
        /// </summary>
        /// <param name="documentsJson">JSON array of Cloud Documents.</param>
        public async Task RefreshDocuments(string documentsJson)
        {
            try
            {
                var documents = JsonConvert.DeserializeObject<CloudDocument[]>(documentsJson);
                await PluginHost.Document.RefreshFiles(documents);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex, documentsJson);
            }
        }

        /// <summary>
        /// Save the current model as a Cloud Document.
        /// </summary>
        /// <param name="companyId">Company Id to save the Cloud Document.</param>
        /// <param name="projectId">Project Id to save the Cloud Document.</param>
        /// <param name="parentId">Parent Id to save the Cloud Document.</param>
        /// <param name="parentType">Parent type to save the Cloud Document.</param>
        /// <param name="filename">Name of file to save.</param>
        /// <param name="settingsJson">JSON settings to use when saving the file.</param>
        public async Task SaveDocument(long companyId,
                                       long projectId,
                                       long parentId,
                                       string parentType,
                                       string filename,
                                       string settingsJson)
        {
            try
            {
                // Same parsing rule as ExportDocument: the name must match exactly or be numeric,
                // otherwise the save is skipped and a warning is logged.
                if (!Enum.TryParse(parentType, out FileParentType fileParentType))
                {
                    PluginHost.Log.Warn("Invalid parent type", parentType);
                    return;
                }

                var settings = JsonConvert.DeserializeObject<SaveSettings>(settingsJson);
                await PluginHost.Document.SaveFile(companyId,
                                                   projectId,
                                                   parentId,
                                                   fileParentType,
                                                   filename,
                                                   settings);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex,
                    companyId,
                    projectId,
                    parentId,
                    parentType,
                    filename,
                    settingsJson);
            }
        }

        /// <summary>
        /// Save the current document locally.
        /// </summary>
        public async Task SaveLocal()
        {
            await PluginHost.Document.SaveLocal();
        }
    }
}
