/*
 * Menu button that opens the shortcuts dialog modally, centred on and owned by the Navisworks main
 * window. Unlike the clash settings button, it needs only an open document and ignores render
 * features.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Navisworks.Api;
using Application = Autodesk.Navisworks.Api.Application;
using Veldalin.Plugins.Navisworks.ClashManager.Shortcuts;

namespace Veldalin.Plugins.Navisworks
{
    public class ShortcutsButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var dialog = new ShortcutsDialog
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // The native owner handle lets CenterOwner centre the WPF dialog on Navisworks.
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
            return true;
        }
    }
}
