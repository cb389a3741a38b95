/*
 * Toggle button that runs the Orient plugin. CanExecute refreshes IsChecked from whether orient is
 * showing and leaves enabling to CanExecuteHelpers.CanExecuteOrient. A click fetches the plugin
 * record by name and the "DORDENO" developer id and executes it synchronously.
 */
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class OrientButtonVM : ToggleMenuItemVM
    {
        public override bool CanExecute()
        {
            IsChecked = CanExecuteHelpers.IsOrientShowing();
            return CanExecuteHelpers.CanExecuteOrient();

        }

        public override Task ItemClick()
        {
            var plugin = (OrientPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "DORDENO");
            plugin.Execute();
            return Task.CompletedTask;
        }
    }
}
