using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    /// <summary>
    /// Provides methods which allow Navisworks to obtain models served by the Veldalin file server
    /// and load them natively within the Navisworks application. 
    /// </summary>
    [Plugin("Veldalin.Plugins.Navisworks.VeldalinFileProtocol", "PRCR")]
    public class VeldalinFileProtocol : FileProtocolPlugin
    {
        /// <summary>
        /// Only links whose scheme is "veldalin" are routed to this plugin by Navisworks.
        /// </summary>
        private static readonly string[] _schemesList = { "veldalin" };

        #region FileProtocolPlugin implementation

        /// <inheritdoc />
        public override bool IsRemote => true;

        /// <inheritdoc />
        public override IEnumerable<string> SupportedSchemes => _schemesList;

        /// <inheritdoc />
        public override bool SupportsDirectOpen => false;

        /// <inheritdoc />
        public override bool SupportsGetPut => true;

        /// <inheritdoc />
        public override bool SupportsOwnCache => false;

        /// <inheritdoc />
        public override bool GetFile(Uri uri, string localPath, Progress progress)
        {
            // Every failure is logged and reported as false so Navisworks treats the file as
            // unavailable instead of surfacing an exception.
            try
            {
                // Fetching is allowed here because opening a link may be the first time this
                // document has been seen.
                if (TryGetCloudDocument(uri, true, out CloudDocument document))
                {
                    // A document with no cache path is downloaded from the server, while one
                    // converted earlier is copied from its local cache file.
                    return string.IsNullOrWhiteSpace(document.CachePath) ? TryGetCloudFile(document, localPath) : TryGetLocalFile(document, localPath);
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            return false;
        }

        /// <inheritdoc />
        public override bool GetFileInfo(Uri uri, FileMetadata info)
        {
            try
            {
                // Resolving first matters because a converted document only gets its cache path
                // and size once the conversion has run.
                if (TryGetCloudDocument(uri, true, out CloudDocument document) && TryResolveAndCacheFile(document))
                {
                    info.ModificationTime = document.LastModified;
                    info.RevisionId = $"{document.RevisionNumber}";
                    // The size is copied straight into an unsigned field, so a negative size would
                    // wrap to a huge value instead of failing.
                    info.Size = (ulong)document.Size;
                    return true;
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            return false;
        }

        /// <inheritdoc />
        public override bool GetFileToCache(Uri uri, Progress progress, out string cachePath)
        {
            // Getting files always goes through GetFile into a path Navisworks chooses, because
            // SupportsOwnCache is false.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override FileProtocolHandle OpenFile(Uri uri, FileProtocolOpenMode mode)
        {
            // Direct open is never used, since SupportsDirectOpen is false.
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override bool PutFile(string localPath, Uri uri, Progress progress)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public override bool TryGetDisplayName(Uri uri, out string displayName)
        {
            try
            {                
                // No fetch here, so naming a link never triggers a network call; only documents
                // already in the cache give their display name.
                if (TryGetCloudDocument(uri, false, out CloudDocument document))
                {
                    displayName = document.DisplayName;
                    return true;
                }

                // Demand load the document info and the display name is the filename component of the Url
                if (VeldalinFileUrl.TryCreate(uri, out VeldalinFileUrl veldalinUrl))
                {
                    // If the document is not cached yet, the filename parsed from the link is used
                    // instead.
                    displayName = veldalinUrl.Filename;
                    return true;
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            displayName = null;
            return false;
        }

        /// <inheritdoc />
        public override bool TryGetMRUPath(Uri logicalUri, out string mruPath)
        {
            // The logical link is stored as is, so reopening from the recent files list goes back
            // through this protocol.
            mruPath = logicalUri.ToString();
            return true;
        }

        /// <inheritdoc />
        public override bool TryGetPhysicalPath(Uri logicalUri, out string physicalPath)
        {
            physicalPath = logicalUri.ToString();
            return true;
        }

        /// <inheritdoc />
        public override bool TryGetVerboseDisplayName(Uri uri, out string displayName)
        {
            try
            {                
                if (TryGetCloudDocument(uri, false, out CloudDocument document))
                {
                    displayName = document.Filename;
                    return true;
                }

                // Demand load the document info and the display name is the filename component of the Url
                if (VeldalinFileUrl.TryCreate(uri, out VeldalinFileUrl veldalinUrl))
                {
                    displayName = veldalinUrl.Filename;
                    return true;
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }

            displayName = null;
            return false;
        }

        /// <inheritdoc />
        public override bool TryResolveAbsolute(string originalParent, string originalChild, string resolvedParent, out string resolvedChild)
        {
            // Relative and absolute references are never resolved, so child references inside a
            // model are not followed through this scheme.
            resolvedChild = null;
            return false;
        }

        /// <inheritdoc />
        public override bool TryResolveRelative(string resolvedParent, string relativeChild, out string resolvedChild)
        {
            resolvedChild = null;
            return false;
        }

        #endregion

        #region Helper methods

        /// <summary>
        /// Attempts to create a cache file from a Revit native file using the Navisworks converter
        /// </summary>
        private static bool TryCreateCacheFile(string filePath, out string cachePath)
        {
            try
            {
                // ProgressStoppedMessage in the finally block always pairs with this message, even
                // on early return or failure.
                PluginHost.Messenger.Send(new ProgressStartedMessage());

                // The cache path sits next to the source with an .nwc extension, e.g. C:\m\a.rvt
                // gives C:\m\a.nwc.
                cachePath = Path.ChangeExtension(filePath, ".nwc");
                if (File.Exists(cachePath))
                {
                    // An existing cache file is reused without checking whether it is older than
                    // the source.
                    return true;
                }

                bool result = Application.MainDocument.State.CreateCache(filePath, ApplicationProgressHandler.Instance.Progress);

                // Some Revit models have a bug where the main Revit file extension is named RVT, but equivalent NWC extension is not
                // If that happens, take the NWC file in the same folder and rename it to the expected cache path

                if (result)
                {
                    // Conversion can succeed but leave the cache under another name, so the rename
                    // step decides the final result.
                    return TryFixMisnamedCacheFile(cachePath);
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            finally
            {
                PluginHost.Messenger.Send(new ProgressStoppedMessage());
            }

            cachePath = null;
            return false;
        }

        /// <summary>
        /// Tries to fix the incorrect naming of cached files
        /// </summary>
        private static bool TryFixMisnamedCacheFile(string cachePath)
        {
            try
            {
                if (!File.Exists(cachePath))
                {
                    // Picks the first .nwc in the folder whose name starts with this model's name;
                    // with none, the null source throws and false is returned.
                    File.Move(Directory.GetFiles(Path.GetDirectoryName(cachePath), Path.GetFileNameWithoutExtension(cachePath) + ".*nwc").FirstOrDefault(), cachePath);
                }
                return true;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            return false;
        }

        /// <summary>
        /// Attempts to get the CloudDocument from the cache, or from file server if specificed
        /// </summary>
        private static bool TryGetCloudDocument(Uri uri, bool fetchIfNotCached, out CloudDocument document)
        {
            string documentKey = uri.ToString();
            // The key is the full link text, so two links that differ only in formatting become
            // separate entries.
            if (CloudDocumentCache.TryGetValue(documentKey, out document))
            {
                return true;
            }

            if (fetchIfNotCached && VeldalinFileUrl.TryCreate(uri, out VeldalinFileUrl url))
            {
                // Source the document from the cloud
                document = Task.Run(() => PluginHost.Api.GetCloudDocument(url.CompanyId, url.ProjectId, url.FileId)).GetAwaiter().GetResult();

                if (document is null) return false;

                // Add to the file cache
                document = CloudDocumentCache.AddOrUpdate(documentKey, document);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Attempts to download a file from cloud to local path
        /// </summary>
        private static bool TryGetCloudFile(CloudDocument document, string localPath)
        {
            // Download the file from the Veldalin file server locally
            try
            {
                // There is no catch, so a failed download propagates to GetFile, where it is
                // logged and turned into false.
                PluginHost.Messenger.Send(new ProgressStartedMessage()
                {
                    FileName = document.Filename,
                    Message = string.Format(CultureInfo.CurrentCulture, Strings.DownloadingFile, document.Filename)
                });

                using (WebClient client = new WebClient())
                {
                    // Add the Veldalin bearer token to the request
                    string accessToken = PluginHost.Api.GetAccessToken();
                    // The download needs the current access token; a fresh token is requested for
                    // each download.
                    client.Headers.Add(HttpRequestHeader.Authorization, $"Bearer {accessToken}");

                    client.DownloadFile(document.DownloadUrl, localPath);
                }
            }
            finally
            {
                PluginHost.Messenger.Send(new ProgressStoppedMessage());
            }
            return true;
        }

        /// <summary>
        /// Tries to get the file from a locally cached file
        /// </summary>
        private static bool TryGetLocalFile(CloudDocument document, string localPath)
        {
            try
            {
                PluginHost.Messenger.Send(new ProgressStartedMessage()
                {
                    FileName = document.Filename,
                    Message = string.Format(CultureInfo.CurrentCulture, Strings.DownloadingFile, document.Filename)
                });
                // Existing files at the local path are overwritten, so a repeat open replaces the
                // earlier copy.
                File.Copy(document.CachePath, localPath, true);
            }
            finally
            {
                PluginHost.Messenger.Send(new ProgressStoppedMessage());
            }
            return true;
        }

        /// <summary>
        /// Tries to resolve a child file and generate a local copy
        /// </summary>
        private static bool TryResolveAndCacheFile(CloudDocument document)
        {
            // Only uncached documents whose stored URL does not already end in the filename need
            // converting; the rest are used as is.
            if (string.IsNullOrWhiteSpace(document.CachePath) && !document.FileUrl.EndsWith(document.Filename, StringComparison.OrdinalIgnoreCase))
            {
                // Determine if a 3D file format requires an NWD to be resolved
                // i.e. a non-native Navisworks file

                string resolvedDocumentUrl = Path.ChangeExtension(document.FileUrl, document.FileExtension);
                using (FileReferenceResolver resolver = new FileReferenceResolver())
                {
                    if (!TryCreateCacheFile(resolver.Resolve(resolvedDocumentUrl, true).FileNameToOpen, out string cacheFilePath))
                    {
                        return false;
                    }

                    document.CachePath = cacheFilePath;
                    // The reported size becomes that of the converted cache file, not the server
                    // original.
                    document.Size = new FileInfo(cacheFilePath).Length;
                    // This entry is keyed by FileUrl, while TryGetCloudDocument keys by the link
                    // text, so the two keys only match when they are equal.
                    CloudDocumentCache.AddOrUpdate(document.FileUrl, document);
                }
            }
            return true;
        }
        #endregion
    }
}
