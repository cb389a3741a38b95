/*
 * Toggle button for the area renderer. Turning it on saves a copy of the current viewpoint and
 * switches to an orthographic floor plan; turning it off jumps back to the saved viewpoint.
 */
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Veldalin.Plugins.Navisworks.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.Area;

namespace Veldalin.Plugins.Navisworks
{
    public class CreateAreaButtonVM : ToggleMenuItemVM
    {
        public override Task ItemClick()
        {
            var plugin = (AreaRendererPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.AreaRenderer");
            plugin.ToggleMap();

            // The plugin's Showing state after ToggleMap decides the branch: false means area
            // display was just turned off.
            if (!plugin.Showing)
            {
                Application.ActiveDocument.ActiveView.CopyViewpointFrom(plugin.CurrentViewPoint, ViewChange.JumpTo);
            }
            else
            {
                // The copy is taken before the floor plan is applied; otherwise the saved
                // viewpoint would be the plan itself.
                var currentViewPoint = Application.ActiveDocument.CurrentViewpoint.CreateCopy();
                plugin.CurrentViewPoint = currentViewPoint;
                ClashManagerUtils.SetViewToOrthographicFloorPlan();
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Can only do this if an Autodesk Document exists
        /// </summary>
        /// <returns></returns>
        public override bool CanExecute()
        {
            // if no file open
            if (!CanExecuteHelpers.HasDocumentOpen())
            {
                return false;
            }

            var isShowing = CanExecuteHelpers.IsAreaShowing();
            // IsChecked follows the plugin state on each query, and a showing area keeps the
            // button enabled so it can be turned off.
            IsChecked = isShowing;
            if (isShowing)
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
