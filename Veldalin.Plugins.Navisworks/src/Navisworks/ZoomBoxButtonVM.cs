/*
 * Menu button that calls IsolateRenderer.ZoomToBox. It is enabled only while a document is open
 * and isolation is showing, and the click completes synchronously.
 */
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class ZoomBoxButtonVM : MenuItemVM
    {
        public override bool CanExecute()
        {
            if (!CanExecuteHelpers.HasDocumentOpen() || !CanExecuteHelpers.IsIsolateShowing())
            {
                return false;
            }

            return true;
        }

        public override Task ItemClick()
        {
            IsolateRenderer.ZoomToBox();
            return Task.CompletedTask;
        }
    }
}
