using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Gui.Command;
using Veldalin.Plugins.Resources;
using System;
using System.IO;
using System.Linq;
using CommunityToolkit.Diagnostics;

namespace Veldalin.Plugins.Navisworks
{
    internal static class DocumentExtensions
    {
        /// <summary>
        /// Reset the view to the Home Viewpoint
        /// </summary>
        /// <param name="document"></param>
        public static void NavToHomeView(this Document document)
        {
            // Errors are logged and swallowed, so a failed reset leaves the current view
            // unchanged.
            try
            {
                if (document?.HomeView != null)
                {
                    document.CurrentViewpoint.CopyFrom(document.HomeView);
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
        }

        /// <summary>
        /// Export an active Document to a DWF at the specified location
        /// See: https://help.autodesk.com/view/NAV/2018/ENU/?guid=NAV_Export_API_DWF_PROGRAMMATICALLY_html
        /// </summary>
        /// <param name="document">The Document to export as a DWF</param>
        /// <param name="exportPath">The full path of the exported file</param>
        /// <returns>Success if the file was written, otherwise Error</returns>
        public static SaveResult ExportDWF(this Document document, string exportPath)
        {
            // The export runs on the UI dispatcher because the Navisworks API is used from that
            // thread.
            return UIManager.Dispatcher.SafeInvoke(() =>
            {
                try
                {
                    document.ExportAsDwf(exportPath);
                    // The export call is not trusted on its own; success also needs the file to
                    // exist on disk afterwards.
                    if (File.Exists(exportPath))
                    {
                        return SaveResult.Success;
                    }
                }
                catch (Exception e)
                {
                    PluginHost.Log.Error(e);
                }

                return SaveResult.Error;
            });
        }

        /// <summary>
        /// Export an active Document to a new location as an NWD
        /// See: https://knowledge.autodesk.com/support/navisworks/learn-explore/caas/sfdcarticles/sfdcarticles/FR/Exporting-from-Navisworks-to-a-NWD-format-via-API.html
        /// </summary>
        /// <param name="document">The Document to export as an NWD</param>
        /// <param name="exportPath">The full path of the exported file</param>
        /// <returns>Success if the file was written, otherwise Error</returns>
        public static SaveResult ExportNWD(this Document document, string exportPath)
        {
            return UIManager.Dispatcher.SafeInvoke(() =>
            {
                try
                {
                    // Property export is kept and external references are embedded so the NWD
                    // stands alone.
                    using (var exportOptions = new NwdExportOptions {PreventObjectPropertyExport = false, EmbedXrefs = true})
                    {
                        using (var publishProperties = new PublishProperties
                        {
                            AllowResave = true, EmbedDatabaseProperties = false, PublishDate = DateTime.Now
                        })
                        {
                            // Both the publish result and the presence of the file must hold
                            // before Success is returned.
                            if (document.TryPublishFile(exportPath, exportOptions, publishProperties) && File.Exists(exportPath))
                            {
                                return SaveResult.Success;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    PluginHost.Log.Error(e);
                }

                return SaveResult.Error;
            });
        }

        public static VeldalinFileUrl GetVeldalinFileUrl(this Document document)
        {
            try
            {
                // Returns null, not an exception, when the file name is not a Veldalin URL or
                // parsing throws.
                return VeldalinFileUrl.TryCreate(document.FileName, out var veldalinUrl) ? veldalinUrl : null;
            }
            catch (Exception e)
            {
                PluginHost.Log.Debug(e);
            }

            return null;
        }

        /// <summary>
        /// Checks to see if the Document has any loaded Models.
        /// If it's Empty... it's empty, right?
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static bool HasContent(this Document document)
        {
            return document.Models.Count > 0;
        }

        /// <summary>
        /// Check to see if any locally-source Models are loaded
        /// </summary>
        public static bool HasLocalFiles(this Document document)
        {
            // A cloud document counts as having local files only if some loaded model is not a
            // Veldalin file; any non-cloud document always counts.
            if (VeldalinFileUrl.IsVeldalinUrl(document.FileName))
            {
                return document.Models.Any(m => !m.IsVeldalinFile());
            }
            return true;
        }

        /// <summary>
        /// Checks to see if the supplied Document is Federated or not
        /// </summary>
        /// <param name="document"></param>
        /// <returns></returns>
        public static bool IsFederatedModel(this Document document)
        {
            // A single model is federated only when the document's own file differs from that
            // model's file.
            if (document.Models.Count == 0) return false;
            if (document.Models.Count > 1) return true;
            return document.FileName != document.Models[0].FileName;
        }

        /// <summary>
        /// Saves the document to the supplied path.
        /// Returns the result of the save
        /// </summary>
        /// <param name="document"></param>
        /// <param name="savePath"></param>
        /// <returns></returns>
        public static SaveResult SaveNWF(this Document document, string savePath)
        {
            return UIManager.Dispatcher.SafeInvoke(() =>
            {
                try
                {
                    // The document is saved in the file version it already has, not the newest
                    // format.
                    var version = document.FileVersion;
                    if (document.TrySaveFile(savePath, version) && File.Exists(savePath))
                    {
                        // The saved path is taken off the recent files list after a successful
                        // save.
                        MRUList.Instance.Remove(savePath);
                        return SaveResult.Success;
                    }
                }
                catch (Exception e)
                {
                    PluginHost.Log.Error(e);
                }

                return SaveResult.Error;
            });
        }

        /// <summary>
        /// Uses the cached cloud document, then the local file, and otherwise only the file name.
        /// The source id is read from the active document, not from this one.
        /// </summary>
        public static BimDocument ToBimDocument(this Document document)
        {
            var sourceId = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;

            if (VeldalinFileUrl.IsVeldalinUrl(document.FileName))
            {
                if (CloudDocumentCache.TryGetValue(document.FileName, out var cloudDocument))
                {
                    return new BimDocument(cloudDocument, sourceId);
                }
            }
            else if (File.Exists(document.FileName))
            {
                return new BimDocument(new FileInfo(document.FileName), sourceId);
            }

            return new BimDocument(document.FileName, sourceId);
        }
    }
}
