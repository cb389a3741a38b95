/*
 * Runs the show-in-plan workflow and its undo. ShowModelItemInPlan saves the clash display flags,
 * view, background and visibility. It then builds arrows for the items, jumps to a floor-plan
 * view, may clip above the next grid level, paints the background black, hides unrelated models
 * and zooms in. RevertToViewpoint restores what was saved and queues a timing log. The copiers,
 * PreviousViewpoint, HiddenModelItems and ModelItemsToHideAfter are shared between the two, so a
 * show must come before a revert. Logs go to a background task through a blocking collection.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop;
using Veldalin.Plugins.Navisworks.ClashManager.Orient.Logging;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
    public class OrientFunctions
    {
        /// <summary>
        /// True while the other models are hidden by this class; ShowHiddenModelItems flips it, and
        /// RevertToViewpoint only unhides and rehides when it is set.
        /// </summary>
        private bool _areItemsHidden;
        /// <summary>
        /// RevertToViewpoint adds to it; the PublishLogs task started in the constructor takes from
        /// it.
        /// </summary>
        private BlockingCollection<OrientLog> _orientJSONLogs = new BlockingCollection<OrientLog>();
        public ModelItemCollection SelectedItems { get; private set; }

        public List<Arrow> Arrows { get; private set; }

        public bool GridState { get; set; }

        public BackgroundCopier BackgroundCopier { get; private set; }
        
        /// <summary>
        /// Holds display names of root items rather than items, so restoring matches models by name
        /// in GetRootItemsOfFiles.
        /// </summary>
        private List<string> HiddenModelItems { get; set; }
        
        public Viewpoint PreviousViewpoint { get; private set; }

        /// <summary>
        /// This contains information on where every arrow was. This takes into account the 
        /// possibility that the RedlineTailPoint may have changed if the view has moved
        /// </summary>
        public SavedViewpoint PreviousViewpointWithRedlines { get; private set; }

        private OrientLogger OrientLogger { get; set; }
        
        private ClashDisplaySettingsCopier ClashDisplaySettingsCopier { get; set; }

        public OrientFunctions()
        {
            OrientLogger = new OrientLogger();
            
            // Starts the consumer for the life of the object; it blocks on Take until a log
            // arrives.
            Task.Run(() => { this.PublishLogs(this._orientJSONLogs); });

            _areItemsHidden = false;
        }

        public IEnumerable<ModelItem> ModelItemsToHideAfter { get; private set; }

        public void JumpToOverallPlanview()
        {
            var planview = ClashManagerUtils.GetFloorPlanViewpoint(Application.ActiveDocument.CurrentViewpoint);
            Application.ActiveDocument.ActiveView.CopyViewpointFrom(planview, ViewChange.JumpCut);
            ClashManagerUtils.ZoomToModelItems(Application.ActiveDocument.Models.RootItems);
        }

        public void AddArrows(List<Point3D> arrows)
        {
            // Reuses the list and drops old arrows, so Arrows holds just the given points
            // afterwards.
            if (Arrows == null)
            {
                Arrows = new List<Arrow>();
            }

            Arrows.Clear();

            var activeView = Application.ActiveDocument.ActiveView;

            foreach (var point in arrows)
            {
                Arrows.Add(new Arrow(point, activeView));
            }
        }

        public void ClipLevelAbove(Point3D bbCenter)
        {
            var activeView = Application.ActiveDocument.ActiveView;
            var activeGrid = Application.ActiveDocument.Grids.ActiveSystem;

            // Without an active grid, or with no level above the point, clipping is left as it is.
            if (activeGrid != null)
            {
                // Keeps levels whose absolute height (elevation plus grid origin Z) is above the
                // point, lowest first; e.g. with origin Z 0 and levels at 0, 12 and 24, a point at
                // Z 5 picks 12.
                var levels = activeGrid.Levels.Where(x => x.Elevation + activeGrid.Origin.Z - bbCenter.Z > 0)
                    .OrderBy(x => x.Elevation);
                if (levels.Count() > 0)
                {
                    var level = levels.First();
                    var currentProjectSettings = SettingsModel.GetSettingsForActiveModel();
    
                    // Example: level 12, origin Z 0 and OrientOffset 1 give offset 11, written as
                    // Distance -11 on a plane with normal (0, 0, -1).
                    var offset = level.Elevation + activeGrid.Origin.Z - currentProjectSettings.OrientOffset;
                    // Invariant culture keeps the decimal point a '.' in the JSON whatever the
                    // user's locale.
                    var bTextJSON = 
                        "{\"Type\":\"ClipPlaneSet\"," +
                        "\"Version\":1," +
                        "\"Planes\":[" +
                        "{" +
                        "\"Type\":\"ClipPlane\"," +
                        "\"Version\":1," +
                        "\"Normal\":[" +
                        "0," +
                        "0," +
                        "-1" +
                        "]," +
                        $"\"Distance\":{(-1 * offset).ToString(CultureInfo.InvariantCulture)}," +
                        "\"Enabled\":true" +
                        "}" +
                        "]," +
                        "\"Linked\":false," +
                        "\"Enabled\":true}";
                    
                    activeView.SetClippingPlanes(bTextJSON);
                }
            }
        }

        public void ZoomTo(ModelItemCollection modelItemsToShow)
        {
            // Expands the combined box by 50 feet in X and Y, converted to document units, before
            // zooming.
            ClashManagerUtils.ZoomToBoundingBox(
                ClashManagerUtils.ExpandBoxXY(
                    modelItemsToShow.BoundingBox(), 
                    ClashManagerUtils.ConvertFeetToDocumentUnits(50)));
        }

        public void ShowSelectedModelItemInPlan()
        {
            var modelItemsToShow = new ModelItemCollection();
            // Copies the selection into a new collection, so later selection changes do not alter
            // the items being shown.
            Application.ActiveDocument.CurrentSelection.SelectedItems.CopyTo(modelItemsToShow);
            this.ShowModelItemInPlan(modelItemsToShow);
        }

        public void ShowModelItemInPlan(
            ModelItemCollection modelItemsToShow, 
            List<Point3D> overrideArrowPoints = null,
            bool autoSection = true)
        {
            // This timer covers the setup; the usage timer started at the end runs until
            // RevertToViewpoint.
            this.OrientLogger.StartExecutionTimer();
            // A new copier per show; it must exist before RevertToViewpoint restores the flags.
            ClashDisplaySettingsCopier = new ClashDisplaySettingsCopier();
            ClashDisplaySettingsCopier.SaveCurrentSettings();
            ClashDisplaySettingsCopier.ApplyDisableClashViewpointSettings();
            
            var currentDocument = Application.ActiveDocument;
            SelectedItems = modelItemsToShow;
            var activeView = Application.ActiveDocument.ActiveView;
            Arrows = new List<Arrow>();
            var rootLevelItemsToHide = new ModelItemCollection();
            var modelsToShow = new HashSet<Model>();

            // Tracks the item with the highest top; its centre drives ClipLevelAbove. With no
            // items, the default Point3D is used.
            var maxZ = -1000000.0;
            var centerOfElementWithMaxZ = new Point3D();

            foreach (var item in SelectedItems)
            {
                var boundingBox = item.BoundingBox();

                if (boundingBox.Max.Z > maxZ)
                {
                    maxZ = boundingBox.Max.Z;
                    centerOfElementWithMaxZ = boundingBox.Center;
                }

                // When arrow points are supplied, no per-item arrows are made.
                if (overrideArrowPoints == null)
                {
                    Arrows.Add(new Arrow(boundingBox.Center, activeView));

                }

                ClashManagerUtils.AddIfNotNull(modelsToShow, ClashManagerUtils.GetRootModel(item));
            }

            if (overrideArrowPoints != null)
            {
                foreach (var point in overrideArrowPoints)
                {
                    Arrows.Add(new Arrow(point, activeView));
                }
            }
            
            this.OrientLogger.SetNumberOfUniqueModels(modelsToShow.Count());
            // Counts arrows, which equals the item count only when no override points are given.
            this.OrientLogger.SetNumberOfModelItems(Arrows.Count());

            foreach (var model in modelsToShow)
            {
                rootLevelItemsToHide.Add(model.RootItem);
            }

            // Saved before the plan jump; RevertToViewpoint animates back to it.
            PreviousViewpoint = currentDocument.CurrentViewpoint.CreateCopy();

            var planview = ClashManagerUtils.GetFloorPlanViewpoint(currentDocument.CurrentViewpoint);
            // Built while the 3D view is still active, so the redlines mark where the arrows are
            // in that view.
            PreviousViewpointWithRedlines = this.GetArrowRedlinesViewpointOnCurrentView("Orient - 3D View", true);

            currentDocument.ActiveView.CopyViewpointFrom(planview, ViewChange.JumpCut);

            if (autoSection)
            {
                ClipLevelAbove(centerOfElementWithMaxZ);
            }

            // Captured before the background is painted black below.
            BackgroundCopier = new BackgroundCopier(LcOpBackgroundElement.Get((LcOpState)Application.ActiveDocument.State));

            currentDocument.SetPlainBackground(new Color(0, 0, 0));

            HiddenModelItems = new List<string>();

            foreach (var model in ClashManagerUtils.GetActiveDocumentModels())
            {
                // Only models that are visible and hold none of the shown items are recorded, so
                // models hidden beforehand stay hidden on revert.
                if (!modelsToShow.Contains(model) && !model.RootItem.IsHidden)
                {
                    HiddenModelItems.Add(model.RootItem.DisplayName);
                }
            }

            var viewModel = new SettingsViewModel();
            var setsToShow = viewModel.SetsToPersist;

            var modelItemsInViews = ClashManagerUtils.GetModelItemsFromSelectionSets(setsToShow);
            // Read before the sets are made visible, so revert can hide again the items that were
            // hidden before.
            this.ModelItemsToHideAfter = modelItemsInViews.Where(x => x.IsHidden).ToList();

            _areItemsHidden = true;
            currentDocument.Models.SetHidden(this.GetRootItemsOfFiles(this.HiddenModelItems), true);

            foreach (var set in setsToShow)
            {
                LcOpSelectionSetsElement.MakeVisible((LcOpState)Application.ActiveDocument.State, set);
            }

            ClashManagerUtils.ZoomToBoundingBox(ClashManagerUtils.ExpandBoxXY(modelItemsToShow.BoundingBox(), ClashManagerUtils.ConvertFeetToDocumentUnits(50)));
            this.OrientLogger.StopExecutionTimer();
            this.OrientLogger.StartUsageTimer();
        }

        public void ShowHiddenModelItems()
        {
            // Toggles the recorded models; a second call hides them again.
            _areItemsHidden = !_areItemsHidden;
            Application.ActiveDocument.Models.SetHidden(this.GetRootItemsOfFiles(HiddenModelItems), _areItemsHidden);
        }

        public SavedViewpoint GetArrowRedlinesViewpointOnCurrentView(string viewpointName, bool rememberHidden)
        {
            var savedViewpoint = new SavedViewpoint(Application.ActiveDocument.ActiveView.CreateViewpointCopy())
            {
                DisplayName = viewpointName
            };

            if (rememberHidden)
            {
                savedViewpoint = ClashManagerUtils.SetRememberHiddenAndColors(savedViewpoint);
            }

            // Each arrow is reprojected on the active view first; if that fails, it keeps its last
            // points.
            foreach (var arrow in Arrows)
            {
                arrow.UpdateArrowWithView(Application.ActiveDocument.ActiveView);
                // The redline runs from the shaft end to the tip, with both screen points
                // converted to camera space.
                var redline = NavisApiNormalizer.GetLcOpRedlineArrow(
                    NavisApiNormalizer.ScreenToCameraSpace(arrow.RedlineTailPoint, false),
                    NavisApiNormalizer.ScreenToCameraSpace(arrow.RedlineTipPoint, false), false);

                redline.SetLineThickness(7);
                redline.SetLineColor(Color.Red);
                savedViewpoint.Redlines.Add(redline);
            }

            return savedViewpoint;
        }

        public void RevertToViewpoint()
        {
            // Skipped when ShowHiddenModelItems has already shown the models; then the items in
            // ModelItemsToHideAfter are not hidden again either.
            if (_areItemsHidden)
            {
                Application.ActiveDocument.Models.SetHidden(this.GetRootItemsOfFiles(HiddenModelItems), false);
                Application.ActiveDocument.Models.SetHidden(this.ModelItemsToHideAfter, true);
            }

            // The editable background settings receive the colours saved before the plan view
            // painted it black.
            var backgroundCopier = LcOpBackgroundElement.Get((LcOpState)Application.ActiveDocument.State).EditSettings();
            this.BackgroundCopier.ApplySavedSettings(ref backgroundCopier);

            this.ClashDisplaySettingsCopier.ApplySavedSettings();

            this.OrientLogger.StopUsageTimer();
            _areItemsHidden = false;
            
            // Animates back, unlike the jump cut used to enter plan view.
            Application.ActiveDocument.ActiveView.CopyViewpointFrom(PreviousViewpoint, ViewChange.Animate);

            // Queued for the PublishLogs task rather than logged on this thread.
            this._orientJSONLogs.Add(this.OrientLogger.OrientLog);
        }

        private ModelItemCollection GetRootItemsOfFiles(List<string> displayNames)
        {
            var items = new ModelItemCollection();

            foreach (var model in ClashManagerUtils.GetActiveDocumentModels())
            {
                foreach (var displayName in displayNames)
                {
                    // Matches by display name, so every model sharing a recorded name is included.
                    if (model.RootItem.DisplayName == displayName)
                    {
                        items.Add(model.RootItem);
                    }
                }
            }

            return items;

        }

        private void PublishLogs(BlockingCollection<OrientLog> bin)
        {
            // Take blocks until a log is added; the loop ends only once the collection is marked
            // complete and drained.
            while (!bin.IsCompleted)
            {
                var m = bin.Take();

                PluginHost.Log.Info("Orient performance log {@data}", m);
            }
        }
    }
}
