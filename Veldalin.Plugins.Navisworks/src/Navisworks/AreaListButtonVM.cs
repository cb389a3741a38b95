/*
 * Menu button that shows the area list editor as a modal dialog centred on the Navisworks main
 * window. It is enabled with a document open when area display is on, or when no render feature is
 * showing at all.
 */
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using Autodesk.Navisworks.Api;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks
{
    public class AreaListButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            var dialog = new AreaEditList
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };
            // Setting the native owner to the main window handle lets CenterOwner place the WPF
            // dialog over Navisworks.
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
            if (CanExecuteHelpers.IsAreaShowing())
            {
                return true;
            }
            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;
        }
    }
}
