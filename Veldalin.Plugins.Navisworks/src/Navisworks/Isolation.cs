/*
 * Three toggle buttons built on IsolateRenderer's static state. One isolates items, one isolates
 * the selected clash, and one switches off whichever isolation is active. currentlyIsolating holds
 * "clash", "items" or the empty string, and the clash button treats the empty string as idle. Each
 * CanExecute refreshes IsChecked before deciding.
 */
using Veldalin.Plugins.Navisworks.ClashManager.Isolate;
using System.Threading.Tasks;
using System.Windows;

namespace Veldalin.Plugins.Navisworks
{
    public class IsolateDisableButtonVM : ToggleMenuItemVM
    {
        public override bool CanExecute()
        {
            if (!CanExecuteHelpers.HasDocumentOpen())
            {
                return false;
            }
            IsChecked = CanExecuteHelpers.IsIsolateShowing();

            // An active isolation keeps the button enabled while orient is not showing, so the
            // isolation can be switched off. Otherwise any showing render feature disables it.
            if (IsChecked && !CanExecuteHelpers.IsOrientShowing())
            {
                return true;
            }

            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;

        }
        public override Task ItemClick()
        {
            // The click calls the toggle for the active mode. Any other value of
            // currentlyIsolating makes it do nothing.
            if (IsolateRenderer.currentlyIsolating == "clash")
            {
                IsolateRenderer.ToggleIsolateClash();
            } else if (IsolateRenderer.currentlyIsolating == "items") {
                IsolateRenderer.ToggleIsolateItems();
            }
            
            return Task.CompletedTask;
        }
    }

    public class IsolateItemButtonVM : ToggleMenuItemVM
    {
        public override bool CanExecute()
        {
            // The checked state follows IsolateRenderer.isShowing, and enabling is left entirely
            // to CanExecuteIsolateItems.
            IsChecked = IsolateRenderer.isShowing;
            return CanExecuteHelpers.CanExecuteIsolateItems();


        }
        public override Task ItemClick()
        {
            IsolateRenderer.ToggleIsolateItems();
            
            return Task.CompletedTask;
        }
    }

    public class IsolateClashButtonVM : ToggleMenuItemVM
    {
        public override bool CanExecute()
        {
            // Disabled with no open document or no selected clash. It is also disabled while
            // isolation runs in a mode other than "clash"; the empty mode counts as idle.
            var processing = !CanExecuteHelpers.HasDocumentOpen() ||
               (IsolateRenderer.currentlyIsolating != "clash" && IsolateRenderer.currentlyIsolating != "" ) ||
               !CanExecuteHelpers.HasClashSelected();

            if (processing)
            {
                return false;
            }
            IsChecked = CanExecuteHelpers.IsIsolateShowing();

            if (IsChecked && !CanExecuteHelpers.IsOrientShowing())
            {
                return true;
            }

            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;

        }
        public override Task ItemClick()
        {
            IsolateRenderer.ToggleIsolateClash();
            
            return Task.CompletedTask;
        }
    }
}
