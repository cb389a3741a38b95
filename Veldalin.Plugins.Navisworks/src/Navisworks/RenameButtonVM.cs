/*
 * Opens the rename dialog as a modal window over the Navisworks main window. The button is enabled
 * only when an open document has clash tests, a clash is selected and no render feature is
 * showing.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Veldalin.Plugins.Navisworks.ClashManager.Rename;

namespace Veldalin.Plugins.Navisworks
{
    public class RenameButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var window = new RenameDialog();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            // WindowInteropHelper makes the Win32 main window the owner, which CenterOwner needs
            // to place the dialog in the middle of that window. ShowInTaskbar false keeps the
            // dialog from getting its own taskbar entry.
            var helper = new WindowInteropHelper(window);
            helper.Owner = Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle;
            window.ShowInTaskbar = false;
            window.ShowDialog();

            return Task.CompletedTask;
        }
        public override bool CanExecute()
        {
            var processing = !CanExecuteHelpers.HasDocumentOpen() ||
                !CanExecuteHelpers.DocumentHasClashTests() ||
                !CanExecuteHelpers.HasClashSelected() ||
                CanExecuteHelpers.IsAnyRenderFeatureShowing();

            if (processing)
            {
                return false;
            }
            return true;
        }
    }
}
