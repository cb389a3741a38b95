/*
 * Save button that either opens the save page or saves straight back to Veldalin. The enabled
 * rule, and its refresh on DocumentsChangedMessage, match the Save As button. A click first
 * resolves the document's Veldalin url and the login state, then takes one of three paths
 * depending on local files and login.
 */
using System.Threading.Tasks;
using System.Windows;

using Veldalin.Plugins.Navisworks;

namespace Veldalin.Plugins.Navisworks
{
    public class SaveButtonVM : MenuItemVM, CommunityToolkit.Mvvm.Messaging.IRecipient<DocumentsChangedMessage>
    {
        public SaveButtonVM()
        {
            UpdateIsEnabled();
        }

        public override async Task ItemClick()
        {
            var fileUrl = await PluginHost.Document.GetVeldalinFileUrl();
            // EnsureLoggedIn is awaited even when the save-page path is taken, where its result
            // goes unused.
            var isLoggedIn = await PluginHost.EnsureLoggedIn();
            var hasLocalFiles = Autodesk.Navisworks.Api.Application.MainDocument.HasLocalFiles();

            // A document with local files always goes through the save page, prefilled in the same
            // fallback order as Save As.
            if (hasLocalFiles)
            {
                var page = new SavePage();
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
            else if (!isLoggedIn)
            {
                MessageBox.Show(Resources.Strings.LoginRequiredForSaveText, Resources.Strings.LoginRequiredForSaveTitle, MessageBoxButton.OK, MessageBoxImage.Stop);
            }
            else if (fileUrl != null)
            {
                await PluginHost.Document.SaveFile(fileUrl.CompanyId, fileUrl.ProjectId, fileUrl.FileId, FileParentType.File, fileUrl.Filename);
            }
        }

        public void Receive(DocumentsChangedMessage message)
        {
            UpdateIsEnabled();
        }

        private void UpdateIsEnabled()
        {
            IsEnabled = !Autodesk.Navisworks.Api.Application.Bim360.HasAnyBim360ModelOpen
                && Autodesk.Navisworks.Api.Application.MainDocument.IsFederatedModel();
        }
    }
}
