/*
 * Adds a selection context menu command that toggles the plan-view orientation on and off through
 * one shared OrientFunctions. Showing deselects any clash, keeping it, and records the grid
 * setting. Hiding reselects that clash, reverts the view and restores the grid setting, with
 * IsShowing choosing the branch. An idle handler retries placing a copy of the button until it
 * succeeds.
 */
using System;
using System.Windows.Controls.Primitives;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Plugins.Navisworks;
using Veldalin.Plugins.Navisworks.ClashManager;
using Application = Autodesk.Navisworks.Api.Application;
using DataTable = System.Data.DataTable;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
    [Plugin(
    "Veldalin.Plugins.Navisworks.Orient",
    "PRCR",
    ToolTip = "Orients collaborators to locations in the model",
    DisplayName = "Orient - Show In Plan")]
    [AddInPlugin(AddInLocation.CurrentSelectionContextMenu)]
    public class OrientPlugin : AddInPlugin
    {
        public SavedItem selectedClash = null;
        public OrientPlugin()
        {
            OrientFunctions = new OrientFunctions();
            Application.Idle += AddOrientButtonToItemToolsTab;
        }

        private void AddOrientButtonToItemToolsTab(object sender, EventArgs e)
        {
            var success = ClashManagerUtils.CopyButtonToVeldalinItemToolsPanel("Veldalin.Plugins.Navisworks.OrientButton");
            if (success)
            {
                // Unsubscribing stops the retries after the first success.
                Autodesk.Navisworks.Api.Application.Idle -= AddOrientButtonToItemToolsTab;
            }
        }

        public OrientFunctions OrientFunctions { get; private set; }

        public bool IsShowing { get; set; }

        public override CommandState CanExecute()
        {
            return new CommandState()
            {
                IsEnabled = CanExecuteHelpers.CanExecuteOrient(),
                IsChecked = CanExecuteHelpers.IsOrientShowing()
            };
        }

        public override int Execute(params string[] parameters)
        {
            // Both directions run in one document transaction, ended when the using block disposes
            // it.
            using (var transaction = Application.ActiveDocument.BeginTransaction("Orienting to Plan View"))
            {
                if (IsShowing)
                {
                    // Reselected while the highlighter still has automatic viewpoint changes off,
                    // since RevertToViewpoint restores those flags only afterwards.
                    ClashDetective.TrySelectClash(selectedClash as Autodesk.Navisworks.Api.Clash.IClashResult);
                    OrientFunctions.RevertToViewpoint();
                    Application.Options.Grids.Enabled = this.OrientFunctions.GridState;
                    IsShowing = false;
                }
                else
                {
                    selectedClash = ClashDetective.DeselectAnySelectedClashes();
                    OrientFunctions.ShowSelectedModelItemInPlan();
                    // Recorded after the plan switch, and restored when toggling back.
                    OrientFunctions.GridState = Application.Options.Grids.Enabled;
                    IsShowing = true;
                }
            }
            // Called after the transaction is closed.
            ClashManagerUtils.SetClashManagerContextualIfNeeded();
            return 0;
        }
    }
}
