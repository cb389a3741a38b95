/*
 * Keeps clash results that represent the same clash in step with each other. Change events on the
 * clash tests data queue clash results and schedule one Idle handler per batch. On idle, the
 * listener is detached, the changes are propagated, and the listener is attached again, so the
 * plugin's own edits are not queued. Propagation copies status, assignee, comments and display
 * name from each queued clash onto every matching clash (same center, bounding box and item pair
 * in either order) in the selected tests. A second transaction then moves changed clashes whose
 * status no longer fits their group out to the group's parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;

namespace Veldalin.Plugins.Navisworks.ClashManager.AutoPropagate
{
    [Plugin("Veldalin.Plugins.Navisworks.AutoPropagateClashChanges", "DORDENO",
    DisplayName = "Veldalin Auto Propagate Clash Changes",
    ToolTip = "Veldalin Auto Propagate Clash Changes")]
    public class PropagateClashChanges : CustomPlugin
    {
         
        private readonly HeatMapPlugin _heatMapPlugin;
        /// <summary>
        /// A set, so a clash queued twice is processed once; it is cleared after each propagation
        /// or when propagation is disabled.
        /// </summary>
        private HashSet<ClashResult> _modifiedClashes = new HashSet<ClashResult>();
        /// <summary>
        /// Keeps at most one Idle subscription pending: it is incremented on subscribing and
        /// decremented after propagation.
        /// </summary>
        private int _pendingTransactionEndedEventCount;

        /// <summary>
        /// Set only by the event that schedules a batch; later events in the same batch leave it
        /// unchanged.
        /// </summary>
        private bool OnlyUpdateHotSpot { get; set; }

        public PropagateClashChanges()
        {
            _heatMapPlugin = (HeatMap.HeatMapPlugin)PluginHost.GetPluginRecord(
            "Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO");

            StartMonitor();
        }

        /// <summary>
        /// Any exception while unhooking is swallowed.
        /// </summary>
        public void StopMonitor()
        {
            try
            {
                var doc = Application.ActiveDocument.GetClash();
                doc.TestsData.Changed -= TestsData_Changed;
            }
            catch
            {
                //ignore
            }
        }

        public void StartMonitor()
        {
            // Unhooking first keeps the handler from being attached twice.
            StopMonitor();

            var doc = Application.ActiveDocument.GetClash();
            doc.TestsData.Changed += TestsData_Changed;
        }

        private void TestsData_Changed(object sender, SavedItemChangedEventArgs e)
        {
            try
            {
                // Appended results schedule a propagation across hotspot and non-hotspot tests.
                if (e.NewItem is ClashResult result && e.Action == SavedItemChangedAction.Appended)
                {
                    _modifiedClashes.AddIfNotNull(result);

                    if (_pendingTransactionEndedEventCount == 0 && _modifiedClashes.Count > 0)
                    {
                        Application.Idle += PropagateClashChanges_AppIdle;
                        _pendingTransactionEndedEventCount++;
                        OnlyUpdateHotSpot = false;
                    }
                }

                // A modified test queues all of its clashes and schedules a hotspot-only
                // propagation.
                if (e.NewItem is ClashTest test && e.Action == SavedItemChangedAction.Modified)
                {
                    var clashes = ClashManagerUtils.FlattenClashesInTest(test);
                    foreach (var c in clashes)
                    {
                        _modifiedClashes.AddIfNotNull(c);
                    }

                    if (_pendingTransactionEndedEventCount == 0 && _modifiedClashes.Count > 0)
                    {
                        OnlyUpdateHotSpot = true;
                        Application.Idle += PropagateClashChanges_AppIdle;
                        _pendingTransactionEndedEventCount++;
                    }
                }
            }
            catch (Exception exc)
            {
                PluginHost.Log.Error(exc, "Failed to append propagate clashes event");
            }
        }

        private void PropagateClashChanges_AppIdle(object sender, EventArgs e)
        {
            // The Idle handler is removed first so each scheduling runs once. The change listener
            // stays detached during Propagate, so the edits made there are not queued again.
            Application.Idle -= PropagateClashChanges_AppIdle;
            StopMonitor();

            Propagate();
            StartMonitor();
            _pendingTransactionEndedEventCount--;
        }

        private void Propagate()
        {
            var settings = SettingsModel.GetSettingsForActiveModel();

            // With the setting off, the queued clashes are discarded without any edits.
            if (!settings.PropagateClashChanges)
            {
                _modifiedClashes.Clear();
                return;
            }

            var progress = Application.BeginProgress("Propagating Clash Changes");
            try
            {

                // Groups whose clashes were updated, each with those clashes; they are checked
                // only after the first transaction commits.
                var groupToNotMatch = new Dictionary<ClashResultGroup, List<ClashResult>>();

                {

                    using var transaction = Application.ActiveDocument.BeginTransaction("Propagating Clash Changes");
                    var matchedClashes = new HashSet<ClashResult>();

                    // Union drops tests that appear in both lists, so no test is scanned twice.
                    var clashTests = OnlyUpdateHotSpot
                        ? HeatMap.HeatMap.GetHotSpotClashTests().ToList()
                        : HeatMap.HeatMap.GetHotSpotClashTests().Union(HeatMap.HeatMap.GetNonHotSpotClashTests(new List<string>())).ToList();

                    for (var i = 0; i < clashTests.Count; i++)
                    {
                        var existingClashes = ClashManagerUtils.FlattenClashesInTest(clashTests[i]);

                        // Every existing clash is compared with every queued clash, so the cost
                        // grows with their product.
                        foreach (var clash1 in existingClashes)
                        {
                            foreach (var clash2 in _modifiedClashes)
                            {
                                if (IsSameClash(clash1, clash2))
                                {
                                    matchedClashes.Add(clash2);

                                    if (UpdateClashIfNeeded(clash1, clash2))
                                    {
                                        var group = clash1.Parent as ClashResultGroup;
                                        if (group != null)
                                        {
                                            if (!groupToNotMatch.Keys.Contains(group))
                                            {
                                                groupToNotMatch[group] = new List<ClashResult>();
                                            }

                                            groupToNotMatch[group].Add(clash1);
                                        }
                                    }
                                }
                            }
                        }

                        // Progress is reported after each test; with 4 tests it reports 0, 0.25,
                        // 0.5, 0.75.
                        progress.Update((double)i / clashTests.Count);
                    }

                    _modifiedClashes.Clear();

                    transaction.Commit();
                }

                // Matching group
                { 
                    // A separate transaction, so group moves see the committed status changes.
                    using var transaction = Application.ActiveDocument.BeginTransaction("Propagating Clash Changes");

                    foreach (var group in groupToNotMatch.Keys)
                    {
                        ExtractMissMatchedClashesFromExistingGroups(groupToNotMatch[group], group);
                    }

                    transaction.Commit();
                }
            }
            catch (Exception exc)
            {
                PluginHost.Log.Error(exc, "Failed to propagate clash changes");
            }
            finally
            {
                Application.EndProgress();
            }
        }

        /// <summary>
        /// Moves each clash whose status is none of Active, New and the group's own status into the
        /// group's parent, passing 1 as the move count. Returns true if any clash qualified.
        /// </summary>
        private bool ExtractMissMatchedClashesFromExistingGroups(List<ClashResult> clashes, ClashResultGroup group)
        {
            var notMatch = clashes.Where(x =>
                x.Status != ClashResultStatus.Active &&
                x.Status != ClashResultStatus.New &&
                x.Status != group.Status).ToList();

            var parent = group.Parent;

            foreach (var clash in notMatch)
            {
                // The index is looked up again for each clash because earlier moves shift the
                // group's children.
                var index = group.Children.IndexOf(clash);
                Application.ActiveDocument.GetClash().TestsData.TestsMove(group, index, parent, 1);
            }

            return notMatch.Any();
        }

        /// <summary>
        /// Copies status, assignee, comments and display name where they differ, and returns true
        /// if any of them was copied.
        /// </summary>
        private bool UpdateClashIfNeeded(ClashResult clashToChange, ClashResult clashToMatch)
        {
            bool changes = false;

            if (clashToChange.Status != clashToMatch.Status)
            {
                Application.ActiveDocument.GetClash().TestsData.SetClashTestStatus(clashToChange, clashToMatch.Status);
                changes = true;
            }

            if (clashToChange.AssignedTo != clashToMatch.AssignedTo)
            {
                Application.ActiveDocument.GetClash().TestsData.TestsEditResultAssignedTo(clashToChange, clashToMatch.AssignedTo);
                changes = true;
            }

            if (!AreAllCommentsTheSame(clashToChange, clashToMatch))
            {
                Application.ActiveDocument.GetClash().TestsData.TestsEditResultComments(clashToChange, clashToMatch.Comments);
                changes = true;
            }

            if (clashToChange.DisplayName != clashToMatch.DisplayName)
            {
                Application.ActiveDocument.GetClash().TestsData.TestsEditDisplayName(clashToChange, clashToMatch.DisplayName);
                changes = true;
            }

            return changes;
        }

        /// <summary>
        /// Compares comments as sets, using Contains in both directions, so order and repeats are
        /// ignored: [a,a,b] equals [b,a]. A null on either side counts as different.
        /// </summary>
        private bool AreAllCommentsTheSame(ClashResult result, ClashResult result2)
        {
            if (result.Comments == null || result2.Comments == null)
            {
                return false;
            }

            foreach (var comment1 in result.Comments)
            {
                if (!result2.Comments.Contains(comment1))
                {
                    return false;
                }
            }

            foreach (var comment2 in result2.Comments)
            {
                if (!result.Comments.Contains(comment2))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same clash means equal center and bounding box, and the same two items in either order;
        /// two null results also count as the same.
        /// </summary>
        private bool IsSameClash(ClashResult result, ClashResult result2)
        {
            if (result?.Center == result2?.Center &&
                result?.BoundingBox == result2?.BoundingBox
                && ((result?.Item1 == result2?.Item1 && result?.Item2 == result2?.Item2) || (result?.Item2 == result2?.Item1 && result?.Item1 == result2?.Item2)))
            {
                return true;
            }

            return false;
        }
    }
}
