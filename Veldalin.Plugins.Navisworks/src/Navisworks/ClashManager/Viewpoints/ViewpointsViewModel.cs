/*
 * Turns Navisworks clash test results into saved viewpoints and keeps the dialog's options between
 * sessions. Commands call CreateViewpointsForTestsAsync. It filters each test's results by status
 * and sorts them into a two-level GroupBy/ThenBy dictionary. The clash report engine then writes
 * viewpoints for each bucket, and GrabViewpoints collects them. They are arranged, with optional
 * isolate and orient views, into a folder tree added to the document's saved viewpoints. The
 * constructor loads the options from a database table and window sizes from an XML file, and
 * CloseView saves both back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Drawing;
using Graphics = System.Drawing.Graphics;
using System.Windows.Forms;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Clash;
using Logger = Serilog.ILogger;
using Newtonsoft.Json;
using Veldalin.Plugins.Navisworks.ClashManager.Database;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;

namespace Veldalin.Plugins.Navisworks.ClashManager.Viewpoints
{
    public class ViewpointsViewModel : INotifyPropertyChanged
	{
		/// <summary>
		/// Full path of the XML file holding window settings, built once in the constructor from
		/// the plugin's common app-data folder.
		/// </summary>
		private readonly string _distillWindowModelFilePath;

		private BindingList<ClashTestViewModel> _clashTestViewModels;

		private ClashTestViewModel _selectedTest;
		/// <summary>
		/// Starts empty rather than null, so the SelectedTests getter never returns null before the
		/// view assigns a list.
		/// </summary>
		private List<ClashTestViewModel> _selectedTests = new List<ClashTestViewModel>();

		private bool _singleTestSelected;

		private RelayCommand _closeViewCommand;

		private RelayCommand _runViewpointCommand;

		private RelayCommand _runViewpointAllTestsCommand;

		#region Viewpoint Bindings

		/// <summary>
		/// Keys understood by ExtractGroupByKey; "None" falls through to its default branch and
		/// means no folder level.
		/// </summary>
		private List<string> _groupByOptions = new List<string> { "Test", "Assignment", "Status", "None" };
		private bool _includeNew = true;
		private bool _includeActive = true;
		private bool _includeReviewed = true;
		private bool _includeApproved = true;
		private bool _includeResolved = true;
		private string _groupBy = "Test";
		private string _thenBy = "None";
		private bool _placeInTimestampedFolder = true;
		private bool _includeOrientPlanviews = false;
		private bool _includeIsolateViewpoints = false;
		private bool _highlightItems = false;

        #endregion

		public DistillWindowSettings DistillWindowModel { get; private set; }

        public BindingList<ClashTestViewModel> ClashTestViewModels
		{
			get => _clashTestViewModels;
			set => SetProperty(ref _clashTestViewModels, value, nameof(ClashTestViewModels));
		}

        public ClashTestViewModel SelectedTest
        {
            get => _selectedTest;
            set => SetProperty(ref _selectedTest, value, nameof(SelectedTest));
        }

        /// <summary>
        /// After storing the list, SelectionChanged recomputes SingleTestSelected and SelectedTest
        /// from the IsSelected flags on ClashTestViewModels, not from the list that was passed in.
        /// </summary>
        public List<ClashTestViewModel> SelectedTests
        {
            get => _selectedTests;
            set
            {
                SetProperty(ref _selectedTests, value, nameof(SelectedTests));
                SelectionChanged();
            }
        }

        public bool SingleTestSelected
        {
            get => _singleTestSelected;
            set => SetProperty(ref _singleTestSelected, value, nameof(SingleTestSelected));
        }

        public Action CloseAction { get; internal set; }

		public ICommand CloseViewCommand
		{
			get
			{
				if (_closeViewCommand == null)
					_closeViewCommand = new RelayCommand(param => CloseView());
				return _closeViewCommand;
			}
		}

		/// <summary>
		/// Created on first access; the second delegate keeps the command disabled until at least
		/// one test is selected.
		/// </summary>
		public ICommand RunViewpointCommand
		{
			get
			{
				if (_runViewpointCommand == null)
					_runViewpointCommand = new RelayCommand(param => CreateViewpointsForSelectedTests(), param => CanExecuteViewpoints());
				return _runViewpointCommand;
			}
		}

		public ICommand RunViewpointAllTestsCommand
		{
			get
			{
				if (_runViewpointAllTestsCommand == null)
					_runViewpointAllTestsCommand = new RelayCommand(param => CreateViewpointsForAllTests());
				return _runViewpointAllTestsCommand;
			}
		}

		/// <summary>
		/// Order matters: the settings path must exist before GetDistillWindowModel reads it, and
		/// LoadViewpointSettings runs last so saved options overwrite the field defaults.
		/// </summary>
		public ViewpointsViewModel()
		{
			var appData = PluginHost.SherlockCommonAppData;
            
			_distillWindowModelFilePath = Path.Combine(appData, "DistillWindowSettings.xml");

			ClashTestViewModels = ConvertModelToViewModel();

			DistillWindowModel = GetDistillWindowModel();
			LoadViewpointSettings();
		}
		/// <summary>
		/// Persists both the window model and the viewpoint options before invoking CloseAction, so
		/// they are saved before the view is closed.
		/// </summary>
		public void CloseView()
		{
			SaveDistillWindowModel();
			SaveViewpointSettings();
			CloseAction();
		}

		/// <summary>
		/// Keeps exactly one row: the table is created (the statement is passed to CreateTable),
		/// existing rows are cleared, then the current options are inserted as a single JSON
		/// string. Each single quote is doubled so the JSON stays inside the SQL string literal,
		/// e.g. it's becomes it''s.
		/// </summary>
		private void SaveViewpointSettings()
		{
			var db = new NavisworksDb();
			var tableId = "Viewpoints";

			var setCreateTableStatement = $@"CREATE TABLE {tableId}(settings TEXT)";

			db.CreateTable(tableId, setCreateTableStatement);

			var viewpointSettings = ExistingSettings();

			db.ClearTableRows(tableId);

			var settingsJson = JsonConvert.SerializeObject(viewpointSettings).Replace("'", "''");
			var rowStatement = $"insert into {tableId} (settings) values ('{settingsJson}')";
			db.AddRow(tableId, rowStatement);
		}

		/// <summary>
		/// Snapshot of the bound option properties in the shape stored by SaveViewpointSettings and
		/// read by LoadViewpointSettings.
		/// </summary>
		private ViewpointsSettings ExistingSettings()
		{
			var viewpointSettings = new ViewpointsSettings
			{
				GroupBy = GroupBy,
                ThenBy = ThenBy,
				IncludeActive = IncludeActive,
                IncludeNew = IncludeNew,
                IncludeApproved = IncludeApproved,
                IncludeReviewed = IncludeReviewed,
                IncludeResolved = IncludeResolved,
				IncludeIsolateViewpoints = IncludeIsolateViewpoints,
				IncludeOrientViewpoints = IncludeOrientPlanviews,
				IncludeTimestampFolder = PlaceInTimestampedFolder,
				HighlightItems = HighlightItems
			};

			return viewpointSettings;
		}

        /// <summary>
        /// Reads the JSON from the first row of the Viewpoints table, falling back to a fresh
        /// ViewpointsSettings when nothing is stored. GroupBy is set before ThenBy because the
        /// GroupBy setter forces ThenBy to "None" when GroupBy is "None"; the saved ThenBy is then
        /// applied on top.
        /// </summary>
        private void LoadViewpointSettings()
		{
			var db = new NavisworksDb();
			var settings = db.FetchSettingsFromFirstRow<ViewpointsSettings>("Viewpoints", "settings");
			if (settings == null)
				settings = new ViewpointsSettings();

			GroupBy = settings.GroupBy;
			ThenBy = settings.ThenBy;
			IncludeActive = settings.IncludeActive;
			IncludeNew = settings.IncludeNew;
			IncludeApproved = settings.IncludeApproved;
			IncludeReviewed = settings.IncludeReviewed;
			IncludeResolved = settings.IncludeResolved;
			IncludeIsolateViewpoints = settings.IncludeIsolateViewpoints;
			IncludeOrientPlanviews = settings.IncludeOrientViewpoints;
			PlaceInTimestampedFolder = settings.IncludeTimestampFolder;
			HighlightItems = settings.HighlightItems;
		}

		public void SelectionChanged()
		{
			// Counts IsSelected flags across every test, so SingleTestSelected is true only when
			// exactly one is checked; SelectedTest is the first checked test or null.
			var selectedCount = ClashTestViewModels.Count(x => x.IsSelected);

			SingleTestSelected = selectedCount == 1;
            SelectedTest = ClashTestViewModels.FirstOrDefault(x => x.IsSelected);
		}

		bool CanExecuteViewpoints()
		{
			return ClashTestViewModels.Any(x => x.IsSelected);
		}

		/// <summary>
		/// Looks up the bucket for a GroupBy/ThenBy key pair, creating the inner dictionary and a
		/// new T as needed, so repeated calls with the same keys return the same instance that
		/// callers keep adding to.
		/// </summary>
		T getGroupForClash<T>(ref Dictionary<string, Dictionary<string, T>> groups, string groupByKey, string thenByKey) where T : new()
		{
			if (!groups.TryGetValue(groupByKey, out var _))
			{
				groups.Add(groupByKey, new Dictionary<string, T>());
			}

			if (!groups[groupByKey].TryGetValue(thenByKey, out _))
			{
				groups[groupByKey].Add(thenByKey, new T());
			}

			return groups[groupByKey][thenByKey];
		}

		/// <summary>
		/// Maps a grouping option to a bucket name for one result: the test's display name, the
		/// assignee (or "Unassigned" when none or empty), or the status name. Any other key,
		/// including "None", yields "None", which later means skip that folder level.
		/// </summary>
		string ExtractGroupByKey(IClashResult result, ClashTest test, string key)
		{
			if (key == "Test")
			{
				return test.DisplayName;
			}

			if (key == "Assignment")
			{
				return result.AssignedTo == null || result.AssignedTo.DisplayName == string.Empty ?
					"Unassigned"
					: result.AssignedTo.DisplayName;
			}

			if (key == "Status")
			{
				return result.Status.ToString();
			}

			return "None";
		}

		/// <summary>
		/// Drops result groups with no children and any result whose status has its Include flag
		/// turned off; every other result is kept.
		/// </summary>
		bool ShouldIncludeClash(IClashResult result)
		{
			if (result is ClashResultGroup group && group.Children.Count == 0)
				return false;

			if (IncludeActive == false && result.Status == ClashResultStatus.Active)
				return false;

            if (IncludeApproved == false && result.Status == ClashResultStatus.Approved)
                return false;

            if (IncludeReviewed == false && result.Status == ClashResultStatus.Reviewed)
                return false;

            if (IncludeNew == false && result.Status == ClashResultStatus.New)
                return false;

            if (IncludeResolved == false && result.Status == ClashResultStatus.Resolved)
                return false;

			return true;
		}

		/// <summary>
		/// Adds the item's Guid and, for group items, recurses so every nested child's Guid is
		/// added to the same selector.
		/// </summary>
		void AddClashToResultSelector(SavedItem child, LcClashReportResultSelector selection)
		{
			selection.AddGuid(child.Guid);

			if (child is GroupItem group)
			{
				foreach (var itemsChild in group.Children)
				{
					AddClashToResultSelector(itemsChild, selection);
				}
			}
		}

		/// <summary>
		/// The current view leaves interactive mode for the run; the finally block calls
		/// StartInteractive again.
		/// </summary>
		async Task CreateViewpointsForTestsAsync(List<ClashTestViewModel> clashTests, string progressMsg)
		{
            var progress = Autodesk.Navisworks.Api.Application.BeginProgress("Viewpoints", progressMsg);
            Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.EndInteractive();

            // WPF references
            var displaySettings = ClashDockPane.Resolve<DisplayOptionsVM>();
            var reportTab = ClashDockPane.Resolve<ReportTabVM>();

            // Store original settings to restore once finished
            var originalFormatter = reportTab.CurrentReportFormatter;

            // Picks the first formatter whose UserName contains "viewpoint" (case-sensitive); if
            // none matches, it falls back to the formatter at index 4.
            var formatters = reportTab.ReportFormatters.Where(x => x.UserName.Contains("viewpoint"));
            var formatter = formatters.Count() > 0 ? formatters.First() : reportTab.ReportFormatters.ElementAt(4);

            reportTab.CurrentReportFormatter = formatter;

            var originalViewpointMode = displaySettings.ViewpointMode;
            var originalDimSetting = displaySettings.IsolationDimOther;
            var originalHideSetting = displaySettings.IsolationHideOther;

            // Every status flag is switched on and RespectFilters turned off; status filtering for
            // this run is done by ShouldIncludeClash before results reach the selector.
            foreach (var check in reportTab.StatusFlags)
            {
                check.IsChecked = true;
            }

            reportTab.RespectFilters = false;

			try
			{
				// Two parallel dictionaries keyed the same way: one collects report selectors, the
				// other the matching results in the same order, later paired by index with the
				// report's viewpoints.
				var topLevelGrouping = new Dictionary<string, Dictionary<string, LcClashReportResultSelector>>();
                var topLevelGroupingClashes = new Dictionary<string, Dictionary<string, List<IClashResult>>>();

				var clashCount = 0;

                // Total of all children, counted before filtering, so the progress fraction
                // reaches 1 after the last child even when results are skipped.
                foreach (var test in clashTests)
                {
                    clashCount += test.NavisClashTest.Children.Count;
                }

                var totalClashCount = 0;

                var originalCameraCopy = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy();

                var originalClipPlanes = Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.GetClippingPlanes();

                // Display options are changed for the run; their original values, read just above,
                // are restored in the finally block.
                displaySettings.ViewpointMode = ViewpointModes.InteractiveNavisworks;
                displaySettings.IsolationDimOther = false;
                displaySettings.IsolationHideOther = false;

                var resultsTab = ClashDockPane.Resolve<ResultsTabVM >();
                var startActive = resultsTab.IsActive;
				resultsTab.IsActive = true;
                var testVM = ClashDockPane.Resolve<TestsVM>();

                // Loop through each clash test
                foreach (var clashTest in clashTests)
                {
					// Each test has its own try, so a failing test is logged and reported to the
					// user while the remaining tests are still processed.
					try
					{
						// Cancellation is checked once per test, so a test that has started is
						// finished before the loop stops.
						if (progress.IsCanceled)
							break;

						var clashTestVM = testVM.Service.Tests.FindTestVmFromTest(clashTest.NavisClashTest);

						testVM.CurrentTest = clashTestVM;

						var test = clashTest.NavisClashTest;

						// Non-result children and filtered results still advance totalClashCount,
						// keeping progress in step with clashCount. Example: 3 of 4 children done
						// gives 0.75.
						for (int i = 0; i < clashTest.NavisClashTest.Children.Count; ++i)
						{
							var child = test.Children[i];

							// Rare, but some codes might be groups
							if (child is IClashResult clash)
							{
								if (ShouldIncludeClash(clash) == false)
								{
									continue;
								}
								
								// The same key function is used for both levels, so with GroupBy
								// "Status" and ThenBy "Assignment" a result lands in, e.g.,
								// ["New"]["Unassigned"].
								var groupByKey = ExtractGroupByKey(clash, test, _groupBy);
								var thenByKey = ExtractGroupByKey(clash, test, _thenBy);

								var topLevelGroup = getGroupForClash(ref topLevelGrouping, groupByKey, thenByKey);
								var topLevelClashGroup = getGroupForClash(ref topLevelGroupingClashes, groupByKey, thenByKey);

								AddClashToResultSelector(child, topLevelGroup);

								topLevelClashGroup.Add(clash);
							}

							totalClashCount++;

							progress.Update((double)(totalClashCount / (float)clashCount));
						}
					}
					catch (Exception ex)
					{
						PluginHost.Log.Error(ex, "Failed to create Viewpoints for clash test {clashTest}", clashTest?.NavisClashTest?.DisplayName);
						MessageBox.Show("Creating Viewpoints for clash test " + clashTest.NavisClashTest.DisplayName +
							" has failed, please retry and if the problem persists reach out to Veldalin support", "Viewpoints Failed",
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
                }

                LcClClashReport.SetCurrentGroupMode(0);
                LcClClashReport.SetCurrentFilterMode(false);
				LcClClashReport.SetCurrentReportDriver(1);

				LcClClashReport.SetViewpointsRespectHighlighting(HighlightItems);

                // The "u" format gives a sortable date-time in the folder name, which the whole
                // output tree is built under.
                var timestampedFolder = new FolderItem
                {
                    DisplayName = $"Clashes {DateTime.Now:u}"
                };

                // Captured after the collection loop; isolate and orient steps jump back to this
                // view and clipping state after each capture.
                var previousViewpoint =
                    Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy();

                var previousClippingPlanes =
                    Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.GetClippingPlanes();

				SavedViewpoint resetViewpoint = null;

                // Loop through each grouping and create desired output folders and viewpoints
                foreach (var topLevelKey in topLevelGrouping.Keys)
                {
                    var groupByFolder = new FolderItem
                    {
                        DisplayName = topLevelKey
                    };

                    foreach (var thenByKey in topLevelGrouping[topLevelKey].Keys)
                    {
                        // The keys are joined with no separator; GrabViewpoints later finds the
                        // folders the report writes by looking for this text in parentheses.
                        var filter = $"{topLevelKey}{thenByKey}";

                        LcClClashReport.WriteReport(
                            (LcOpState) Autodesk.Navisworks.Api.Application.ActiveDocument.State,
                            new Autodesk.Navisworks.Clash.ClashGUIProxy(), topLevelGrouping[topLevelKey][thenByKey],
                            filter);

                        // Also fills resetViewpoint from the first group that has one; once set it
                        // is kept for later buckets.
                        var clashViewpoints = GrabViewpoints(filter, ref resetViewpoint);

                        var allViewpoints = new List<SavedViewpoint>();

                        var results = topLevelGroupingClashes[topLevelKey][thenByKey];

                        // Pairs the i-th report viewpoint with the i-th collected result, relying
                        // on the report emitting viewpoints in the order clashes were added.
                        for (int i = 0; i < clashViewpoints.Count; i++)
                        {
                            allViewpoints.Add(clashViewpoints[i]);

                            if (_includeIsolateViewpoints)
                            {
                                // Jumps to the clash view, applies a section box around the
                                // result's bounding box, and captures that as a new viewpoint.
                                // Redlines from the source viewpoint are copied into it before the
                                // view jumps back to previousViewpoint.
                                Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CopyViewpointFrom(
                                    clashViewpoints[i].Viewpoint, ViewChange.JumpTo);

                                var originalRedlines = clashViewpoints[i].Redlines;

                                ClashManagerUtils.ApplySectionBox(results[i].BoundingBox, true);

                                var newVp = new SavedViewpoint(Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CreateViewpointCopy())
                                {
                                    DisplayName = clashViewpoints[i].DisplayName + " - Isolate"
                                };

                                for (int r = 0; r < originalRedlines.Size(); r++)
                                {
                                    newVp.Redlines.Add(originalRedlines.ItemAt(r));
                                }

                                allViewpoints.Add(newVp);

                                Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CopyViewpointFrom(previousViewpoint,
                                    ViewChange.JumpTo);
                            }
                        }

                        // Orient views start from the overall plan view; each one adds an arrow at
                        // the clash centre, frames the clashing items (or the clash box widened by
                        // 50 feet in XY when there are none), and clips the level above.
                        if (IncludeOrientPlanviews)
                        {
                            var orientFunctions = new OrientFunctions();
                            orientFunctions.JumpToOverallPlanview();

                            for (int i = 0; i < clashViewpoints.Count; i++)
                            {
								var clash = results[i];

								if (clash != null)
								{
									var items = new ModelItemCollection();

									// Result groups contribute both items of every child clash; a
									// single clash contributes its own two items.
									if (clash is ClashResultGroup group)
									{
										foreach (ClashResult child in group.Children)
										{
											ClashManagerUtils.AddIfNotNull(items, child.Item1);
											ClashManagerUtils.AddIfNotNull(items, child.Item2);
										}
									}
									else if (clash is ClashResult singleClash)
									{
										ClashManagerUtils.AddIfNotNull(items, singleClash.Item1);
										ClashManagerUtils.AddIfNotNull(items, singleClash.Item2);
									}

									orientFunctions.AddArrows(new List<Point3D>() { clash.Center });

									if (items.Count > 0)
									{
										orientFunctions.ZoomTo(items);
										orientFunctions.ClipLevelAbove(items.BoundingBox().Max);
									}
									else
									{
										ClashManagerUtils.ZoomToBoundingBox(ClashManagerUtils.ExpandBoxXY(clash.BoundingBox, ClashManagerUtils.ConvertFeetToDocumentUnits(50d)));
										orientFunctions.ClipLevelAbove(clash.BoundingBox.Max);
									}

									// Pauses 100 ms before the current view is captured as the
									// orient viewpoint.
									await Task.Delay(100);

									// Puts each orient view right after its clash's views. Without
									// isolate views, i=0 gives 1 and i=1 gives 3 in
									// [c0,o0,c1,o1,…]. With isolate views, i=0 gives 2 and i=1
									// gives 5 in [c0,iso0,o0,c1,iso1,o1,…].
									var insertIndex = i + (IncludeIsolateViewpoints ? 2 + 2 * i : 1 + i);

									allViewpoints.Insert(
										insertIndex,
										orientFunctions.GetArrowRedlinesViewpointOnCurrentView(
											clashViewpoints[i].DisplayName + " - Orient",
											false));

                                    // Restores the clipping planes captured before grouping so the
                                    // next clash starts unclipped by the previous ClipLevelAbove.
                                    Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.SetClippingPlanes(previousClippingPlanes);
                                }
                            }

                            Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.CopyViewpointFrom(previousViewpoint,
                                ViewChange.JumpTo);
                        }

                        // Folder nesting follows the keys: a ThenBy folder is made only when its
                        // key isn't "None", and it goes under the GroupBy folder unless that key
                        // is "None". Otherwise the viewpoints go straight into whichever of those
                        // folders applies.
                        if (thenByKey != "None")
                        {
                            var thenByFolder = new FolderItem
                            {
                                DisplayName = thenByKey
                            };

                            thenByFolder.Children.AddRange(allViewpoints);

                            if (topLevelKey != "None")
                            {
                                groupByFolder.Children.Add(thenByFolder);
                            }
                            else
                            {
                                timestampedFolder.Children.Add(thenByFolder);
                            }
                        }
                        else
                        {
                            foreach (var viewpoint in allViewpoints)
                            {
                                if (topLevelKey != "None")
                                {
                                    groupByFolder.Children.Add(viewpoint);
                                }
                                else
                                {
                                    timestampedFolder.Children.Add(viewpoint);
                                }
                            }
                        }
                    }

                    if (topLevelKey != "None")
                    {
                        timestampedFolder.Children.Add(groupByFolder);
                    }
                }

                // The first "Reset Appearance" view found in the report output is placed at the
                // top of the result tree.
                if (resetViewpoint != null)
                {
                    timestampedFolder.Children.Insert(0, resetViewpoint);
                }

                // With the option off, each top-level child is added to the document's root
                // individually instead of the whole timestamped folder.
                if (PlaceInTimestampedFolder)
                {
                    Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.AddCopy(timestampedFolder);
                }
                else
                {
                    foreach (var child in timestampedFolder.Children)
                    {
                        Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.AddCopy(child);
                    }
                }
            }
			catch (Exception ex)
			{
				PluginHost.Log.Error(ex, "Failed to create viewpoints");
			}
			finally
			{
				Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.StartInteractive();

				displaySettings.ViewpointMode = originalViewpointMode;
				displaySettings.IsolationHideOther = originalHideSetting;
				displaySettings.IsolationDimOther = originalDimSetting;
				reportTab.CurrentReportFormatter = originalFormatter;

				Autodesk.Navisworks.Api.Application.EndProgress();
			}
        }

        /// <summary>
        /// Finds root-level folders whose names contain "(suffix)". It flattens their viewpoints
        /// into one list, keeps the first reset viewpoint if none is held yet, and then removes
        /// those folders from the document. Example: suffix "Test AUnassigned" matches a folder
        /// named "… (Test AUnassigned)".
        /// </summary>
        List<SavedViewpoint> GrabViewpoints(string suffix, ref SavedViewpoint resetViewpoint)
        {
            var groups = Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.RootItem.Children
                .Where(x => x.DisplayName.Contains($"({suffix})")).ToList();

            var viewpoints = new List<SavedViewpoint>();

            foreach (var group in groups)
            {
                viewpoints.AddRange(FlattenViewpoints(group as FolderItem));

				if (resetViewpoint == null)
				{
                    resetViewpoint = FindResetViewpoint(group as FolderItem);
                }

            }

            // Removal happens after all groups are read, so the folders are gone by the time the
            // copies are returned.
            foreach (var group in groups)
            {
                Autodesk.Navisworks.Api.Application.ActiveDocument.SavedViewpoints.Remove(group);
            }

            return viewpoints;
        }

        /// <summary>
        /// Depth-first search for a viewpoint whose name contains "Reset Appearance", returning a
        /// copy. When it meets a child folder it returns that folder's result, even null, so later
        /// siblings are not searched.
        /// </summary>
        SavedViewpoint FindResetViewpoint(FolderItem folder)
        {
            foreach (var child in folder.Children)
            {
                if (child.IsGroup)
                {
                    return FindResetViewpoint(child as FolderItem);
                }
                else
                {
                    if (child.DisplayName.Contains("Reset Appearance"))
                    {
                        return child.CreateCopy() as SavedViewpoint;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Collects copies of every viewpoint in the folder tree in order, skipping "Reset
        /// Appearance" views and removing " - Overview" from names, e.g. "Clash1 - Overview"
        /// becomes "Clash1".
        /// </summary>
        List<SavedViewpoint> FlattenViewpoints(FolderItem folder)
        {
            var viewpoints = new List<SavedViewpoint>();

            foreach (var child in folder.Children)
            {
                if (child.IsGroup)
                {
                    viewpoints.AddRange(FlattenViewpoints(child as FolderItem));
                }
                else
                {
                    if (child.DisplayName.Contains("Reset Appearance")) continue;

                    var copyToKeep = child.CreateCopy() as SavedViewpoint;

                    copyToKeep.DisplayName = copyToKeep.DisplayName.Replace(" - Overview", "");

                    viewpoints.Add(copyToKeep);
                }
            }

            return viewpoints;
        }

		/// <summary>
		/// Returns two collections: index 0 holds the first item of each clash and index 1 the
		/// second, gathered from every child for result groups.
		/// </summary>
		ModelItemCollection[] GetItemsFromClash(IClashResult result)
        {
			var itemsLeft = new ModelItemCollection();
			var itemsRight = new ModelItemCollection();
            
			if (result is ClashResultGroup group)
			{
				foreach (ClashResult child in group.Children)
				{
					ClashManagerUtils.AddIfNotNull(itemsLeft, child.Item1);
					ClashManagerUtils.AddIfNotNull(itemsRight, child.Item2);
				}
			}
			else if (result is ClashResult clash)
			{
				ClashManagerUtils.AddIfNotNull(itemsLeft, clash.Item1);
				ClashManagerUtils.AddIfNotNull(itemsRight, clash.Item2);
			}

			return new ModelItemCollection[2] { itemsLeft, itemsRight };
		}

		/// <summary>
		/// Clears temporary colour overrides on both sides of the clash, skipping any side that has
		/// no items.
		/// </summary>
		void EndHighlightingItems(IClashResult result)
		{
			var items = GetItemsFromClash(result);

			if (items[0].Count > 0)
			{
				Autodesk.Navisworks.Api.Application.ActiveDocument.State.OverrideTempColorReset(items[0]);
			}

			if (items[1].Count > 0)
			{
				Autodesk.Navisworks.Api.Application.ActiveDocument.State.OverrideTempColorReset(items[1]);
			}
		}

		/// <summary>
		/// Colours the first items red and the second items green as temporary overrides;
		/// EndHighlightingItems removes them.
		/// </summary>
		void BeginHighlightingItems(IClashResult result)
		{
			var items = GetItemsFromClash(result);

			if (items[0].Count > 0)
			{
				Autodesk.Navisworks.Api.Application.ActiveDocument.State.OverrideTempColor(items[0], Autodesk.Navisworks.Api.Color.Red);
			}

			if (items[1].Count > 0)
			{
				Autodesk.Navisworks.Api.Application.ActiveDocument.State.OverrideTempColor(items[1], Autodesk.Navisworks.Api.Color.Green);
			}
		}

		/// <summary>
		/// Runs over every test regardless of selection. Failures are handled inside the called
		/// method, so the completion message appears even after errors or cancellation.
		/// </summary>
		private async void CreateViewpointsForAllTests()
		{
			var clashTests = ClashTestViewModels.ToList();
			await CreateViewpointsForTestsAsync(clashTests, "Creating Viewpoints For All Tests");

			MessageBox.Show("Viewpoints Complete", "Viewpoints Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
		}

        private async void CreateViewpointsForSelectedTests()
        {
            var clashTests = ClashTestViewModels.Where(x => x.IsSelected).ToList();
			await CreateViewpointsForTestsAsync(clashTests, "Creating Viewpoints For Selected Tests");

			MessageBox.Show("Viewpoints Complete", "Viewpoints Complete", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

		/// <summary>
		/// Wraps each of the document's clash tests in a view model with fresh settings keyed by
		/// the test's display name, keeping the document's order.
		/// </summary>
		private BindingList<ClashTestViewModel> ConvertModelToViewModel()
		{
			var clashTests = Autodesk.Navisworks.Api.Application.ActiveDocument.GetClash().TestsData.Tests;
			var clashTestVMs = new BindingList<ClashTestViewModel>();

			for (var i = 0; 
			i < clashTests.Count; ++i)
			{
				var clashTestSettings = new DistillSettings.ClashTestSettings(clashTests[i].DisplayName);
				var clashTest = (ClashTest)clashTests[i];
				var clashTestVM = new ClashTestViewModel(clashTest, clashTestSettings);
				clashTestVMs.Add(clashTestVM);
			}

			return clashTestVMs;
		}

		/// <summary>
		/// Converts the monitor's working area from pixels to 96-DPI units, e.g. 1920 px at 144 DPI
		/// gives 1920 × 96 / 144 = 1280. Saved sizes larger than that are clamped to it.
		/// </summary>
		private DistillWindowSettings GetDistillWindowModel()
		{
			// Get the screen size
			var gfx = Graphics.FromHwnd(Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle);
			var dpiSetting = Screen.FromHandle(Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle);

			var screenWidth = dpiSetting.WorkingArea.Size.Width * (96f / gfx.DpiX);
			var screenHeight = dpiSetting.WorkingArea.Size.Height * (96f / gfx.DpiY);

			gfx.Dispose();

			var model = FileUtils.LoadAndDeserializeXMLFile<DistillWindowSettings>(_distillWindowModelFilePath);

			// Make sure the dimensions are not larger than the screen
			// if they are, something might have been corrupted, set
			// the window dimensions to be smaller than the screen
			model.Width = model.Width > screenWidth ? screenWidth : model.Width;
			model.Height = model.Height > screenHeight ? screenHeight : model.Height;

			return model;
		}

		private bool SaveDistillWindowModel()
		{
			return FileUtils.SerializeAndSaveToXMLFile(DistillWindowModel, _distillWindowModelFilePath);
		}

		#region ViewModel Methods

		/// <summary>
		/// Raises PropertyChanged and returns true only when the value actually changes; an equal
		/// value leaves the field and listeners untouched.
		/// </summary>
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

		#endregion

		#region VIewpoint Options

		public List<string> GroupByOptions
		{
			get => _groupByOptions;
			set => SetProperty(ref _groupByOptions, value, nameof(GroupByOptions));
		}

		public bool IncludeNew
		{
			get => _includeNew;
			set => SetProperty(ref _includeNew, value, nameof(IncludeNew));
		}

		public bool IncludeActive
		{
			get => _includeActive;
			set => SetProperty(ref _includeActive, value, nameof(IncludeActive));
		}

		public bool IncludeReviewed
		{
			get => _includeReviewed;
			set => SetProperty(ref _includeReviewed, value, nameof(IncludeReviewed));
		}

		public bool IncludeApproved
		{
			get => _includeApproved;
			set => SetProperty(ref _includeApproved, value, nameof(IncludeApproved));
		}

		public bool IncludeResolved
		{
			get => _includeResolved;
			set => SetProperty(ref _includeResolved, value, nameof(IncludeResolved));
		}

		public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Lists the grouping options other than the current GroupBy, e.g. GroupBy "Status" gives
        /// Test, Assignment, None; with GroupBy "None" only "None" is offered.
        /// </summary>
        public List<string> ThenByOptions
		{
			get
			{
				if (GroupBy == "None")
					return new List<string> { "None" };

				return GroupByOptions.Where(x => x != GroupBy).ToList();
			}
		}

		public string GroupBy
		{
			get => _groupBy;
			// ThenByOptions change is raised on every assignment, even an unchanged one, and
			// "None" also resets ThenBy so the two levels stay consistent.
			set
			{
				SetProperty(ref _groupBy, value, nameof(GroupBy));
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ThenByOptions)));

				if (value == "None")
					ThenBy = "None";
			}
		}

		public string ThenBy
		{
			get => _thenBy;
			set => SetProperty(ref _thenBy, value, nameof(ThenBy));
		}

		public bool PlaceInTimestampedFolder
		{
			get => _placeInTimestampedFolder;
			set => SetProperty(ref _placeInTimestampedFolder, value, nameof(PlaceInTimestampedFolder));
		}

		public bool IncludeOrientPlanviews
		{
			get => _includeOrientPlanviews;
			set => SetProperty(ref _includeOrientPlanviews, value, nameof(IncludeOrientPlanviews));
		}

		public bool IncludeIsolateViewpoints
		{
			get => _includeIsolateViewpoints;
			set => SetProperty(ref _includeIsolateViewpoints, value, nameof(IncludeIsolateViewpoints));
		}

		public bool HighlightItems
		{
			get => _highlightItems;
			set => SetProperty(ref _highlightItems, value, nameof(HighlightItems));
		}

		#endregion
	}
}
