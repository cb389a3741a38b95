using Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;
using System.Threading.Tasks;
using System.Windows;
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins.Navisworks
{
    public class SyncIssueChangesButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            // Waits synchronously on the login check, blocking the UI thread until it finishes.
            var isLoggedIn = PluginHost.Api.IsAuthenticated().GetAwaiter().GetResult();
            if (!isLoggedIn)
            {
                MessageBox.Show("You must be logged in to Veldalin to create an issue.", "Not logged in", MessageBoxButton.OK, MessageBoxImage.Information);
                return Task.CompletedTask;
            }

            // An id of 0 means the file is not linked to a Veldalin project.
            if (PluginHost.CurrentModelBIMFileId == 0)
            {
                MessageBox.Show("Please use the Settings button in the Veldalin tab to link this file to a Veldalin project and try again.", "File is not linked to Veldalin", MessageBoxButton.OK, MessageBoxImage.Information);
                return Task.CompletedTask;
            }

            var syncIssuesDialog = new SyncIssuesDialog();

            syncIssuesDialog.ShowDialog();
            return Task.CompletedTask;
        }

        /// <summary>
        /// It only makes sense to do this if there is a document with clash tests in it
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            // if no file open
            if (!CanExecuteHelpers.HasDocumentOpen() || !CanExecuteHelpers.DocumentHasClashTests())
            {
                return false;
            }

            // Syncing is also blocked while any render feature is showing.
            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;
        }
    }
}
