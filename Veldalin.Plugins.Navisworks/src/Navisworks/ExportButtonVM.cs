/*
 * Opens the export page, prefilled with the Veldalin location of the current document. The button
 * is visible only while the ExportModels feature flag is on. Visibility is set from the flag at
 * construction and updated whenever a FeatureFlagChangedMessage for that flag arrives.
 */
using System;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class ExportButtonVM : MenuItemVM, CommunityToolkit.Mvvm.Messaging.IRecipient<FeatureFlagChangedMessage>
    {
        public ExportButtonVM()
        {
            IsVisible = PluginHost.FeatureFlags.IsExportModelsEnabled;
        }

        public override async Task ItemClick()
        {
            var page = new ExportPage();
            var fileUrl = await PluginHost.Document.GetVeldalinFileUrl();
            // The location comes from the first source that is available. The cloud cache entry
            // for the file url gives company, filename, folder and project. Next, the url itself
            // gives the same fields except the folder. Last, the recent project is used together
            // with the document's suggested file name.
            if (CloudDocumentCache.TryGetValue(fileUrl, out var info))
            {
                page.CompanyId = info.CompanyId;
                page.Filename = info.Filename;
                page.FolderId = info.ParentId;
                page.ProjectId = info.ProjectId;
            }
            else if (fileUrl != null)
            {
                page.CompanyId = fileUrl.CompanyId;
                page.Filename = fileUrl.Filename;
                page.ProjectId = fileUrl.ProjectId;
            }
            else
            {
                page.CompanyId = PluginHost.RecentProject.CompanyId;
                page.Filename = Autodesk.Navisworks.Api.Application.MainDocument.SuggestedFileName;
                page.FolderId = PluginHost.RecentProject.ParentId;
                page.ProjectId = PluginHost.RecentProject.ProjectId;
            }
            UIManager.ShowDialog(page);
        }

        public void Receive(FeatureFlagChangedMessage message)
        {
            // Messages for any other flag are ignored.
            if (message.Flag == FeatureFlag.ExportModels)
            {
                IsVisible = message.Value;
            }
        }
    }
}
