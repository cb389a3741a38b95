/*
 * Ribbon button that runs the Distill plugin, fetched from PluginHost by its plugin name and the
 * developer id "DORDENO". It is enabled only when an open document has clash tests and no render
 * feature is showing.
 */
using Autodesk.Navisworks.Api.Plugins;
using Microsoft.Practices.Unity;
using Veldalin.Plugins.Navisworks.ClashManager.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    public class DistillButtonVM : MenuItemVM
    {
        public override Task ItemClick()
        {
            // The record is cast straight to DistillPlugin and executed synchronously, so the
            // returned task is already complete.
            var navClashPlugin = (DistillPlugin) PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Distill", "DORDENO");
            navClashPlugin.Execute();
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
            if (CanExecuteHelpers.IsAnyRenderFeatureShowing())
            {
                return false;
            }
            return true;
        }
    }
}
