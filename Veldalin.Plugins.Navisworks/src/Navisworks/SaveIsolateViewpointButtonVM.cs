/*
 * Menu button that saves a viewpoint through IsolateRenderer. It is enabled only while a document
 * is open and isolation is showing.
 */
using System.Threading.Tasks;
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;

namespace Veldalin.Plugins.Navisworks
{
    public class SaveIsolateViewpointButtonVM : MenuItemVM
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
            IsolateRenderer.SaveViewpoint();
            return Task.CompletedTask;
        }
    }
}
