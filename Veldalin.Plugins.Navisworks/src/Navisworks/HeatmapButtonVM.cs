/*
 * Toggle button that switches the heat map of the HeatMap.Render plugin on or off. CanExecute
 * refreshes IsChecked from whether the heat map is showing. A showing heat map keeps the button
 * enabled so it can be turned off, whatever the render-feature check says.
 */
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class HeatmapButtonVM : ToggleMenuItemVM
    {
        public override Task ItemClick()
        {
            var plugin = (HeatMapPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO");
            var heatmap = plugin.HeatMap;
            heatmap.ToggleMap();
            return Task.CompletedTask;
        }

        public override bool CanExecute()
        {
            var processing = !CanExecuteHelpers.HasDocumentOpen() ||
                !CanExecuteHelpers.DocumentHasClashTests();

            if (processing)
            {
                return false;
            }

            IsChecked = CanExecuteHelpers.IsHeatMapShowing();

            if (IsChecked)
            {
                return true;
            }

            // With the heat map off, any other showing render feature disables the button.
            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }

            return true;
        }
    }
}
