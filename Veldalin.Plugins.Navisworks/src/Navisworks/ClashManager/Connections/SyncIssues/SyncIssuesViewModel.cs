/*
 * Builds and drives the list of pending sync items for the sync issues window. A refresh reads
 * every stored link and finds its clash in the active document's clash tests and its issue among
 * those fetched from the server. For each match it creates a status item, a name item and an
 * assignee item, and it keeps only the items whose pending change is not None. The sync, delete
 * and ignore commands act on whichever items are selected at that moment, and each one ends by
 * rebuilding the list under a Navisworks progress bar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
using Application = Autodesk.Navisworks.Api.Application;
using ClashResult = Autodesk.Navisworks.Api.Clash.ClashResult;
using ClashResultGroup = Autodesk.Navisworks.Api.Clash.ClashResultGroup;
using DocumentClash = Autodesk.Navisworks.Api.Clash.DocumentClash;
using DocumentExtensions = Autodesk.Navisworks.Api.Clash.DocumentExtensions;
using IClashResult = Autodesk.Navisworks.Api.Clash.IClashResult;
using Progress = Autodesk.Navisworks.Api.Progress;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues
{
    public class SyncIssuesViewModel : INotifyPropertyChanged
    {
        private bool allItemsAreChecked;
        private RelayCommand syncCommand;
        private RelayCommand deleteCommand;
        private RelayCommand ignoreCommand;

        public  event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Depth-first search of a clash test's tree by GUID string. A group's own GUID is checked
        /// before its children, so a matching group is returned ahead of any result inside it, and
        /// the first match in collection order wins. Returns null when nothing in the tree matches,
        /// and the caller then skips that link.
        /// </summary>
        private Autodesk.Navisworks.Api.SavedItem FindClashByGuid(Autodesk.Navisworks.Api.SavedItemCollection clashes, string guid)
        {
            foreach (Autodesk.Navisworks.Api.SavedItem item in clashes)
            {
                Autodesk.Navisworks.Api.Clash.IClashResult clashResult = (Autodesk.Navisworks.Api.Clash.IClashResult)item;
                
                if (clashResult is Autodesk.Navisworks.Api.Clash.ClashResult clashResultItem)
                {
                    if (clashResultItem.Guid.ToString() == guid)
                        return clashResultItem;
                }
                else if (clashResult is Autodesk.Navisworks.Api.Clash.ClashResultGroup clashResultGroup)
                {
                    if (clashResultGroup.Guid.ToString() == guid)
                        return clashResultGroup;
                    
                    // Recursively check child elements
                    var foundClash = FindClashByGuid(clashResultGroup.Children, guid);
                    if (foundClash != null)
                        return foundClash;
                }
            }
            return null;
        }

        public List<ClashStatusListable> ClashResultStatuses = new ClashStatusList().ClashStatuses;
        public List<ClashManager.Status> VeldalinIssueStatuses =
            IssueStatuses.Statuses.IssueStatusesList();

        /// <summary>
        /// Starts as an empty list so bindings and SelectedIssues have something to read before the
        /// first refresh completes.
        /// </summary>
        private List<SyncBase> issuesThatCouldSync = new();

        public SyncIssuesViewModel()
        {
            // A constructor cannot await, so the first refresh is started and left running; the
            // list fills in once the server query and matching finish.
            RefreshOnInitialize();
        }

        private async void RefreshOnInitialize()
        {
            await RefreshList();
        }

        /// <summary>
        /// Runs the real query while a loop moves the progress bar every 200 ms, since the query
        /// reports no progress of its own. The value rises by 0.01 per tick, so it takes about 95
        /// ticks (roughly 19 seconds) to reach 0.95 before dropping back to 0.01. Errors are logged
        /// and not rethrown, and the finally block always fills and closes the bar, even after a
        /// failure.
        /// </summary>
        private async Task RefreshList()
        {
            Progress progress = Application.BeginProgress("Querying for Coordination Issue changes.");
            try
            {
                Task refreshTask = RefreshListCoreAsync();

                double currentProgress = 0.0;
                while (!refreshTask.IsCompleted)
                {
                    if (currentProgress < 0.95) currentProgress += 0.01;
                    else currentProgress = 0.01; // Reset if it gets too high

                    progress.Update(currentProgress);
                    await Task.Delay(200);
                }

                await refreshTask;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to refresh Sync Issues list");
            }
            finally
            {
                progress.Update(1.0);
                Autodesk.Navisworks.Api.Application.EndProgress();
            }
        }

        /// <summary>
        /// A link is skipped when its test GUID matches no test in the active document, when its
        /// clash GUID is not found in that test, or when no server issue matches it. Each remaining
        /// link produces three items that share the same link row and clash result.
        /// </summary>
        private async Task RefreshListCoreAsync()
        {
            var linkedClashDb = new LinkedClashDb();
            var clashes = linkedClashDb.ReadAll();


            // Fetched once per refresh and then searched for each link, so one server call covers
            // all links.
            VeldalinCoordinationIssue[] coordinationIssues = await VeldalinUtils.Instance.GetIssuesAsync();

            List<SyncBase> list = new();
            foreach (var linkedClash in clashes)
            {
                var navisTest = (Autodesk.Navisworks.Api.Clash.ClashTest)Autodesk.Navisworks.Api.Clash.DocumentExtensions.GetClash(Autodesk.Navisworks.Api.Application.ActiveDocument).TestsData.Tests.FirstOrDefault(test => test.Guid.ToString() == linkedClash.Value.NavisTestGUID);
                if (navisTest == null) continue;
                
                var navisClash = FindClashByGuid(navisTest.Children, linkedClash.Value.NavisGUID);
                if (navisClash == null) continue;
                
                var navisClashReference = Autodesk.Navisworks.Api.Clash.DocumentExtensions.GetClash(Autodesk.Navisworks.Api.Application.ActiveDocument).TestsData.CreateReference(navisClash);

                // Matches either on the stored issue id or on the issue's origin id equal to the
                // clash GUID; when origin is null, only the id is compared.
                var mappedClash = coordinationIssues.FirstOrDefault(issue =>
                    issue.id == linkedClash.Value.VeldalinId || issue.origin?.origin_id == linkedClash.Value.NavisGUID);
                if (mappedClash == null) continue;

                var navisClashResult = (IClashResult)navisClash;
                
                // Always create sync items for clashes that have a linked Veldalin issue.
                // The filtering will be done at the end to only show ones with pending changes.
                list.Add(new IssueStatusToSync
                {
                    Name = navisClashResult.DisplayName,
                    clash = linkedClash,
                    NavisClash = navisClashResult,
                    CurrentClashStatus = navisClashResult.Status,
                    PreviousClashStatus = linkedClash.Value.NavisStatus,
                    PreviousVeldalinStatus = linkedClash.Value.VeldalinStatus,
                    CurrentVeldalinStatus = mappedClash.status,
                });
                
                list.Add(new IssueNameToSync
                {
                    Name = navisClashResult.DisplayName,
                    clash = linkedClash,
                    NavisClash = navisClashResult,
                    CurrentClashName = ClashManagerUtils.LimitStringToLength(navisClashResult.DisplayName),
                    PreviousClashName = ClashManagerUtils.LimitStringToLength(linkedClash.Value.NavisName),
                    CurrentVeldalinName = mappedClash.title,
                    PreviousVeldalinName = linkedClash.Value.VeldalinName
                });
                
                list.Add(new IssueAssigneeToSync
                {
                    Name = navisClashResult.DisplayName,
                    clash = linkedClash,
                    NavisClash = navisClashResult,
                    CurrentClashAssignee = navisClashResult.AssignedTo.DisplayName,
                    PreviousClashAssignee = linkedClash.Value.NavisAssignment,
                    CurrentVeldalinAssignee = mappedClash.assignee?.name ?? string.Empty,
                    PreviousVeldalinAssignee = linkedClash.Value.VeldalinAssignment
                });
            }

            // The new list is always a different instance, so SetProperty raises PropertyChanged
            // and the view rebinds. Selections do not carry over, because every item is a newly
            // created object.
            IssuesThatCouldSync = list.Where(x => x.PendingChange.ChangeType != TypeOfChange.None).ToList();
        }

        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                return true;
            }

            return false;
        }

        public List<SyncBase> IssuesThatCouldSync
        {
            get => issuesThatCouldSync;
            set => SetProperty(ref issuesThatCouldSync, value);
        }

        /// <summary>
        /// Recomputed on every read by filtering the current list on IsSelected.
        /// </summary>
        public List<SyncBase> SelectedIssues =>
            IssuesThatCouldSync.FindAll(x => x.IsSelected);

        /// <summary>
        /// Setting this writes the value to IsSelected on every current item before storing it, so
        /// one checkbox selects or clears the whole list.
        /// </summary>
        public bool AllItemsAreChecked
        {
            get => allItemsAreChecked;
            set
            {
                for (int i = 0; i < IssuesThatCouldSync.Count; i++)
                {
                    IssuesThatCouldSync[i].IsSelected = value;
                }

                SetProperty(ref allItemsAreChecked, value);
            }
        }

        /// <summary>
        /// Static, so subscribers need no view model reference. It starts with an empty delegate so
        /// Invoke never finds it null, and it is raised with a null sender.
        /// </summary>
        public static event EventHandler LinkedClashesChanged = delegate { };

        public ICommand SyncCommand
        {
            get
            {
                if (syncCommand == null)
                {
                    // Built once on first read; later reads return the same command instance.
                    syncCommand = new RelayCommand(async (param) => await SyncSelected());
                }

                return syncCommand;
            }
        }

        /// <summary>
        /// Items are synced one at a time, in list order, inside a single document transaction.
        /// Commit is reached only if every item finishes without throwing. An exception from any
        /// item skips the commit and is logged, and the list is still refreshed afterwards.
        /// </summary>
        private async Task SyncSelected()
        {
            // if no items are selected, do nothing
            if (SelectedIssues.Count == 0) return;
            
            PluginHost.Log.Info("Syncing Coordination Issues");

            DocumentClash clashDoc = Autodesk.Navisworks.Api.Clash.DocumentExtensions.GetClash(Autodesk.Navisworks.Api.Application.ActiveDocument);
            LinkedClashDb linkedClashDb = new LinkedClashDb();
            
            try
            {
                // begin transaction
                using (Autodesk.Navisworks.Api.Transaction transaction = Autodesk.Navisworks.Api.Application.ActiveDocument.BeginTransaction("Syncing Changes"))
                {
                    // Process all issue changes
                    foreach (var issueItem in SelectedIssues)
                    {
                        // Perform sync of the selected item
                        await issueItem.ExecuteSync(VeldalinUtils.Instance, clashDoc, linkedClashDb);
                    }

                    // end transaction
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to sync selected Coordination Issues");
            }

            // refresh list in window
            await RefreshList();
        }

        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(async (param) => await DeleteSelected());
                }

                return deleteCommand;
            }
        }

        /// <summary>
        /// Nothing happens unless the user answers Yes. For each item, the issue's origin is
        /// cleared on the server before the local link row is deleted.
        /// </summary>
        private async Task DeleteSelected()
        {
            if (MessageBox.Show("This will delete the link between the Navisworks and Veldalin. Both the clashes and issues will remain but they will no longer be able to be synced. Are you sure you would like to continue?", "Delete confirmation",
                    MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes) return;

            var linkedClashDb = new LinkedClashDb();
            foreach (var issueItem in SelectedIssues)
            {
                try
                {
                    // A null origin detaches the server issue from its clash. The local row is
                    // deleted only after this update returns without throwing, so a failed server
                    // call leaves that link stored.
                    var issueUpdate = new VeldalinCoordinationIssueOriginUpdate
                    {
                        id = issueItem.clash.Value.VeldalinId,
                        origin = null
                    };
                    
                    await VeldalinUtils.Instance.UpdateIssueAsync(issueUpdate, true);

                    linkedClashDb.DeleteRow(issueItem.clash.Key);
                }
                catch (Exception ex)
                {
                    // A failure on one item is logged and the loop moves on to the next selected
                    // item.
                    PluginHost.Log.Error(ex, "Failed to delete link for selected Coordination Issue");
                }
            }
            // Raised once, after every selected link is processed.
            LinkedClashesChanged.Invoke(null, EventArgs.Empty);

            await RefreshList();
        }

        public ICommand IgnoreCommand
        {
            get
            {
                if (ignoreCommand == null)
                {
                    ignoreCommand = new RelayCommand(async (param) => await IgnoreSelected());
                }

                return ignoreCommand;
            }
        }

        /// <summary>
        /// Each item's own ExecuteIgnore decides what ignoring means, and all of them work against
        /// one LinkedClashDb instance. Unlike delete, there is no confirmation prompt. The list is
        /// then rebuilt from the stored links.
        /// </summary>
        private async Task IgnoreSelected()
        {
            var linkedClashDb = new LinkedClashDb();
            foreach (var issueItem in SelectedIssues)
            {
                // Execute the specific ignore action for the current issue type
                issueItem.ExecuteIgnore(linkedClashDb);
            }

            await RefreshList();
        }
    }
}
