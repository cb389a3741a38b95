/*
 * Menu button that toggles the visibility of the isolate section handles through IsolateRenderer.
 * It is enabled only with a document open and isolation showing.
 */
using System.Threading.Tasks;
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;

namespace Veldalin.Plugins.Navisworks
{
    public class ToggleSectionHandlesButtonVM : MenuItemVM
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
            IsolateRenderer.ToggleHandleVisibility();
            return Task.CompletedTask;
        }
    }
}
