/*
 * Turns mouse and keyboard input in the view into area editing. Clicks on the three on-screen
 * button outlines held by AreaRendererPlugin switch between create, edit and levels modes. In edit
 * mode, clicks on existing areas open an edit dialog, and in create mode they add polygon
 * vertices. Vertices in progress live in AreaRendererPlugin's static pointList (screen pixels) and
 * world3DPointList (world points), along with the rubber-band coordinates blX/blY/trX/trY that the
 * renderer reads. A polygon is finished by clicking near its first vertex, by button 3 or by key
 * 13; each path runs CloseAreaAndOpenDialog, which hands a new AreaRect to EditAreaDialog and then
 * reloads AreasInfo.
 */
using System;
using System.Linq;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Plugins.Navisworks.ClashManager;
using Veldalin.Plugins.Navisworks.ClashManager.Area;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    [PluginAttribute("Veldalin.Plugins.Navisworks.AreaInput", "PRCR")]
    public class AreaInput : InputPlugin
    {
        /// <summary>
        /// The renderer is fetched once by its plugin id. Every handler here reads its Showing flag
        /// and reads or writes its createMode, editMode and levelsMode flags, so the two plugins
        /// share one mode state.
        /// </summary>
        private readonly AreaRendererPlugin _areaRenderer;
        
        public AreaInput()
        {
            _areaRenderer = (AreaRendererPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.AreaRenderer", "PRCR");
        }
        
        public override Cursor GetCursor(View view, KeyModifiers modifier)
        {
            // The crosshair is returned only while the overlay is shown and create mode is on; in
            // every other case Cursor.None is returned.
            if (!_areaRenderer.Showing || !_areaRenderer.createMode)
            {
                return Cursor.None;
            }
            
            return Cursor.Crosshair;
        }
        
        /// <summary>
        /// Applies a 4x4 affine transform to a point extended to (x, y, z, 1). The upper-left 3x3
        /// comes from the linear part of mat4's inverse, and the last column comes from mat4's own
        /// translation. For example, with an identity linear part and translation (1, 2, 3), the
        /// point (4, 5, 6) gives (5, 7, 9). The fourth output entry is computed but not returned.
        /// </summary>
        public Vector3D Multiply(LcLMatrix4f mat4, Vector3D vec)
        {
            // These are the sizes of the 4x4 matrix and the 4x1 column vector, which the general
            // row-by-column loops below iterate over.
            int c1 = 4, r1 = 4, c2 = 4, r2 = 1;
            
            double[,] M1 = new double[c1, r1],M2 = new double[c2, r2], result = new double[c1, r2];
            
            Vector3D tr = mat4.GetTranslation(); // translation
            Matrix3 rot = mat4.Inverse().GetLinear();// rotation
            
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    M1[i, j] = rot.Get(i, j);
                }
            }
            
            M1[0, 3] = tr.X;
            M1[1, 3] = tr.Y;
            M1[2, 3] = tr.Z;
            
            M1[3, 3] = 1;
            M1[3, 0] = 0;
            M1[3, 1] = 0;
            M1[3, 2] = 0;
            
            M2[0, 0] = vec.X;
            M2[1, 0] = vec.Y;
            M2[2, 0] = vec.Z;
            M2[3, 0] = 1;
            
            // This is the plain product result = M1 * M2, where each output entry is the dot
            // product of one M1 row with the homogeneous point.
            for (int i = 0; i < c1; i++)
            {
                for (int j = 0; j < r2; j++)
                {
                    result[i, j] = 0;
                    for (int k = 0; k < r1; k++)
                    {
                        result[i, j] = result[i, j] + M1[i, k] * M2[k, j];
                    }
                }
            }
            
            return new Vector3D(result[0, 0], result[1, 0], result[2, 0]);
        }
        
        /// <summary>
        /// Handles clicks in a fixed priority: the three buttons first, then area picking in edit
        /// mode, then vertex placement in create mode. Paths that end in base.MouseDown leave the
        /// click to default handling.
        /// </summary>
        public override bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y,double timeOffset)
        {   
            // When the overlay is hidden, or for button 2, the click passes straight through and
            // none of the area logic runs.
            if (!_areaRenderer.Showing || button == 2)
            {
                return base.MouseDown(view, modifiers, button, x, y, timeOffset);
            }
            
            var currentViewpoint = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.CreateCopy();
            var InternalViewpoint = currentViewpoint.InternalViewpoint;
            var camera = InternalViewpoint.GetCamera();
            
            Vector3D up = camera.UpVector();
            Vector3D right = camera.RightVector();
            // The matrix below takes its 3x3 part from the camera's right, up and view-direction
            // components, in that order, and its translation from the camera position. It is
            // rebuilt on every click, so vertices follow the current view.
            Vector3D viewdir = camera.ViewDir();
            
            // rotation
            LcLMatrix4f mat4 = new LcLMatrix4f(
                new Matrix3(
                    right.X, right.Y, right.Z,
                    up.X, up.Y, up.Z,
                    viewdir.X, viewdir.Y, viewdir.Z
                ),
                InternalViewpoint.GetPosition().ToVector3D()
            );
            
            AreasInfo areasInfo = AreasInfo.Instance;
            var areaRects = areasInfo.AreaRectList; // Get the list of rectangles
            
            // This is the click in screen pixels. The button outlines and the stored 2D area
            // outlines use the same space, so they are hit-tested directly.
            System.Drawing.PointF point = new System.Drawing.PointF(x, y); // Point to check
            
            // BUTTONS
            // createArea - RECT
            if (PolygonUtils.IsInConvexPolygon(_areaRenderer.createAreaPointList.ToArray(), point))
            {
                // The create button toggles. A second press leaves create mode and discards any
                // vertices placed so far.
                if (_areaRenderer.createMode)
                {
                    _areaRenderer.createMode = false;
                    
                    AreaRendererPlugin.pointList.Clear();
                    AreaRendererPlugin.world3DPointList.Clear();
                    return base.MouseDown(view, modifiers, button, x, y, timeOffset);
                }
                
                // create new area
                _areaRenderer.editMode = false;
                // Entering create mode clears the edit and levels modes.
                _areaRenderer.createMode = true;
                _areaRenderer.levelsMode = false;

                Rotation3D rotation = camera.GetRotation();
                
                // Vertex placement happens in an orthographic floor plan. The view is switched to
                // one unless IsInOrthographicFloorPlan reports that it already is.
                if (!_areaRenderer.IsInOrthographicFloorPlan(rotation, currentViewpoint))
                {
                    ClashManagerUtils.SetViewToOrthographicFloorPlan();
                }
                
                return base.MouseDown(view, modifiers, button, x, y, timeOffset);
            }
            
            // editArea - RECT
            if (PolygonUtils.IsInConvexPolygon(_areaRenderer.editAreaPointList.ToArray(), point))
            {
                // stop edit mode
                if (_areaRenderer.editMode)
                {
                    // Pressing the edit button again only leaves edit mode, and the click is
                    // reported as handled.
                    _areaRenderer.editMode = false;
                    return true;
                }
                
                // start edit mode
                _areaRenderer.editMode = true;
                // Entering edit mode turns off create and levels modes and discards any half-built
                // polygon, so that polygon cannot be resumed later.
                _areaRenderer.levelsMode = false;
                _areaRenderer.createMode = false;
                
                AreaRendererPlugin.pointList.Clear(); // Clear if any half-created area
                AreaRendererPlugin.world3DPointList.Clear(); // Clear if any half-created area
                
                return true;
            }
            // levels - RECT
            if (PolygonUtils.IsInConvexPolygon(_areaRenderer.levelsPointList.ToArray(), point))
            {
                // Levels mode lasts only while the modal level picker is open, and it is reset as
                // soon as ShowDialog returns.
                _areaRenderer.levelsMode = true;
                _areaRenderer.editMode = false;
                _areaRenderer.createMode = false;
                
                AreaRendererPlugin.pointList.Clear(); // Clear if any half-created area
                AreaRendererPlugin.world3DPointList.Clear(); // Clear if any half-created area
                
                // call base function
                base.MouseDown(view, modifiers, button, x, y, timeOffset);
                
                // Create form
                ActiveGridLevelSelection form = new ActiveGridLevelSelection {WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner};
                // The WPF window is owned by the main window handle, which lets CenterOwner place
                // it over that window.
                var helper = new System.Windows.Interop.WindowInteropHelper(form);
                helper.Owner = Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle;
                form.ShowInTaskbar = false;
                
                // Show form
                form.ShowDialog();
                
                _areaRenderer.levelsMode = false;
                
                return true;
            }
            
            // END BUTTONS
            
            // existing areas edit mode
            if (_areaRenderer.editMode)
            {
                // open area info dialog in edit mode
                var filteredRects = areasInfo.FilterAreaRectListByCurrentLevel();
                
                // Only areas visible on the current level are tested, in list order, and the first
                // outline that contains the click wins.
                for (var i = 0; i < filteredRects.Count; i++)
                {
                    var rect = filteredRects[i];
                    
                    // Convert List<Point2D> to List<PointF>
                    var pointFs = new System.Collections.Generic.List<System.Drawing.PointF>();
                    
                    // The stored 2D outline is converted to PointF for the polygon test.
                    for (var j = 0; j < rect.Value.PointList.Count; j++)
                    {
                        pointFs.Add(new System.Drawing.PointF((float)rect.Value.PointList[j].X, (float)rect.Value.PointList[j].Y));
                    }
                    
                    if (PolygonUtils.IsInConvexPolygon(pointFs.ToArray(), point))
                    {
                        // IsSelected stays true only while the modal dialog is open. Afterwards it
                        // is cleared and a render redraw is requested so the change is drawn.
                        rect.Value.IsSelected = true;

                        // The flag is true here. CloseAreaAndOpenDialog passes false together with
                        // key -1 for a new area.
                        EditAreaDialog form = new EditAreaDialog(rect, true) {WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner};
                        var helper = new System.Windows.Interop.WindowInteropHelper(form);
                        helper.Owner = Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle;
                        form.ShowInTaskbar = false;
                        form.ShowDialog();

                        rect.Value.IsSelected = false;
                        
                        Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.Render);
                        
                        return true;
                    }
                    // Outlines that miss the click are deselected as the loop goes.
                    rect.Value.IsSelected = false;
                }
            }
            
            // stop other actions if not in create mode
            if (!_areaRenderer.createMode)
            {
                // Outside create mode, a click that hit none of the targets above is left to
                // default handling.
                return base.MouseDown(view, modifiers, button, x, y, timeOffset);
            }
            
            // close polygon
            if (button == 3)
            {
                // Button 3 closes the polygon only once at least three vertices exist. With fewer,
                // the click falls through and the vertices are kept.
                if (AreaRendererPlugin.pointList.Count < 3)
                {
                    return base.MouseDown(view, modifiers, button, x, y, timeOffset);
                }
                
                CloseAreaAndOpenDialog();
                return false;
            }
            
            if (_areaRenderer.Showing) // Check if rendering is scheduled
            {
                // get polygon square around the current point
                AreaRendererPlugin.blX = x; // Start point
                AreaRendererPlugin.blY = y; // Start point
                
                AreaRendererPlugin.trX = x; // Moving point
                AreaRendererPlugin.trY = y; // Moving point
                
                // RevPt keeps the raw screen position. rp is the same pixel in camera space;
                // placed at depth 0, Multiply carries it into world space, giving the world vertex
                // rpt.
                Point2D RevPt = new Point2D(x, y);
                Point2D rp = Autodesk.Navisworks.Api.Interop.LcOpRedline.ScreenToCameraSpace((LcOaViewer)Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveView.Viewer, x, y);
                Vector3D srcpt = new Vector3D(rp.X, rp.Y, 0.0);
                
                Vector3D mpt = Multiply(mat4, srcpt);
                Point3D rpt = new Point3D(mpt.X, mpt.Y, mpt.Z);
                
                // Once two or more vertices exist, a click within threshold pixels of where the
                // first world vertex now projects closes the polygon instead of adding a vertex.
                // For example, with a threshold of 5, a first vertex projected at (100, 100) and a
                // click at (103, 104), the distance is exactly 5, so the area closes.
                if (AreaRendererPlugin.pointList.Count > 1)
                {
                    ProjectionResult projectionResult = view.ProjectPoint(AreaRendererPlugin.world3DPointList[0], false, false);

                    if (RevPt.DistanceTo(new Point2D(projectionResult.X, projectionResult.Y)) <= AreaRendererPlugin.threshold)
                    {
                        CloseAreaAndOpenDialog();
                        return true;
                    }
                }

                // Both lists grow together, so index i holds the same vertex in screen form and in
                // world form.
                AreaRendererPlugin.pointList.Add(RevPt);
                AreaRendererPlugin.world3DPointList.Add(rpt);
                
                // isAreaRenderMode marks a polygon in progress. MouseMove and KeyUp act only while
                // it is set.
                AreaRendererPlugin.isAreaRenderMode = true;
            }
            
            return false;
        }
        
        /// <summary>
        /// Both lists must be non-empty and paired, because both are indexed at 0. Repeating the
        /// first vertex closes the ring, so a triangle is stored as four points. The lists are
        /// copied before the static ones are cleared, so the AreaRect keeps its own vertices. After
        /// the modal dialog closes, FetchData reloads the stored areas and resets CurrentLevel to
        /// the first grid level.
        /// </summary>
        private void CloseAreaAndOpenDialog()
        {
            AreaRendererPlugin.pointList.Add(AreaRendererPlugin.pointList[0]); // Close polygon
            AreaRendererPlugin.world3DPointList.Add(AreaRendererPlugin.world3DPointList[0]); // Close polygon
            
            // Add data to rect object
            AreaRect rect = new AreaRect();
            
            var pointsList = new System.Collections.Generic.List<Point2D>(AreaRendererPlugin.pointList);
            var world3DPointList = new System.Collections.Generic.List<Point3D>(AreaRendererPlugin.world3DPointList);
            
            rect.World3DPointList = world3DPointList
                .Select(x => new SimplePoint3D(x.X, x.Y, x.Z))
                .ToList();
            
            rect.PointList = pointsList;
            rect.Name = "Area";
            // Only the lower level is filled in here, taken from AreasInfo's current level and its
            // elevation.
            rect.LevelFrom = AreasInfo.Instance.CurrentLevel;
            rect.LevelFromElevation = AreasInfo.Instance.CurrentLevelElevation;
            
            GridSystem gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;
            // The grid system name is recorded only when one is active. Level filtering later
            // compares it with the active system's display name.
            if (gridSystem != null)
            {
                rect.GridSystem = gridSystem.DisplayName;
            }
            
            
            // Clearing the flag and both lists before the modal dialog opens stops MouseMove and
            // KeyUp from acting on the finished outline as if it were still in progress.
            AreaRendererPlugin.isAreaRenderMode = false; // Stop area rendering
            
            AreaRendererPlugin.pointList.Clear(); // Clear ready area
            AreaRendererPlugin.world3DPointList.Clear(); // Clear ready area
            
            var form = new EditAreaDialog(new System.Collections.Generic.KeyValuePair<int, AreaRect>(-1, rect), false)
                {WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner};
            var helper = new System.Windows.Interop.WindowInteropHelper(form);
            helper.Owner = Autodesk.Navisworks.Api.Application.Gui.MainWindow.Handle;
            form.ShowInTaskbar = false;
            form.ShowDialog();
            
            AreasInfo.Instance.FetchData();
        }

        public override bool MouseUp(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            // MouseUp adds nothing and defers to the base handler.
            return base.MouseUp(view, modifiers, button, x, y, timeOffset);
        }

        public override bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset)
        {
            // While a polygon is in progress in create mode, the moving corner trX/trY follows the
            // cursor and only an overlay redraw is requested.
            if (_areaRenderer.Showing) // Check if rendering is scheduled
            {
                if (AreaRendererPlugin.isAreaRenderMode)
                {
                    if (_areaRenderer.createMode)
                    {
                        AreaRendererPlugin.trX = x;
                        AreaRendererPlugin.trY = y;

                        view.RequestDelayedRedraw(ViewRedrawRequests.Overlay);
                    }
                }
            }

            return base.MouseMove(view, modifiers, x, y, timeOffset);
        }

        public override bool KeyUp(View view, KeyModifiers modifier, ushort key, double timeOffset)
        {
            // Key handling applies only while the overlay is shown and a polygon is in progress.
            // Key 27 discards the unfinished polygon. Key 13 closes it once more than two vertices
            // exist, the same minimum as button 3. Every key is still passed to the base handler.
            if (_areaRenderer.Showing && AreaRendererPlugin.isAreaRenderMode)
            {
                if (key == 27)
                {
                    AreaRendererPlugin.isAreaRenderMode = false;
                    AreaRendererPlugin.pointList.Clear(); // Clear half-created area
                    AreaRendererPlugin.world3DPointList.Clear(); // Clear half-created area
                }
                else if (key == 13)
                {
                    if (AreaRendererPlugin.pointList.Count > 2)
                    {
                        CloseAreaAndOpenDialog();
                    }
                }
            }
            
            return base.KeyUp(view, modifier, key, timeOffset);
        }
    }
}
