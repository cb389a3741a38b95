/*
 * Menu button that opens the clash settings dialog modally over the Navisworks main window. It is
 * enabled only with a document open and no render feature showing, and ItemClick returns a
 * finished task once the dialog has closed.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Navisworks.Api;
using Application = Autodesk.Navisworks.Api.Application;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;

namespace Veldalin.Plugins.Navisworks
{
    public class ClashSettingsButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var dialog = new SettingsDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The native owner handle is what makes CenterOwner centre the dialog on Navisworks.
            var wih = new WindowInteropHelper(dialog) { Owner = Application.Gui.MainWindow.Handle };

            dialog.ShowInTaskbar = false;
            dialog.ShowDialog();

            return Task.CompletedTask;
        }

        public override bool CanExecute()
        {
            if (!CanExecuteHelpers.HasDocumentOpen())
            {
                return false;
            }
            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;
        }
    }
}
