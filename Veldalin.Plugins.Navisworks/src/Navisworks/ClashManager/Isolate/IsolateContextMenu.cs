/*
 * Adds an "Isolate Item(s)" entry to the Navisworks context menu that toggles the isolate section
 * box. It is enabled through CanExecuteHelpers and shown checked while IsolateRenderer.isShowing
 * is set.
 */
using Serilog;
using Autodesk.Navisworks.Api.Plugins;

namespace Veldalin.Plugins.Navisworks.ClashManager.Isolate
{
    [Plugin("Veldalin.Plugins.Navisworks.Isolate.ContextMenu",
    "PRCR",
    DisplayName = "Isolate Item(s)",
    ToolTip = "Isolate the selection using an easily adjustable section box")]
    [AddInPlugin(AddInLocation.ContextMenu)]
    public class IsolateContextMenu : AddInPlugin
    {
        public override CommandState CanExecute()
        {
            // The checkmark comes from the renderer's static flag, so a toggle made anywhere else
            // also shows here.
            return new CommandState
            {
                IsEnabled = CanExecuteHelpers.CanExecuteIsolateItems(),
                IsChecked = IsolateRenderer.isShowing,
            };
        }

        public override int Execute(params string[] parameters)
        {
            IsolateRenderer.ToggleIsolateItems();
            return 0;
        }
    }
}
