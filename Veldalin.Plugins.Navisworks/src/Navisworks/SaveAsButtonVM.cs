/*
 * Opens the save page, prefilled with the document's Veldalin location. The button is enabled only
 * when no BIM 360 model is open and the main document is a federated model. That state is computed
 * at construction and again on every DocumentsChangedMessage.
 */
using System;
using System.Threading.Tasks;

using Veldalin.Plugins.Navisworks;

namespace Veldalin.Plugins.Navisworks
{
    public class SaveAsButtonVM : MenuItemVM, CommunityToolkit.Mvvm.Messaging.IRecipient<DocumentsChangedMessage>
    {
        public SaveAsButtonVM()
        {
            UpdateIsEnabled();
        }

        public override async Task ItemClick()
        {
            var page = new SavePage();
            var fileUrl = await PluginHost.Document.GetVeldalinFileUrl();
            // Uses the same fallback order as the export button. Cached cloud info comes first,
            // then the file url without a folder, then the recent project with the suggested file
            // name.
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

        public void Receive(DocumentsChangedMessage message)
        {
            UpdateIsEnabled();
        }

        private void UpdateIsEnabled()
        {
            // Both conditions are read from the live Navisworks application. The value is
            // refreshed only when constructed or when a documents message arrives.
            IsEnabled = !Autodesk.Navisworks.Api.Application.Bim360.HasAnyBim360ModelOpen
                && Autodesk.Navisworks.Api.Application.MainDocument.IsFederatedModel();
        }
    }
}
