/*
 * Opens the viewpoints dialog modally over the Navisworks main window, centered and without its
 * own taskbar entry. Unlike the rename button it needs no selected clash. An open document with
 * clash tests and no showing render feature is enough to enable it.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using Veldalin.Plugins.Navisworks.ClashManager.Viewpoints;

namespace Veldalin.Plugins.Navisworks
{
    public class ViewpointsButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var window = new ViewpointsDialog();
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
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
                CanExecuteHelpers.IsAnyRenderFeatureShowing();

            if (processing)
            {
                return false;
            }
            return true;
        }
    }
}
