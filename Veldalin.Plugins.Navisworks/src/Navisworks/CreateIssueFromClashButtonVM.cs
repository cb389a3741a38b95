/*
 * Turns the clash results selected in the clash dock pane into a Veldalin issue. ItemClick first
 * checks the login and that the current model is linked to a Veldalin project. It then awaits
 * assignees, locations, trades and the configurable field set from VeldalinUtils, finds the clash
 * test of the first selected result, and fills an IssueOptionsDialog view model with those lists
 * and with the sticky fields stored by the previous run. After the modal dialog closes, the values
 * left in the view model are written back as sticky fields for next time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Plugins.Navisworks.ClashManager;
using Autodesk;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Interop.ComApi;
using Autodesk.Navisworks.Api.Plugins;

using Autodesk.Navisworks.Gui.Common;
using Autodesk.Navisworks.Gui.Roamer;

using Autodesk.Navisworks.Clash;
using Microsoft.Practices.Unity;
using Autodesk.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.ClashManager.IssueOptions;

using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
using Assignee = Veldalin.Plugins.Navisworks.ClashManager.ClashManager.Assignee;

namespace Veldalin.Plugins.Navisworks
{
    public class CreateIssueFromClashButtonVM : MenuItemVM
    {


        public override async Task ItemClick()
        {
           // The authentication task is waited on synchronously. When not logged in, the user is
           // told so, and nothing is fetched or shown.
           if(!PluginHost.Api.IsAuthenticated().GetAwaiter().GetResult())
            {
                System.Windows.MessageBox.Show("You must be logged in to Veldalin to create an issue.", "Not logged in", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            // The selection comes from the results tab resolved from ClashDockPane. Each selected
            // item is later cast to ClashIssueVM to reach its API item.
            var clashResultsTab = ClashDockPane.Resolve<ResultsTabVM>();
            var selection = clashResultsTab.SelectedItems;

            // check if we have a current Veldalin project associated - if not show a message asking the user to link the project
            if (PluginHost.CurrentModelBIMFileId == 0)
            {
                System.Windows.MessageBox.Show("Please use the Settings button in the Veldalin tab to link this file to a Veldalin project and try again.", "File is not linked to Veldalin", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                return;
            }

            // Each lookup is awaited in turn. A null result becomes an empty array, so the Select
            // and ToList calls below work on no options instead of throwing.
            Task<VeldalinCoordinationAssigneeResponse[]> assigneesTask = VeldalinUtils.Instance.GetAssigneesAsync(refresh: false);
            VeldalinCoordinationAssigneeResponse[] assignees = await assigneesTask ?? new VeldalinCoordinationAssigneeResponse[] { };

            Task<VeldalinLocationResponse[]> locationsTask = VeldalinUtils.Instance.GetLocationsAsync(refresh: false);
            Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.VeldalinLocationResponse[] locations = await locationsTask ?? new Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.VeldalinLocationResponse[] { };

            Task<Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.TradesResponse[]> tradesTask = VeldalinUtils.Instance.GetActiveTradesAsync(refresh: false);
            Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.TradesResponse[] trades = await tradesTask ?? new Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.TradesResponse[] { };

            // The field set is handed to the dialog as is. Unlike the three lists above, it gets
            // no empty fallback.
            ConfigurableFieldSetResponse fieldSet = await VeldalinUtils.Instance.GetConfigurableFieldSetsAsync();

            // Casts each selected item to ClashIssueVM and keeps its SavedItem, so the list order
            // follows the selection order.
            List<SavedItem> clashes = selection.Select(x => x as ClashIssueVM).Select(x => x.ApiItem).ToList();

            // locate the test the selected clashes belong to
            ClashTest test = null;
            // Only the first selected item is examined. The loop climbs its Parent chain until it
            // reaches a ClashTest and then breaks, so the dialog gets the test of that first
            // clash. With an empty selection the body never runs and test stays null.
            foreach (var api in selection)
            {
                var testApiItem = (api as ClashIssueVM).ApiItem.Parent;
                while(!(testApiItem is ClashTest))
                {
                    testApiItem = testApiItem.Parent;
                }
                test = (ClashTest)testApiItem;
                break;
            }
            
             
            // The dialog's DataContext is read as an IssueOptionsViewModel and filled below before
            // the dialog is shown.
            var window = new IssueOptionsDialog();

            // Sticky fields hold the choices made for the previous issue and are used to preset
            // the dialog.
            var curStickyFields = VeldalinUtils.Instance.GetStickyFields();
            
            

            var ioVm = window.DataContext as IssueOptionsViewModel;
            ioVm.ClashList = clashes;
            ioVm.ClashTest = test;
            ioVm.PossibleIssueTypes = Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.IssueTypes.IssueTypesList();
            ioVm.PossiblePriorities = Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.Priorities.PriorityList();
            ioVm.PossibleAssignees = assignees.Select(x => new Assignee(x)).ToList();
            ioVm.PossibleLocations = locations.ToList();
            ioVm.PossibleTrades = trades.ToList();
            
            // A single clash names the issue after its display name, cut to 80 characters. Two or
            // more selected clashes give the name "Multiple".
            ioVm.IssueName = clashes.Count > 1 ? "Multiple": ClashManagerUtils.LimitStringToLength(clashes[0].DisplayName, 80);
            // Stored selections are matched by id or Value against the freshly fetched option
            // lists. A stored location, trade, assignee, type or priority that is missing from its
            // list, or was never stored, leaves the field null. Due date, description and the two
            // append flags are copied without matching.
            ioVm.Location = ioVm.PossibleLocations.FirstOrDefault(x => x.id == curStickyFields.LastLocation?.id);
            ioVm.Trade = ioVm.PossibleTrades.FirstOrDefault(x => x.id == curStickyFields.LastTrade?.id);
            ioVm.Assignee = ioVm.PossibleAssignees.FirstOrDefault(x => x.Id == curStickyFields.LastAssignee?.Id);
            ioVm.IssueType = ioVm.PossibleIssueTypes.FirstOrDefault(x => x.Value == (curStickyFields.LastType?.Value));
            ioVm.DueDate = curStickyFields.LastDueDate;
            ioVm.Priority = ioVm.PossiblePriorities.FirstOrDefault(x => x.Value == (curStickyFields.LastPriority?.Value));
            ioVm.Description = curStickyFields.Description;
            ioVm.AppendClashComments = curStickyFields.AppendClashComments;
            ioVm.AppendClashRedlineText = curStickyFields.AppendClashRedlineText;
            ioVm.FieldSet = fieldSet;

            // ShowDialog blocks until the dialog closes. The view model is then read again from
            // DataContext to collect what the user left in it.
            window.ShowDialog();
            ioVm = window.DataContext as IssueOptionsViewModel;

           // The final values become the sticky fields for the next run. The return of ShowDialog
           // is not examined, so every close of the dialog stores them.
           VeldalinUtils.Instance.SaveStickyFields(new Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin.StickyFields
            {
                LastAssignee = ioVm.Assignee,
                LastLocation = ioVm.Location,
                LastType = ioVm.IssueType,
                LastDueDate = ioVm.DueDate,
                LastPriority = ioVm.Priority,
                Description = ioVm.Description,
                AppendClashComments = ioVm.AppendClashComments,
                AppendClashRedlineText = ioVm.AppendClashRedlineText,
                LastTrade = ioVm.Trade,
            });
        }

        public override bool CanExecute()
        {
            // Disabled when no document is open, the document has no clash tests, no clash is
            // selected, or any render feature is showing.
            var processing = !CanExecuteHelpers.HasDocumentOpen() ||
                !CanExecuteHelpers.DocumentHasClashTests() ||
                !CanExecuteHelpers.HasClashSelected() ||
                CanExecuteHelpers.IsAnyRenderFeatureShowing();

            if (processing)
            {
                return false;
            }
            return true;
        }
    }
}
