/*
 * Draws six triangular drag handles over the active Navisworks view, one at the centre of each
 * face of a box passed through ClashManagerUtils.ApplySectionBox around an isolated clash or
 * selection, and manages ribbon state while isolation is on. ToggleIsolateClash or
 * ToggleIsolateItems turns isolation on: it saves the current clipping planes, sets the box
 * through SetInitialBoundingBox and shows the isolate tab. Toggling again restores the planes and
 * tabs. While isolation is on, each OverlayRender call projects the box faces and face centres to
 * screen points, derives a screen direction per axis, and draws each handle as a triangle. The
 * geometry lives in public static arrays that share one index order, so code outside this class
 * can read the handles, faces and scales of the latest frame.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Api.Runtime;
using Autodesk.Navisworks.Clash;
using Autodesk.Navisworks.Gui.Common;
using Autodesk.Navisworks.Gui.Common.VM;
using Autodesk.Windows;
using Microsoft.Practices.Unity;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;
using Veldalin.Plugins.Navisworks.ClashManager.ViewPoint;
using System;
using System.Windows.Interop;
using View = Autodesk.Navisworks.Api.View;

namespace Veldalin.Plugins.Navisworks.ClashManager.Isolate
{
    /// <summary>
    /// Navisworks calls OverlayRender on this render plugin whenever the view's overlay is drawn,
    /// so the handle geometry is rebuilt from the current box and camera on each of those calls.
    /// </summary>
    [Plugin("Veldalin.Plugins.Navisworks.Isolate.AddIn", "PRCR")]
    public class IsolateRenderer : RenderPlugin
    {
        /// <summary>The section box face of each drag handle, in the handle index order below.</summary>
        public enum Side
        {
            Top,
            Bottom,
            Left,
            Right,
            Back,
            Front,
        }

        /// <summary>
        /// Shared by ToggleIsolateClash and ToggleIsolateItems, so calling either while isolation
        /// is on turns it off, whichever mode started it.
        /// </summary>
        public static bool isShowing = false;
        /// <summary>
        /// The arrays below share one index order: 0 and 1 are the faces at max and min Y, 2 and 3
        /// at max and min X, 4 and 5 at max and min Z. Even indices are max faces.
        /// </summary>
        public static Point2D[] dragHandlePoints = new Point2D[6];
        /// <summary>
        /// Each entry is a closed outline of five projected points, the first corner repeated at
        /// the end, drawn in cyan around the highlighted handle.
        /// </summary>
        public static Point2DList[] planePoints = new Point2DList[6];
        /// <summary>
        /// Screen distance in pixels from each handle to a point offset i model units along its
        /// axis; see the loop at the end of UpdateAllDragHandles.
        /// </summary>
        public static double[] dragHandleScales = new double[6];
        /// <summary>
        /// Screen direction of each handle's axis, built by UpdateScreenSpaceAxisLines; both
        /// entries of a pair hold the same vector, and OverlayRender only uses it normalized.
        /// </summary>
        public static Vector2D[] screenSpaceAxisLines = new Vector2D[6];
        /// <summary>
        /// For each handle, the index of the axis line used to spread the triangle base: the Y and
        /// Z handles use the X line (2), and the X handles use the Y line (0).
        /// </summary>
        private static int[] _perpendicularScreenSpaceAxisIndex = new int[] { 2, 2, 0, 0, 2, 2 };

        /// <summary>
        /// Y handles green, X handles red, Z handles blue, following the index order above.
        /// </summary>
        private static Color[] _axisColors = new Color[]
        {
            Color.Green,
            Color.Green,

            Color.Red,
            Color.Red,

            Color.Blue,
            Color.Blue
        };

        /// <summary>
        /// Each handle's triangle as last drawn: two base corners, then the tip.
        /// </summary>
        public static Point2D[][] trianglePoints = new Point2D[6][];

        /// <summary>
        /// Clipping planes string read from the active view when isolation starts and written back
        /// when it ends.
        /// </summary>
        private static string _existingClip;
        public static Vector2D lastMousePoint = null;

        /// <summary>
        /// lastBoundingBox caches the box last synced in OverlayRender; initialBoundingBox keeps
        /// the box set by SetInitialBoundingBox.
        /// </summary>
        public static BoundingBox3D lastBoundingBox = null;
        public static BoundingBox3D boundingBox = null;
        public static BoundingBox3D initialBoundingBox = null;

        /// <summary>
        /// Holds "clash", "items", or empty while isolation is off; SaveViewpoint pre-fills a name
        /// only in the "clash" case.
        /// </summary>
        public static string currentlyIsolating = "";

        /// <summary>
        /// Index of the handle drawn highlighted in cyan together with its face outline, or -1 for
        /// none.
        /// </summary>
        public static int planeToMove = -1;
        /// <summary>
        /// When false, OverlayRender draws nothing and also skips syncing a changed box.
        /// </summary>
        public static bool showHandles = true;

        /// <summary>
        /// Both tabs are found on idle. _isolateTab keeps its reference after the tab is taken off
        /// the ribbon, so the toggles can put it back.
        /// </summary>
        private static RibbonTab _sectionToolsTab;
        private static RibbonTab _isolateTab;

        /// <summary>
        /// Read in OverlayRender: no handles are drawn while this add-in reports IsShowing.
        /// </summary>
        private readonly OrientPlugin _orientAddIn;

        public IsolateRenderer()
        {
            // Looks up the orient plugin by its plugin id and developer id and keeps it for the
            // IsShowing check.
            _orientAddIn = (OrientPlugin)(object)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "PRCR");

            // Each handler runs on Application.Idle and removes itself. Removing it with a new
            // delegate works because delegates for the same method and instance compare equal.
            Application.Idle += new EventHandler<EventArgs>(GetBuiltInSectionToolsTab);
            Application.Idle += new EventHandler<EventArgs>(HideIsolateTab);
            Application.Idle += new EventHandler<EventArgs>(AddIsolateButtonToItemToolsTab);
        }

        private void GetBuiltInSectionToolsTab(object sender, EventArgs e)
        {
            // Runs once: the handler is removed after the first idle whether or not the tab was
            // found, so a null result stays null.
            _sectionToolsTab = ClashManagerUtils.FindTab("ID_RibbonTab_SectioningTools");
            Application.Idle -= new EventHandler<EventArgs>(GetBuiltInSectionToolsTab);
        }

        private void HideIsolateTab(object sender, EventArgs e)
        {
            // Takes the isolate tab off the ribbon so it shows only while isolation is on, and
            // keeps the reference. Like the handler above, it runs once even if the tab is not
            // found.
            RibbonTab isolateTab = ClashManagerUtils.FindTab("Veldalin.Plugins.Navisworks.Isolate.Tab");
            if (isolateTab != null)
            {
                _isolateTab = isolateTab;
                ClashManagerUtils.RemoveTabFromRibbon(isolateTab);
            }

            Application.Idle -= new EventHandler<EventArgs>(HideIsolateTab);
        }

        private void AddIsolateButtonToItemToolsTab(object sender, EventArgs e)
        {
            // Unlike the other two handlers, this one stays hooked and retries on every idle until
            // the copy reports success.
            if (ClashManagerUtils.CopyButtonToVeldalinItemToolsPanel("Veldalin.Plugins.Navisworks.IsolateItemButton"))
            {
                Application.Idle -= new EventHandler<EventArgs>(AddIsolateButtonToItemToolsTab);
            }
        }

        /// <summary>
        /// Starts or stops clash isolation. On start, the box comes from the clash selected in the
        /// results pane. Later selection changes re-isolate through ResultsTab_PropertyChanged
        /// until isolation stops.
        /// </summary>
        public static void ToggleIsolateClash()
        {
            isShowing = !isShowing;

            ResultsTabVM myResultsPane = ClashDockPane.Resolve<ResultsTabVM>();

            if (isShowing)
            {
                currentlyIsolating = "clash";
                showHandles = true;
                // The built-in sectioning tab stays disabled while isolation is on and is enabled
                // again on stop.
                ClashManagerUtils.DisableContextualTab(_sectionToolsTab);

                // Saved before the box is applied, so stopping restores the planes that were set
                // before isolating.
                _existingClip = Application.ActiveDocument.ActiveView.GetClippingPlanes();

                // Subscribed before the first isolation, so later selection changes in the results
                // pane move the box.
                myResultsPane.PropertyChanged += ResultsTab_PropertyChanged;
                IsolateSelectedClash(myResultsPane);

                ClashManagerUtils.AddTabToRibbon(_isolateTab);
                ClashManagerUtils.ActivateRibbonTab(_isolateTab);
            }
            else
            {
                currentlyIsolating = "";
                // Undoes the start branch: the handler, the isolate tab, the sectioning tab, then
                // the saved clipping planes, followed by a full redraw.
                myResultsPane.PropertyChanged -= ResultsTab_PropertyChanged;
                ClashManagerUtils.RemoveTabFromRibbon(_isolateTab);
                ClashManagerUtils.EnableContextualTab(_sectionToolsTab);
                Application.ActiveDocument.ActiveView.SetClippingPlanes(_existingClip);
                Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
            }
            ClashManagerUtils.SetClashManagerContextualIfNeeded();
        }

        /// <summary>
        /// Starts or stops isolation around the current selection. With nothing selected, starting
        /// is cancelled by setting isShowing back to false. currentlyIsolating and showHandles,
        /// which were set first, keep their new values.
        /// </summary>
        public static void ToggleIsolateItems()
        {
            isShowing = !isShowing;
            if (isShowing)
            {
                currentlyIsolating = "items";
                showHandles = true;

                DocumentCurrentSelection currSelection = Application.ActiveDocument.CurrentSelection;

                if (currSelection == null || currSelection.SelectedItems.Count == 0)
                {
                    isShowing = false;
                    return;
                }

                _existingClip = Application.ActiveDocument.ActiveView.GetClippingPlanes();
                // The box of all selected items is taken once; unlike the clash mode, later
                // selection changes do not move it.
                SetInitialBoundingBox(currSelection.SelectedItems.BoundingBox());

                ClashManagerUtils.DisableContextualTab(_sectionToolsTab);

                ClashManagerUtils.AddTabToRibbon(_isolateTab);
                ClashManagerUtils.ActivateRibbonTab(_isolateTab);
            }
            else
            {
                currentlyIsolating = "";
                // Removes the results pane handler although this mode never adds it. If clash
                // isolation added it, this detaches it, and removing a handler that is not
                // attached has no effect.
                ClashDockPane.Resolve<ResultsTabVM>().PropertyChanged -= ResultsTab_PropertyChanged;
                ClashManagerUtils.RemoveTabFromRibbon(_isolateTab);
                ClashManagerUtils.EnableContextualTab(_sectionToolsTab);
                Application.ActiveDocument.ActiveView.SetClippingPlanes(_existingClip);
                Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
            }
            ClashManagerUtils.SetClashManagerContextualIfNeeded();
        }

        /// <summary>
        /// Re-isolates when the results pane reports a change to SelectionHasChildren and the
        /// selection holds at least one issue; other property changes are ignored.
        /// </summary>
        private static void ResultsTab_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ResultsTabVM myResultsPane = sender as ResultsTabVM;
            if (e.PropertyName == "SelectionHasChildren" && myResultsPane.HasSelectionWithAtleastOneIssue)
            {
                IsolateSelectedClash(myResultsPane);
            }
        }

        /// <summary>
        /// Uses only the first selected row. A clash group gives the group's box, a single clash
        /// result gives its own box, and any other item leaves the current box unchanged.
        /// </summary>
        private static void IsolateSelectedClash(ResultsTabVM resultsTab)
        {
            GridTreeSelectionCollection selectedItems = resultsTab.SelectedItems;
            if(selectedItems.Count > 0)
            {
                ClashIssueVM clash = selectedItems[0] as ClashIssueVM;
                ClashResultGroup group = clash.ApiItem as ClashResultGroup;
                if(group != null)
                {
                    SetInitialBoundingBox(group.BoundingBox);
                }
                else
                {
                    ClashResult result = clash.ApiItem as ClashResult;
                    if(result != null)
                    {
                        SetInitialBoundingBox(result.BoundingBox);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the box returned by ApplySectionBox in both boundingBox and initialBoundingBox,
        /// so the two fields refer to the same object. lastBoundingBox is left as is, and the next
        /// OverlayRender compares it with the new box.
        /// </summary>
        public static void SetInitialBoundingBox(BoundingBox3D box)
        {
            box = ClashManagerUtils.ApplySectionBox(box, true);
            boundingBox = box;
            initialBoundingBox = boundingBox;
        }

        /// <summary>
        /// Draws only while isolation is on, the orient add-in is not showing, a box is set and
        /// handles are visible. Handle points and axis lines are rebuilt first because the
        /// triangles below are built from them.
        /// </summary>
        public override void OverlayRender(View view, Graphics graphics)
        {
            if (isShowing && !_orientAddIn.IsShowing && boundingBox != null)
            {
                if (showHandles)
                {
                    UpdateAllDragHandles();
                    UpdateScreenSpaceAxisLines();

                    // True whenever something outside assigns a box with other corners. The box
                    // is then applied once more as the section
                    // box and cached, so the next frame skips this branch until the box changes
                    // again.
                    if (lastBoundingBox != boundingBox)
                    {
                        lastBoundingBox = ClashManagerUtils.ApplySectionBox(boundingBox,false);
                        boundingBox = lastBoundingBox;
                        view.RequestDelayedRedraw(ViewRedrawRequests.Render);
                    }

                    for (int i = 0; i < dragHandlePoints.Length; i++)
                    {
                        // Even indices are max faces and odd ones min faces. When the axis line is
                        // sloped it points toward the max face, so this sign turns each triangle
                        // away from the box.
                        int direction = i % 2 == 0 ? 1 : -1;

                        Point2D dragHandlePoint = dragHandlePoints[i];
                        Vector2D axisLine = screenSpaceAxisLines[i];
                        Vector2D perpAxisLine = screenSpaceAxisLines[_perpendicularScreenSpaceAxisIndex[i]];

                        // The base is 40 pixels wide, 20 on either side of the handle along the
                        // perpendicular axis line, and the tip is 50 pixels out along the handle's
                        // own axis. Example: handle 3 at (100, 100), axis line (-800, 0),
                        // direction -1 gives a tip at (150, 100); a perpendicular line (0, -600)
                        // gives base corners (100, 80) and (100, 120).
                        Point2D centerOfBases = dragHandlePoint.Add(perpAxisLine.Normalize().Multiply(20));
                        Point2D centerOfBasesFlipped = dragHandlePoint.Add(perpAxisLine.Normalize().Multiply(-20));
                        Point2D triangleTip = dragHandlePoint.Add(axisLine.Normalize().Multiply(direction * 50));

                        // Overwritten on each draw, so the array holds the triangles last drawn.
                        trianglePoints[i] = new Point2D[3] { centerOfBases, centerOfBasesFlipped, triangleTip };

                        // Fill
                        Color fillColor = planeToMove == i ? Color.FromByteRGB(0, 255, 255) : _axisColors[i];
                        // The highlighted handle is filled cyan instead of its axis colour.
                        graphics.Color(fillColor, 1);
                        graphics.LineWidth(2);
                        graphics.Triangle(centerOfBases, centerOfBasesFlipped, triangleTip, true);

                        // Outline
                        graphics.Color(Autodesk.Navisworks.Api.Color.Black, 1);
                        // The same triangle is drawn again, unfilled and in black, as its outline.
                        graphics.Triangle(centerOfBases, centerOfBasesFlipped, triangleTip, false);


                        // Only the highlighted handle also gets its face outline drawn.
                        if (planeToMove == i)
                        {
                            graphics.Color(Color.FromByteRGB(0, 255, 255), 1);
                            graphics.Polyline2D(planePoints[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the six face outlines, six handle points and six scales from boundingBox in the
        /// active view. It reads boundingBox without a null check; OverlayRender calls it only when
        /// the box is set.
        /// </summary>
        private static void UpdateAllDragHandles()
        {
            double zCenter = boundingBox.Center.Z;
            double xCenter = boundingBox.Center.X;
            double yCenter = boundingBox.Center.Y;

            double zMax = boundingBox.Max.Z;
            double yMax = boundingBox.Max.Y;
            double xMax = boundingBox.Max.X;

            double zMin = boundingBox.Min.Z;
            double yMin = boundingBox.Min.Y;
            double xMin = boundingBox.Min.X;

            // Draw bounding box plane around dragHandle
            Point2DList planePointsPlusZ = new Point2DList();
            // Face at max Y: its four corners with y fixed, walked around and closed by repeating
            // the first one.
            planePointsPlusZ.Add(ProjectTo2D(new Point3D(xMin, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsPlusZ.Add(ProjectTo2D(new Point3D(xMin, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusZ.Add(ProjectTo2D(new Point3D(xMax, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusZ.Add(ProjectTo2D(new Point3D(xMax, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsPlusZ.Add(ProjectTo2D(new Point3D(xMin, yMax, zMin), Application.ActiveDocument.ActiveView));

            Point2DList planePointsMinusZ = new Point2DList();
            planePointsMinusZ.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusZ.Add(ProjectTo2D(new Point3D(xMin, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsMinusZ.Add(ProjectTo2D(new Point3D(xMax, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsMinusZ.Add(ProjectTo2D(new Point3D(xMax, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusZ.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));

            // The remaining faces follow the same pattern, with x fixed at max or min, then z.
            Point2DList planePointsPlusX = new Point2DList();
            planePointsPlusX.Add(ProjectTo2D(new Point3D(xMax, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsPlusX.Add(ProjectTo2D(new Point3D(xMax, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusX.Add(ProjectTo2D(new Point3D(xMax, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusX.Add(ProjectTo2D(new Point3D(xMax, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsPlusX.Add(ProjectTo2D(new Point3D(xMax, yMin, zMin), Application.ActiveDocument.ActiveView));

            Point2DList planePointsMinusX = new Point2DList();
            planePointsMinusX.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusX.Add(ProjectTo2D(new Point3D(xMin, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsMinusX.Add(ProjectTo2D(new Point3D(xMin, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsMinusX.Add(ProjectTo2D(new Point3D(xMin, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusX.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));

            Point2DList planePointsPlusY = new Point2DList();
            planePointsPlusY.Add(ProjectTo2D(new Point3D(xMin, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusY.Add(ProjectTo2D(new Point3D(xMin, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusY.Add(ProjectTo2D(new Point3D(xMax, yMax, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusY.Add(ProjectTo2D(new Point3D(xMax, yMin, zMax), Application.ActiveDocument.ActiveView));
            planePointsPlusY.Add(ProjectTo2D(new Point3D(xMin, yMin, zMax), Application.ActiveDocument.ActiveView));

            Point2DList planePointsMinusY = new Point2DList();
            planePointsMinusY.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusY.Add(ProjectTo2D(new Point3D(xMin, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusY.Add(ProjectTo2D(new Point3D(xMax, yMax, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusY.Add(ProjectTo2D(new Point3D(xMax, yMin, zMin), Application.ActiveDocument.ActiveView));
            planePointsMinusY.Add(ProjectTo2D(new Point3D(xMin, yMin, zMin), Application.ActiveDocument.ActiveView));

            // Add points to the array in the correct order
            planePoints[0] = planePointsPlusZ;
            planePoints[1] = planePointsMinusZ;

            planePoints[2] = planePointsPlusX;
            planePoints[3] = planePointsMinusX;

            planePoints[4] = planePointsPlusY;
            planePoints[5] = planePointsMinusY;

            // Update drag handle points
            Point3D dragHandlePointPlusZ = new Point3D(xCenter, yMax, zCenter);
            Point3D dragHandlePointMinusZ = new Point3D(xCenter, yMin, zCenter);

            // Handles 2 and 3 sit at the centres of the max X and min X faces, after 0 and 1 at
            // max and min Y above.
            Point3D dragHandlePointPlusX = new Point3D(xMax, yCenter, zCenter);
            Point3D dragHandlePointMinusX = new Point3D(xMin, yCenter, zCenter);

            // Handles 4 and 5 sit at the centres of the faces at max and min Z.
            Point3D dragHandlePointPlusY = new Point3D(xCenter, yCenter, zMax);
            Point3D dragHandlePointMinusY = new Point3D(xCenter, yCenter, zMin);

            Point2D dragHandlePlusZ = ProjectTo2D(dragHandlePointPlusZ, Application.ActiveDocument.ActiveView);
            Point2D dragHandleMinusZ = ProjectTo2D(dragHandlePointMinusZ, Application.ActiveDocument.ActiveView);

            Point2D dragHandlePlusX = ProjectTo2D(dragHandlePointPlusX, Application.ActiveDocument.ActiveView);
            Point2D dragHandleMinusX = ProjectTo2D(dragHandlePointMinusX, Application.ActiveDocument.ActiveView);

            Point2D dragHandlePlusY = ProjectTo2D(dragHandlePointPlusY, Application.ActiveDocument.ActiveView);
            Point2D dragHandleMinusY = ProjectTo2D(dragHandlePointMinusY, Application.ActiveDocument.ActiveView);

            dragHandlePoints[0] = dragHandlePlusZ;
            dragHandlePoints[1] = dragHandleMinusZ;

            dragHandlePoints[2] = dragHandlePlusX;
            dragHandlePoints[3] = dragHandleMinusX;

            dragHandlePoints[4] = dragHandlePlusY;
            dragHandlePoints[5] = dragHandleMinusY;

            // Scale calculation
            bool recalculate = true;
            // i is the model-unit offset used for every handle in a pass. It only grows, so the
            // loop ends once each offset survives addition to its face coordinate.
            int i = 1;
            // Face coordinate that each handle's offset is added to, in handle order; used only
            // for the precision test.
            double[] axisCoordinates = new double[6] { yMax, yMin, xMax, xMin, zMax, zMin };
            while (recalculate)
            {
                recalculate = false;
                // Each handle's scale is its screen distance from a point i model units along its
                // own axis. A zero distance while the offset is lost to coordinate precision makes
                // i grow, and all six are measured again. For example, with i = 1 every projection
                // may coincide, with i = 2 one may not. A zero distance once the offset is kept
                // means that axis points straight at the camera, and its scale stays zero.
                Point2D[] referencePoints = new Point2D[6] {
                    ProjectTo2D(new Point3D(dragHandlePointPlusZ.X,dragHandlePointPlusZ.Y+i,dragHandlePointPlusZ.Z),Application.ActiveDocument.ActiveView),
                    ProjectTo2D(new Point3D(dragHandlePointMinusZ.X,dragHandlePointMinusZ.Y+i,dragHandlePointMinusZ.Z),Application.ActiveDocument.ActiveView),

                    ProjectTo2D(new Point3D(dragHandlePointPlusX.X+i,dragHandlePointPlusX.Y,dragHandlePointPlusX.Z),Application.ActiveDocument.ActiveView),
                    ProjectTo2D(new Point3D(dragHandlePointMinusX.X+i,dragHandlePointMinusX.Y,dragHandlePointMinusX.Z),Application.ActiveDocument.ActiveView),

                    ProjectTo2D(new Point3D(dragHandlePointPlusY.X,dragHandlePointPlusY.Y,dragHandlePointPlusY.Z+i),Application.ActiveDocument.ActiveView),
                    ProjectTo2D(new Point3D(dragHandlePointMinusY.X,dragHandlePointMinusY.Y,dragHandlePointMinusY.Z+i),Application.ActiveDocument.ActiveView)
                };

                for (int j = 0; j < referencePoints.Length; j++)
                {
                    // DistanceTo gives the pixels between the handle and its offset point. When i
                    // has grown, the final six scales are all measured over the same i units, not
                    // one unit.
                    dragHandleScales[j] = dragHandlePoints[j].DistanceTo(referencePoints[j]);
                    // The break restarts the pass with the larger i for all six handles, so scales
                    // already written in this pass are replaced.
                    if (dragHandleScales[j] == 0 && axisCoordinates[j] + i == axisCoordinates[j])
                    {
                        i++;
                        recalculate = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Gives each handle pair one screen direction by extending the line through its two handle
        /// points across the view and subtracting the end points. It reads dragHandlePoints, so
        /// UpdateAllDragHandles must run first in the same frame.
        /// </summary>
        public static void UpdateScreenSpaceAxisLines()
        {
            Vector2D[] zAxis = ExtendLineToScreenExtents(dragHandlePoints[0], dragHandlePoints[1]);
            Vector2D[] xAxis = ExtendLineToScreenExtents(dragHandlePoints[2], dragHandlePoints[3]);
            Vector2D[] yAxis = ExtendLineToScreenExtents(dragHandlePoints[4], dragHandlePoints[5]);

            // For sloped lines this difference points from the odd handle toward the even one. The
            // vertical and horizontal cases give fixed directions.
            screenSpaceAxisLines[0] = zAxis[0] - zAxis[1];
            screenSpaceAxisLines[1] = zAxis[0] - zAxis[1];

            screenSpaceAxisLines[2] = xAxis[0] - xAxis[1];
            screenSpaceAxisLines[3] = xAxis[0] - xAxis[1];

            screenSpaceAxisLines[4] = yAxis[0] - yAxis[1];
            screenSpaceAxisLines[5] = yAxis[0] - yAxis[1];
        }

        /// <summary>
        /// Returns where the line through aPoint and bPoint meets x = 0 and x = screenWidth, with
        /// the end on aPoint's side first. Example: a = (100, 50), b = (300, 150), width 800 gives
        /// m = 0.5 and b = 0, so right = 400 and left = 0. The result is [(0, 0), (800, 400)], and
        /// the caller's difference is (-800, -400).
        /// </summary>
        private static Vector2D[] ExtendLineToScreenExtents(Point2D aPoint, Point2D bPoint)
        {
            int screenHeight = Application.ActiveDocument.ActiveView.Height;
            int screenWidth = Application.ActiveDocument.ActiveView.Width;
            // y = mx + b
            double m = (bPoint.Y - aPoint.Y)/ (bPoint.X - aPoint.X);
            double b = aPoint.Y - m*aPoint.X;

            // Equal X with different Y makes m infinite. The result is then a fixed pair at
            // aPoint.X, so the caller's difference is (0, screenHeight) whichever handle is
            // higher.
            if (double.IsInfinity(m))
            {
                Vector2D topPoint = new Vector2D(aPoint.X,0);
                Vector2D bottomPoint = new Vector2D(aPoint.X,-screenHeight);
                return new Vector2D[2] { topPoint, bottomPoint };
            }

            // A horizontal line returns the right edge first whatever the order of the points,
            // giving the caller a difference of (screenWidth, 0).
            if(m == 0)
            {
                Vector2D rightPoint = new Vector2D(screenWidth, aPoint.Y);
                Vector2D leftPoint = new Vector2D(0, aPoint.Y);
                return new Vector2D[2] { rightPoint, leftPoint };

            }

            // The y values at the two edges may fall outside the view, which does not affect
            // callers, since they only use the direction.
            double right = m*screenWidth + b;
            double left = b;
            double x1 = screenWidth;
            double x0 = 0;
            
            if(aPoint.X < bPoint.X) 
            {
                return new Vector2D[2] { new Vector2D(x0, left), new Vector2D(x1, right) };
            }
            else
            {
                return new Vector2D[2] { new Vector2D(x1, right), new Vector2D(x0, left) };
            }
            
        }

        /// <summary>
        /// Projects a model point into the view and keeps its X and Y; every screen point in this
        /// class comes from here.
        /// </summary>
        private static Point2D ProjectTo2D(Point3D point, View view)
        {
            ProjectionResult result = view.ProjectPoint(point, false, false);
            return new Point2D(result.X, result.Y);
        }

        /// <summary>
        /// Flips handle visibility and asks only for an overlay redraw, since OverlayRender is
        /// where the handles are drawn.
        /// </summary>
        public static void ToggleHandleVisibility()
        {
            showHandles = !showHandles;
            Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.OverlayRender);
        }

        /// <summary>
        /// Does nothing until a box has been set.
        /// </summary>
        public static void ZoomToBox()
        {
            if (boundingBox == null)
            {
                return;
            }

            ClashManagerUtils.ZoomToBoundingBox(boundingBox);
        }

        /// <summary>
        /// Opens the viewpoint dialog and saves a copy of the current view. In clash mode with a
        /// selected row, the name is pre-filled from the first selected item's display name;
        /// otherwise it starts empty.
        /// </summary>
        public static void SaveViewpoint()
        {
            string objectName = "";

            if (currentlyIsolating == "clash")
            {
                ResultsTabVM myResultsPane = ClashDockPane.Resolve<ResultsTabVM>();

                if (myResultsPane.SelectedItems.Count > 0)
                {
                    ClashIssueVM clash = myResultsPane.SelectedItems[0] as ClashIssueVM;

                    objectName = clash.ApiItem.DisplayName;
                }
            }

            ViewPointDialog saveViewpointDialog = new ViewPointDialog(objectName);

            // Sets the Navisworks main window as the owner of the WPF dialog through its window
            // handle.
            var helper = new WindowInteropHelper(saveViewpointDialog);
            helper.Owner = Application.Gui.MainWindow.Handle;

            // ShowDialog returns a nullable bool; only an explicit true saves.
            if (saveViewpointDialog.ShowDialog() == true)
            {
                // The title goes through MakeViewPointDisplayNameUnique, and a copy of the active
                // view's viewpoint is added under the returned name.
                var displayName = ClashManagerUtils.MakeViewPointDisplayNameUnique(saveViewpointDialog.ViewPointTitle);
                var viewPoint = new SavedViewpoint(Application.ActiveDocument.ActiveView.CreateViewpointCopy())
                {
                    DisplayName = displayName,
                };
                Application.ActiveDocument.SavedViewpoints.AddCopy(viewPoint);
            }
        }
    }
}
