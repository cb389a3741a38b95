/*
 * Builds a clash heat map by grouping the document's clash results into clusters, scoring each
 * cluster by how many models it involves and how many clashes it holds, and coloring and ranking
 * the clusters. The hottest clusters are shown over a floor-plan view. `ShowMap` fills
 * `_heatEllipses` and `HotSpotsToRender`, which `Draw`, `Publish` and the redline viewpoint then
 * read, so `ShowMap` must run first. Publishing rebuilds every non-HotSpot test as a copy, with
 * "HotSpot n" prefixes on the clashes that fall in ranked clusters. It can also add one HotSpot
 * test per cluster and a redlined saved viewpoint. Usage logs go through a blocking queue to a
 * background task that writes them out.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.AutoPropagate;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using static Veldalin.Plugins.Navisworks.ClashManager.Distill.DistillSettings;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap.Logging;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap
{
    public class HeatMap
    {
        #region Members

        /// <summary>
        /// Matches "HotSpot" plus digits and any trailing whitespace, anywhere in a name and in any
        /// case. It is used to strip earlier tags before retagging and to recognize HotSpot tests
        /// and items. For example, "HotSpot 3 Clash12" becomes "Clash12".
        /// </summary>
        private static readonly Regex _hotSpotRegex = new Regex(@"HotSpot [0-9]+\s*", RegexOptions.Compiled | RegexOptions.IgnoreCase);

        /// <summary>
        /// Written as an approved comment on every generated HotSpot test. `IsHotSpotTest` also
        /// looks for it, so a HotSpot test is still recognized after it has been renamed.
        /// </summary>
        private static readonly string _hotSpotTestCommentBody = "This test is a HotSpot test. DO NOT REMOVE THIS COMMENT";

        /// <summary>
        /// Holds every cluster kept after area filtering in the current run. After `SetHeatColor`
        /// it is ordered by descending hotness, and the redline code indexes it by rank.
        /// </summary>
        private List<Ellipse> _heatEllipses;
        /// <summary>
        /// Reloaded at the start of `ShowMap` and twice in the click handler, so each run reads the
        /// settings as currently stored rather than those read in the constructor.
        /// </summary>
        private SettingsModel _clashManagerSettings;
        #endregion

        #region Properties

        public bool Showing { get; private set; }

        /// <summary>
        /// Gives the configured spot count, capped at the number of clusters. For example, a
        /// setting of 10 with 4 clusters gives 4. It dereferences `_heatEllipses`, so it needs a
        /// prior `ShowMap`.
        /// </summary>
        public int NumberOfSpotsToRender => _heatEllipses.Count >= _clashManagerSettings.HeatMapNumberOfHotSpots ? _clashManagerSettings.HeatMapNumberOfHotSpots : _heatEllipses.Count;

        #endregion

        #region Private properties

        /// <summary>
        /// Replaced in each `ShowMap`. The hide branch of `ToggleMap` reads it, and that branch is
        /// only reached after `ShowMap` set `Showing`.
        /// </summary>
        private HeatMapLogger HeatMapLogger { get; set; }
        /// <summary>
        /// Producer/consumer queue: `ToggleMap` adds one log each time the map is hidden, and the
        /// task started in the constructor takes them off.
        /// </summary>
        readonly BlockingCollection<HeatMapLog> _heatMapJSONLogs = new BlockingCollection<HeatMapLog>();

        /// <summary>
        /// Grid visibility captured when a map is calculated and written back to the application
        /// options when the map is hidden.
        /// </summary>
        private bool GridState { get; set; }

        /// <summary>
        /// The top `NumberOfSpotsToRender` clusters in descending hotness. Index i corresponds to
        /// the label and test name "HotSpot i+1" in tagging and publishing.
        /// </summary>
        private List<Ellipse> HotSpotsToRender { get; set; }
        #endregion
        /// <summary>
        /// Starts a thread-pool task that blocks on the log queue for the lifetime of this object,
        /// so logs are written off the UI thread.
        /// </summary>
        public HeatMap()
        {
            Showing = false;
            _clashManagerSettings = SettingsModel.GetSettingsForActiveModel();
            System.Threading.Tasks.Task.Run(() => PublishLogs(_heatMapJSONLogs));
        }

        /// <summary>
        /// Names of the tests left unchecked in the heat-map test list, read from a new settings
        /// view model on every call. `GetNonHotSpotClashTests` drops tests whose display name
        /// matches one of these exactly.
        /// </summary>
        private List<string> ClashTestNamesToExclude()
        {
            var vm = new SettingsViewModel();
            var selectedViewModels = vm.HeatMapTestsToInclude;
            var clashTestNamesToExclude = new List<string>();
            foreach (var hotSpotViewModel in selectedViewModels)
            {
                if (!hotSpotViewModel.IsSelected)
                {
                    clashTestNamesToExclude.Add(hotSpotViewModel.Test.DisplayName);
                }
            }
            return clashTestNamesToExclude;
        }
        /// <summary>
        /// Ids of the checked areas. An empty array means `ShowMap` applies no area filter.
        /// </summary>
        private int[] LimitToAreas()
        {
            var vm = new SettingsViewModel();
            var selectedAreas = vm.AreasToInclude.FindAll(x => x.IsSelected);
            return selectedAreas.Select(x1 => x1.Id).ToArray();
        }

        /// <summary>
        /// When shown, hides the map, restores the grid state and queues the usage log. Otherwise
        /// it asks for options and calculates, and returns without a redraw if the dialog is
        /// declined or `ShowMap` ends early. `ShowMap` returns true even when there are no
        /// clusters, so a redraw still happens then.
        /// </summary>
        public void ToggleMap()
        {
            if (Showing)
            {
                Application.Options.Grids.Enabled = GridState;
                HeatMapLogger.StopUsageTimer();
                _heatMapJSONLogs.Add(HeatMapLogger.HeatMapLog);
                Showing = false;
            }
            else if (!ShowHeatMapDialog() || !ShowMap())
            {
                return;
            }

            ClashManagerUtils.SetClashManagerContextualIfNeeded();
            // The overlay redraw makes the render plugin call `Draw` again, or clear the overlay
            // once `Showing` is false.
            Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.OverlayRender);
        }

        /// <summary>The heat map's options (WPF); true when they were confirmed.</summary>
        private static bool ShowHeatMapDialog()
        {
            var heatMapDialog = new HeatMapDialog
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            // Setting the Win32 owner to the Navisworks main window lets `CenterOwner` place the
            // WPF dialog over the application and keeps it modal to it.
            var wih = new System.Windows.Interop.WindowInteropHelper(heatMapDialog)
            {
                Owner = Application.Gui.MainWindow.Handle
            };
            heatMapDialog.ShowInTaskbar = false;
            return heatMapDialog.ShowDialog() == true;
        }

        /// <summary>
        /// Ranks the clash clusters with the saved settings and shows the hottest in a floor plan; false when the run ended
        /// early (nothing distilled, or cancelled).
        /// </summary>
        internal bool ShowMap()
        {
            // Reloaded here so the spot count and filters reflect the stored settings at the
            // moment of calculation.
            _clashManagerSettings = SettingsModel.GetSettingsForActiveModel();

            Autodesk.Navisworks.Api.Progress clashProgress = Application.BeginProgress("HeatMap", "Calculating Heat Map");
            // The finally block closes the progress bar on every exit, including the early false
            // returns and exceptions.
            try
            {
                GridState = Application.Options.Grids.Enabled;
                HeatMapLogger = new HeatMapLogger();
                HeatMapLogger.StartExecutionTimer();
                _heatEllipses = new List<Ellipse>();
                // Regrouping is turned on for all four statuses and inserting for none. These
                // settings and the slider value are passed to the `Distiller` as given.
                var settings = new ClashTestSettings
                {
                    RegroupNew = true,
                    RegroupActive = true,
                    RegroupApproved = true,
                    RegroupReviewed = true,
                    InsertIntoNew = false,
                    InsertIntoActive = false,
                    InsertIntoReviewed = false,
                    SliderSetting = 5
                };
                var distiller = new Distiller("all clash tests", settings);
                // HotSpot tests are left out so that clashes copied into previously published
                // HotSpot tests are not clustered a second time.
                var distillate = distiller.ClassifyTests(GetNonHotSpotClashTests(ClashTestNamesToExclude()), true);
                clashProgress.Update(.30);
                var resultLookup = new Dictionary<SelectionSet, ModelItemCollection>();
                // A null distillate ends the run with false. `Showing` stays unchanged and the
                // finally block still ends the progress.
                distillate = distiller.Distill(distillate, out var _, ref resultLookup);
                if (distillate == null)
                {
                    return false;
                }

                clashProgress.Update(.80);
                var limitToAreas = LimitToAreas();
                for (var i = 0; i < distillate.ClashGroups.Count; i++)
                {
                    // Checked once per cluster. Cancelling returns false with `_heatEllipses` only
                    // partly filled and no map shown.
                    if (clashProgress.IsCanceled)
                        // Early exit
                    {
                        return false;
                    }

                    // A cluster is kept when there is no area filter, or when its center
                    // intersects at least one selected area.
                    if (limitToAreas == null || limitToAreas.Length == 0 || AreasInfo.Instance.GetAllIntersectionAreas(distillate.ClashGroups[i].ClashGroup.Center, limitToAreas).Count != 0)
                    {
                        _heatEllipses.Add(new Ellipse(distillate.ClashGroups[i]));
                    }
                }

                clashProgress.Update(.90);
                if (_heatEllipses.Count > 0)
                {
                    // Computes `Hotness` and `Color` for every cluster and reorders
                    // `_heatEllipses`; the spot ranking below depends on this.
                    SetHeatColor();

                    var flippedVp = ClashManagerUtils.GetFloorPlanViewpoint(Application.ActiveDocument.CurrentViewpoint);
                    // `ViewChange.Ignore` is passed with the floor-plan viewpoint copied into the
                    // active view.
                    Application.ActiveDocument.ActiveView.CopyViewpointFrom(flippedVp, ViewChange.Ignore);
                    var itemsToZoomTo = new ModelItemCollection();
                    // This is a deferred query, so each `Take` below sorts again.
                    // `OrderByDescending` is stable, so both passes see the same order as the list
                    // `SetHeatColor` produced.
                    var orderedEllipses = _heatEllipses.OrderByDescending(x => x.Hotness);
                    HotSpotsToRender = orderedEllipses.Take(NumberOfSpotsToRender).ToList();
                    foreach (var hotSpotToRender in orderedEllipses.Take(NumberOfSpotsToRender))
                    {
                        // Collects both sides of every clash in the rendered spots so the zoom
                        // frames all of them. A side equal to null is skipped.
                        for (var i = 0; i < hotSpotToRender.Clashes.Count(); i++)
                        {
                            if (!Equals(hotSpotToRender.Clashes[i].ClashResult.Item1, null))
                            {
                                itemsToZoomTo.Add(hotSpotToRender.Clashes[i].ClashResult.Item1);
                            }

                            if (!Equals(hotSpotToRender.Clashes[i].ClashResult.Item2, null))
                            {
                                itemsToZoomTo.Add(hotSpotToRender.Clashes[i].ClashResult.Item2);
                            }
                        }
                    }

                    ClashManagerUtils.ZoomToModelItems(itemsToZoomTo);
                    // The execution timer covers the calculation. The usage timer keeps running
                    // until `ToggleMap` hides the map.
                    HeatMapLogger.StopExecutionTimer();
                    HeatMapLogger.StartUsageTimer();
                    Showing = true;
                }
                else
                {
                    // With zero clusters, nothing is drawn and `Showing` stays false, yet the
                    // method still returns true.
                    System.Windows.Forms.MessageBox.Show("There are no clashes in this model", "Zero Clashes", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                }
            }
            finally
            {
                Application.EndProgress();
            }

            return true;
        }

        /// <summary>
        /// Tests recognized by `IsHotSpotTest`, either by name or by the marker comment.
        /// </summary>
        public static List<ClashTest> GetHotSpotClashTests()
        {
            return Application.ActiveDocument.GetClash()
                                        .TestsData.Tests.Where(x => IsHotSpotTest(x))
                                        .Cast<ClashTest>()
                                        .ToList();
        }

        /// <summary>
        /// Every test not recognized as a HotSpot test, minus those whose display name is in the
        /// exclusion list.
        /// </summary>
        public static List<ClashTest> GetNonHotSpotClashTests(List<string> clashTestsToExclude)
        {
            return Application.ActiveDocument.GetClash()
                                        .TestsData.Tests.Where(x => !IsHotSpotTest(x) && !clashTestsToExclude.Contains(x.DisplayName))
                                        .Cast<ClashTest>()
                                        .ToList();
        }

        /// <summary>
        /// Draws from the lowest rank to the highest, so HotSpot 1 is painted last and appears on
        /// top. It requires `HotSpotsToRender`, which `ShowMap` sets.
        /// </summary>
        public void Draw(View view, Graphics g)
        {
            for (int i = HotSpotsToRender.Count - 1; i >= 0; i--)
            {
                HotSpotsToRender[i].Draw(i, view, g);
            }
        }

        /// <summary>
        /// Undoes publishing in one transaction: strips "HotSpot n" text from every result and
        /// group of every non-HotSpot test, re-sorts them, then deletes all HotSpot tests.
        /// </summary>
        public void RemoveAllHeatMapPublishedData()
        {
            Application.BeginProgress("Removing HeatMap tagging and tests", "Removing HeatMap tagging and tests");
            try
            {
                using (Transaction transaction = Application.ActiveDocument.BeginTransaction("Tagging Clashes and Groups"))
                {
                    // An empty exclusion list means every non-HotSpot test is cleaned, whatever
                    // the heat-map test selection.
                    foreach (ClashTest test in GetNonHotSpotClashTests(new List<string>()))
                    {
                        ClashTest modifiedTest = test.CreateCopyWithoutChildren() as ClashTest;
                        foreach (SavedItem item in test.Children)
                        {
                            SavedItem copy = RemoveHotspotTextFromClash(item);
                            modifiedTest.Children.Add(copy);
                        }

                        // Puts the rebuilt test into the document in place of the original, at the
                        // original's index.
                        SortClashesAndUpdateDocument(test, modifiedTest);
                    }

                    DocumentClash clashDoc = Application.ActiveDocument.GetClash();
                    foreach (ClashTest hotSpotTest in GetHotSpotClashTests())
                    {
                        clashDoc.TestsData.TestsRemove(hotSpotTest);
                    }

                    transaction.Commit();
                }
            }
            finally
            {
                Application.EndProgress();
            }
        }

        /// <summary>
        /// Acts only when the click falls inside the render plugin's tag button. It then confirms
        /// the publish dialog and any overwrite, publishes, and finally calls `ToggleMap`, which
        /// hides a shown map.
        /// </summary>
        public void HeatMapClickHandler(System.Drawing.PointF clickPoint)
        {
            _clashManagerSettings = SettingsModel.GetSettingsForActiveModel();
            var buttonPosition = ClashManagerUtils.ConvertRectangleToPoints(((HeatMapPlugin)PluginHost.GetPluginRecord(domain: "PRCR", name: "Veldalin.Plugins.Navisworks.HeatMap.Render")).TagButton.CurrentScreenArea);

            // If the user did not click on the tag button then, don't show the publish details form or mark the model
            if (!PolygonUtils.IsInConvexPolygon(buttonPosition, clickPoint))
            {
                return;
            }

            var heatMapPublishView = new HeatMapPublishDialog
            {
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            };
            var wih = new System.Windows.Interop.WindowInteropHelper(heatMapPublishView)
            {
                Owner = Application.Gui.MainWindow.Handle
            };
            if (heatMapPublishView.ShowDialog() != true)
            {
                return;
            }

            // Read again after the publish dialog closes, so the checks below and `Publish` use
            // the stored settings as they are then.
            _clashManagerSettings = SettingsModel.GetSettingsForActiveModel();

            // Confirmation is asked only when HotSpot tests exist and new ones will be created.
            // `Publish` deletes existing HotSpot tests even when `HeatMapCreateClashTests` is off.
            if (GetHotSpotClashTests().Count > 0 && _clashManagerSettings.HeatMapCreateClashTests)
            {
                if (System.Windows.Forms.MessageBox.Show("This will overwrite the existing HotSpot clash tests. Would you like to proceed?", "Existing HotSpot Tests", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) != System.Windows.Forms.DialogResult.Yes)
                {
                    return;
                }
            }

            Publish();

            System.Windows.Forms.MessageBox.Show("Heat Map publish complete.", "Publish & Tagging Complete", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);

            ToggleMap();
        }

        /// <summary>
        /// Tags the clashes with their hot spot numbers and, when the settings ask for them, makes a HotSpot test for each
        /// hot spot; automatic propagation is paused meanwhile.
        /// </summary>
        internal void Publish()
        {
            Application.BeginProgress("Tagging Clashes", "Tagging clashes with HotSpot numbers...");
            try
            {
                // The redline viewpoint is built from the current view and from `_heatEllipses`'
                // projected geometry, before the document is edited.
                if (_clashManagerSettings.HeatMapCreateViewpoint)
                {
                    DrawHeatMapWithRedlines();
                }

                _heatEllipses = _heatEllipses.OrderByDescending(x => x.Hotness).ToList();
                // Automatic propagation is stopped before the copies replace the tests and is
                // restarted after commit.
                var autopropPlugin = PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.AutoPropagateClashChanges", "PRCR");
                var autoPropClashes = (PropagateClashChanges)autopropPlugin;
                autoPropClashes.StopMonitor();
                using (Transaction transaction = Application.ActiveDocument.BeginTransaction("Tagging Clashes and Groups"))
                {
                    // Since ClashTest objects are sealed classes, doing anything with them involves creating copies of all the child results and groups. A precursor to handling that is
                    // creating copies of the root level test item
                    foreach (ClashTest test in GetNonHotSpotClashTests(new List<string>()))
                    {
                        ClashTest modifiedTest = test.CreateCopyWithoutChildren() as ClashTest;
                        foreach (SavedItem item in test.Children)
                        {
                            SavedItem copy = TagClashesWithHotSpotNumbers(item);
                            modifiedTest.Children.Add(copy);
                        }

                        SortClashesAndUpdateDocument(test, modifiedTest);
                    }

                    DocumentClash clashDoc = Application.ActiveDocument.GetClash();
                    // Old HotSpot tests are removed before new ones are added, so the new "HotSpot
                    // 1..n" names do not sit beside earlier ones.
                    foreach (ClashTest hotSpotTest in GetHotSpotClashTests())
                    {
                        clashDoc.TestsData.TestsRemove(hotSpotTest);
                    }

                    if (_clashManagerSettings.HeatMapCreateClashTests)
                    {
                        // One test per rendered spot, named after its rank. Its children are
                        // unique copies of the cluster's clash results, and `TestsAddCopy` adds a
                        // copy of the whole test.
                        for (int i = 0; i < HotSpotsToRender.Count; i++)
                        {
                            ClashTest heatSpotTest = new ClashTest()
                            {
                                DisplayName = $"HotSpot {i + 1}"
                            };
                            heatSpotTest.Comments.Add(new Comment(_hotSpotTestCommentBody, CommentStatus.Approved, "Veldalin Clash Manager"));
                            heatSpotTest.Children.AddRange(HotSpotsToRender[i].Clashes.Select(x => x.ClashResult.CreateUniqueCopy()));
                            clashDoc.TestsData.TestsAddCopy(heatSpotTest);
                        }
                    }

                    transaction.Commit();
                }

                autoPropClashes.StartMonitor();
            }
            finally
            {
                Application.EndProgress();
            }
        }

        /// <summary>
        /// Returns a copy of a result or a group with earlier tags stripped. When prepending is on,
        /// each clash found in a rendered spot gets "HotSpot n" for the first, hottest, spot that
        /// contains it. Matching compares against the original, uncopied item.
        /// </summary>
        private SavedItem TagClashesWithHotSpotNumbers(SavedItem topLevelClash)
        {
            if (topLevelClash is ClashResultGroup)
            {
                ClashResultGroup copy = (topLevelClash as ClashResultGroup).CreateCopyWithoutChildren() as ClashResultGroup;
                bool removed = false;
                // Sentinel for the smallest spot number among the group's children. It is used
                // only once `removed` is true, meaning at least one child was matched.
                int hotSpotNumber = int.MaxValue;
                foreach (ClashResult item in ((ClashResultGroup)topLevelClash).Children)
                {
                    ClashResult copyItem = item.CreateUniqueCopy() as ClashResult;
                    copyItem.DisplayName = _hotSpotRegex.Replace(copyItem.DisplayName, string.Empty);
                    if (_clashManagerSettings.PrependHotSpotNumbers)
                    {
                        for (var i = 0; i < HotSpotsToRender.Count; i++)
                        {
                            // Scans every rendered spot's clashes for each child, so the cost
                            // grows with children times clashes.
                            if (HotSpotsToRender[i].Clashes.Select(x => x.OriginalClashResult).Contains(item))
                            {
                                removed = true;
                                // Keeps the lowest rank seen. For example, children in spots 3 and
                                // 1 give the group "HotSpot 1".
                                hotSpotNumber = hotSpotNumber > i + 1 ? i + 1 : hotSpotNumber;
                                copyItem.DisplayName = $"HotSpot {i + 1} {copyItem.DisplayName}";
                                break;
                            }
                        }
                    }

                    copy.Children.Add(copyItem);
                }

                // The group's own old tag is always stripped. It is re-added only when a child was
                // matched.
                copy.DisplayName = _hotSpotRegex.Replace(copy.DisplayName, string.Empty);
                if (removed && _clashManagerSettings.PrependHotSpotNumbers)
                {
                    copy.DisplayName = $"HotSpot {hotSpotNumber} {copy.DisplayName}";
                }

                return copy;
            }

            var copyModified = topLevelClash.CreateUniqueCopy() as ClashResult;
            copyModified.DisplayName = _hotSpotRegex.Replace(copyModified.DisplayName, string.Empty);
            if (_clashManagerSettings.PrependHotSpotNumbers)
            {
                for (var i = 0; i < HotSpotsToRender.Count; i++)
                {
                    if (HotSpotsToRender[i].Clashes.Select(x => x.OriginalClashResult).Contains(topLevelClash))
                    {
                        copyModified.DisplayName = $"HotSpot {i + 1} {copyModified.DisplayName}";
                        return copyModified;
                    }
                }
            }

            return copyModified;
        }

        /// <summary>
        /// Recursively copies a group or result with all "HotSpot n" text removed from its name and
        /// its children's names. Any other item type yields null.
        /// </summary>
        private SavedItem RemoveHotspotTextFromClash(SavedItem topLevelClash)
        {
            if (topLevelClash is ClashResultGroup clashGroup)
            {
                ClashResultGroup copy = clashGroup.CreateCopyWithoutChildren() as ClashResultGroup;
                foreach (ClashResult item in ((ClashResultGroup)topLevelClash).Children)
                {
                    SavedItem copyItem = RemoveHotspotTextFromClash(item);
                    copy.Children.Add(copyItem);
                }

                copy.DisplayName = _hotSpotRegex.Replace(copy.DisplayName, string.Empty);
                return copy;
            }

            if (topLevelClash is ClashResult clashResult)
            {
                ClashResult copyModified = clashResult.CreateUniqueCopy() as ClashResult;
                copyModified.DisplayName = _hotSpotRegex.Replace(copyModified.DisplayName, string.Empty);
                return copyModified;
            }

            return null;
        }

        /// <summary>
        /// Edits the given item in place, prefixing the test name to it and to its direct children
        /// only. For example, test "Mech", group "G1" and child "C1" become "Mech G1" and "Mech
        /// C1".
        /// </summary>
        private SavedItem PrependClashTestNameToClashes(SavedItem clashResultOrGroup, ClashTest parentTest)
        {
            clashResultOrGroup.DisplayName = parentTest.DisplayName + " " + clashResultOrGroup.DisplayName;
            if (clashResultOrGroup is ClashResultGroup)
            {
                foreach (SavedItem item in (clashResultOrGroup as ClashResultGroup).Children)
                {
                    item.DisplayName = parentTest.DisplayName + " " + item.DisplayName;
                }
            }

            return clashResultOrGroup;
        }

        /// <summary>
        /// Rebuilds the test's children in three blocks. First come items whose name matches the
        /// HotSpot pattern, in `OrderByNatural` order. Next come groups, by descending child count.
        /// Last come plain results, by name.
        /// </summary>
        private void SortClashesAndUpdateDocument(ClashTest originalTest, ClashTest modifiedTest)
        {
            var hotSpotClashes = new List<SavedItem>();
            var clashResults = new List<SavedItem>();
            var clashGroups = new List<SavedItem>();
            foreach (SavedItem child in modifiedTest.Children)
            {
                // The name check comes before the type check, so a tagged group sorts with the
                // HotSpot items, not with the groups.
                if (_hotSpotRegex.IsMatch(child.DisplayName))
                {
                    hotSpotClashes.Add(child.CreateCopy());
                }
                else if (child is ClashResult)
                {
                    clashResults.Add(child.CreateCopy());
                }
                else if (child is ClashResultGroup)
                {
                    clashGroups.Add(child.CreateCopy());
                }
            }

            var savedItems = new List<SavedItem>();
            savedItems.AddRange(ClashManagerUtils.OrderByNatural(hotSpotClashes, x => x.DisplayName));
            savedItems.AddRange(clashGroups.OrderByDescending(x => (x as ClashResultGroup).Children.Count));
            savedItems.AddRange(clashResults.OrderBy(x => x.DisplayName));

            ClashTest newTest = modifiedTest.CreateCopyWithoutChildren() as ClashTest;
            newTest.Children.AddRange(savedItems);
            DocumentClash doc = Application.ActiveDocument.GetClash();
            // Finds the slot by the original test object, so the original must still be in the
            // document when this is called.
            int testIndex = doc.TestsData.Tests.IndexOf(originalTest);
            doc.TestsData.TestsReplaceWithCopy(testIndex, newTest);
        }

        /// <summary>
        /// Hotness weights the model count at 0.7 and the clash count at 0.3, each divided by its
        /// maximum over all clusters. For example, with at most 4 models and 20 clashes, a cluster
        /// with 2 models and 10 clashes scores 0.35 + 0.15 = 0.5.
        /// </summary>
        private void SetHeatColor()
        {
            if (_heatEllipses.Count > 0)
            {
                double maxModel = _heatEllipses.OrderByDescending(x => x.NumberOfModels).First().NumberOfModels;
                double maxClashes = _heatEllipses.OrderByDescending(x => x.Clashes.Count()).First().Clashes.Count;
                for (var i = 0; i < _heatEllipses.Count; i++)
                {
                    _heatEllipses[i].Hotness = _heatEllipses[i].NumberOfModels / maxModel * .7 + _heatEllipses[i].Clashes.Count / maxClashes * .3;
                }

                _heatEllipses = _heatEllipses.OrderByDescending(x => x.Hotness).ToList();
                // The rendered spots run from pure red at rank 0 toward yellow, with green = i/N.
                // With N = 4, green goes 0, .25, .5 and .75.
                for (var i = 0; i < NumberOfSpotsToRender; i++)
                {
                    var greenColor = 1d * i / NumberOfSpotsToRender;
                    _heatEllipses[i].Color = new Color(1, greenColor, 0);
                }

                // The remaining clusters have green 1 and red = N/i, fading from yellow to green.
                // With N = 4, i = 4 gives red 1 and i = 8 gives red .5. Starting at i = N keeps i
                // above zero whenever N is positive.
                for (var i = NumberOfSpotsToRender; i < _heatEllipses.Count; i++)
                {
                    var redColor = 1d * NumberOfSpotsToRender / i;
                    _heatEllipses[i].Color = new Color(redColor, 1, 0);
                }
            }
        }
        /// <summary>
        /// Saves a copy of the current view under a timestamped name, with thick redline ellipses
        /// and a white rank number for each rendered spot. Spots are added from the lowest rank up,
        /// so HotSpot 1 is drawn last.
        /// </summary>
        private void DrawHeatMapWithRedlines()
        {
            SavedViewpoint savedViewpoint = new SavedViewpoint(Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy())
            {
                DisplayName = $"HeatMap {DateTime.Now.ToString("u")}"
            };
            for (int i = NumberOfSpotsToRender - 1; i >= 0; i--)
            {
                Point2D tempScreenCenter = _heatEllipses[i].ProjectedCenter;
                double tempScreenXRadius = _heatEllipses[i].ProjectedXRadius;
                double tempScreenYRadius = _heatEllipses[i].ProjectedYRadius;

                Point2D topLeft = new Point2D(tempScreenCenter.X + tempScreenXRadius, tempScreenCenter.Y + tempScreenYRadius);
                Point2D bottomRight = new Point2D(tempScreenCenter.X - tempScreenXRadius, tempScreenCenter.Y - tempScreenYRadius);
                // The label is placed at the corner given by the center minus both radii,
                // converted to camera space.
                Point2D textPosition = NavisApiNormalizer.ScreenToCameraSpace(bottomRight);

                // Draws concentric ellipses, shrinking 6 pixels per side each pass, until another
                // shrink would make the width or height zero or less. For example, a 40×24 box
                // draws 40×24 and 28×12, then stops because the height would reach 0. At least one
                // ellipse is always added.
                var inc = 6;
                while (true)
                {
                    LcOpRedlineEllipse lcOpRedlineEllipse = NavisApiNormalizer.GetLcOpRedlineEllipse(NavisApiNormalizer.ScreenToCameraSpace(topLeft), NavisApiNormalizer.ScreenToCameraSpace(bottomRight));
                    lcOpRedlineEllipse.SetLineColor(_heatEllipses[i].Color);
                    lcOpRedlineEllipse.SetLineThickness(9);
                    savedViewpoint.Redlines.Add(lcOpRedlineEllipse);
                    if (topLeft.X - inc <= bottomRight.X + inc || topLeft.Y - inc <= bottomRight.Y + inc)
                    {
                        break;
                    }

                    topLeft = new Point2D(topLeft.X - inc, topLeft.Y - inc);
                    bottomRight = new Point2D(bottomRight.X + inc, bottomRight.Y + inc);
                }

                LcOpRedlineText redlineText = NavisApiNormalizer.GetLcOpRedlineText($"{i + 1}", textPosition);
                redlineText.SetLineColor(Color.White);
                redlineText.SetLineThickness(9);
                savedViewpoint.Redlines.Add(redlineText);
            }

            Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.AddCopy(savedViewpoint);
        }

        /// <summary>
        /// A test counts as HotSpot if its name contains the pattern anywhere or any of its
        /// comments contains the marker text. A user test named "HotSpot 5 review" therefore also
        /// counts, and publishing or removal deletes it.
        /// </summary>
        private static bool IsHotSpotTest(SavedItem test)
        {
            if (_hotSpotRegex.IsMatch(test.DisplayName))
            {
                return true;
            }

            foreach (var item in test.Comments)
            {
                if (item.Body.Contains(_hotSpotTestCommentBody))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// `Take` blocks until a log arrives, so this loop idles on its own task rather than
        /// spinning. Each log is written as a structured object through the plugin host's logger.
        /// </summary>
        private void PublishLogs(BlockingCollection<HeatMapLog> bin)
        {
            while (!bin.IsCompleted)
            {
                HeatMapLog data = bin.Take();
                PluginHost.Log.Info("HeatMap performance log {@data}", data);
            }
        }
    }
}
