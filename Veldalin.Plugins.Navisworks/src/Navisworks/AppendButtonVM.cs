/*
 * Menu button that opens the append dialog for the most recent project. It stays disabled while
 * any BIM 360 model is open. Enablement is computed once when the object is built and again each
 * time Receive is handed a DocumentsChangedMessage.
 */
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Navisworks
{
    public class AppendButtonVM : MenuItemVM, IRecipient<DocumentsChangedMessage>
    {
        public AppendButtonVM()
        {
            IsEnabled = !Application.Bim360.HasAnyBim360ModelOpen;
        }

        public override Task ItemClick()
        {
            // The dialog gets the recent project's company id, parent id and project id; ParentId
            // becomes the dialog's FolderId.
            UIManager.ShowDialog(
                new AppendPage()
                {
                    CompanyId = PluginHost.RecentProject.CompanyId,
                    FolderId = PluginHost.RecentProject.ParentId,
                    ProjectId = PluginHost.RecentProject.ProjectId
                });
            return Task.CompletedTask;
        }

        /// <summary>
        /// Disable append button if a cloud model is the Current Document
        /// </summary>
        /// <param name="message"></param>
        public void Receive(DocumentsChangedMessage message)
        {
            IsEnabled = !Application.Bim360.HasAnyBim360ModelOpen;
        }
    }
}
