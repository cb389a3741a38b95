/*
 * Draws a screen overlay over the Navisworks view, but only while Showing is on. The overlay has a
 * row of three buttons along the bottom (Create, Edit, Filter Level), the saved areas of the
 * current level drawn as projected 3D prisms, and the polygon of the area being created. The
 * creation state sits in static fields: the world points of the new area, pointList, and the
 * trX/trY screen position. Each button's screen corners are written back into instance lists on
 * every render. If the camera leaves an orthographic plan view, create mode is switched off and
 * the in-progress points are cleared.
 */
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using System.ComponentModel;
using System.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    [Plugin("Veldalin.Plugins.Navisworks.AreaRenderer", "DORDENO",
    DisplayName = "AreaRenderer")]

    public class AreaRendererPlugin : RenderPlugin
    {
        #region Private Fields
        public static int blX = 0;
        public static int blY = 0;
        /// <summary>
        /// Of the four corner coordinates, only trX and trY are read here: they are the screen
        /// position that the last placed point is joined to while an area is being created.
        /// </summary>
        public static int trX = 0;
        public static int trY = 0;
        public bool editMode = false;
        public bool levelsMode = false;
        /// <summary>
        /// Starts true, but OverlayRender switches it off on any frame where the view is not an
        /// orthographic plan view.
        /// </summary>
        public bool createMode = true;
        public bool showAreaName = true;
        /// <summary>
        /// Each of these lists is cleared and refilled by RenderButton on every render with the
        /// four screen corners of its matching button.
        /// </summary>
        public List<System.Drawing.PointF> createAreaPointList = new List<System.Drawing.PointF>();
        public List<System.Drawing.PointF> editAreaPointList = new List<System.Drawing.PointF>();
        public List<System.Drawing.PointF> levelsPointList = new List<System.Drawing.PointF>();
        /// <summary>
        /// In this file pointList is only tested for being non-empty and cleared; world3DPointList
        /// holds the world points of the area being created, in click order.
        /// </summary>
        public static List<Autodesk.Navisworks.Api.Point2D> pointList = new List<Autodesk.Navisworks.Api.Point2D>();
        public static List<Autodesk.Navisworks.Api.Point3D> world3DPointList = new List<Autodesk.Navisworks.Api.Point3D>();
        public static bool isAreaRenderMode = false;
        /// <summary>
        /// Radius, in screen units, of the filled circle drawn on the first point of the area being
        /// created.
        /// </summary>
        public static double threshold = 10.0;
        #endregion
        #region Public Properties

        public bool Showing { get; private set; }
        public Viewpoint CurrentViewPoint
        {
            get;
            set;
        }

        public AreaRendererPlugin() : base()
        {
        }
        #endregion

        /// <summary>
        /// OverlayRender draws nothing while Showing is false, so this flip alone turns the whole
        /// overlay on or off.
        /// </summary>
        public void ToggleMap()
        {

            Showing = !Showing;

            ClashManagerUtils.SetClashManagerContextualIfNeeded();
        }

        /// <summary>
        /// Draws a button whose left edge is at xOffset, near the bottom of the view. It returns
        /// the corners in the order (xmin,ymin), (xmin,ymax), (xmax,ymax), (xmax,ymin), so callers
        /// read index 2 for the right edge when placing the next button. Example: text 60×20 in a
        /// view 600 high gives yBottom 560 and a rectangle from x = xOffset to xOffset+80 and from
        /// y = 560 to 595.
        /// </summary>
        private Point2D[] RenderButton(string text, bool selected, View view, Graphics graphics, double xOffset, ref List<System.Drawing.PointF> buttonPoints)
        {
            TextFontInfo displayFont = new TextFontInfo("Arial", 20, 1, false, false);

            TextExtents2D textExt = graphics.Text2DExtents(displayFont, text);

            // Layout attributes for measuring and positioning
            const int kXBorder = 10;
            const int kYBorder = 5;
            Point2D textSize = textExt.Bounds.Max;

            // The rectangle's lower y value: view height minus the text height, two vertical
            // borders and a 10-unit margin.
            var yBottom = view.Height - textSize.Y - 2 * kYBorder - 10;
            // position left edge of text string
            Point2D textPt = new Point2D(xOffset + kXBorder, yBottom + kYBorder);

            // Draw a white rectangle, cover it in turquoise if the button is selected, then draw the text.
            double rectYmin = yBottom;
            double rectXmin = textPt.X - kXBorder;
            double rectXmax = textPt.X + textSize.X + kXBorder;
            double rectYmax = textPt.Y + textSize.Y + kYBorder + 5;

            graphics.LineWidth(4.0);
            graphics.Color(Color.White, 1.0);
            graphics.Rectangle(new Point2D(rectXmin, rectYmin), new Point2D(rectXmax, rectYmax), true);     // white filled 
            if (selected)
            {
                graphics.Color(Color.FromByteRGB(0, 255, 255), 1.0);
                graphics.Rectangle(new Point2D(rectXmin, rectYmin), new Point2D(rectXmax, rectYmax), true);     // turquoise filled 
            }

            graphics.Color(Color.Black, 1.0);
            graphics.Text2D(displayFont, text, textPt, 0, 0);

            Point2D[] rectanglePoints = new Point2D[] {
            new Point2D(rectXmin, rectYmin),
            new Point2D(rectXmin, rectYmax),
            new Point2D(rectXmax, rectYmax),
            new Point2D(rectXmax, rectYmin) };

            // Cleared before refilling, so the caller's list always holds exactly the four corners
            // from this render.
            buttonPoints.Clear();
            for (int i = 0; i < 4; ++i)
            {
                buttonPoints.Add(new System.Drawing.PointF((float)rectanglePoints[i].X, (float)rectanglePoints[i].Y));
            }

            return rectanglePoints; // final (max) screen boundaries used for a layout, if needed
        }

        /// <summary>
        /// The checks run in order and any failing one returns false. True needs an orthographic
        /// projection, view-direction X and Y no greater than 0.0001, Z exactly 1 or -1, and camera
        /// rotation A and B within 0.0001 of zero.
        /// </summary>
        public bool IsInOrthographicFloorPlan(Rotation3D cameraRotate, Viewpoint newViewPoint)
        {
            if (newViewPoint.Projection != ViewpointProjection.Orthographic)
                return false;

            Vector3D viewDirection = newViewPoint.InternalViewpoint.GetCamera().ViewDir();
            if (viewDirection.X > 0.0001 || viewDirection.Y > 0.0001)
                return false;
            if (viewDirection.Z != 1 && viewDirection.Z != -1)
                return false;
            Point2D cameraAngles = new Point2D(cameraRotate.A, cameraRotate.B);
            if (cameraAngles.TolerantEquals(new Point2D(0, 0), 0.0001))
                return true;

            return false;
        }

        /// <summary>
        /// Picks a vertex that lies left of the horizontal midpoint and above the vertical
        /// midpoint. It falls back to the first vertex, or to the origin for an empty list. Despite
        /// their names, minX/minY end up holding the largest values and maxX/maxY the smallest,
        /// truncated to int. Example: for (0,0),(10,0),(10,8),(0,8) the midpoints are 5 and 4, so
        /// (0,8) is returned.
        /// </summary>
        SimplePoint3D FindTLPoint(List<SimplePoint3D> rectPoints)
        {
            if (rectPoints.Count == 0)
                return new SimplePoint3D(0, 0, 0);
            int maxX = 99999;
            int minX = 0;
            int maxY = 99999;
            int minY = 0;
            int avgX = 0;
            int avgY = 0;

            foreach (SimplePoint3D point in rectPoints)
            {

                if (point.X > minX)
                    minX = (int)point.X;
                if (point.X < maxX)
                    maxX = (int)point.X;
                if (point.Y > minY)
                    minY = (int)point.Y;
                if (point.Y < maxY)
                    maxY = (int)point.Y;
            }

            avgX = (maxX + minX) / 2;
            avgY = (maxY + minY) / 2;


            foreach (SimplePoint3D point in rectPoints)
            {
                if (point.X < avgX && point.Y > avgY)
                    return point;
            }

            return rectPoints[0];
        }

        public override void OverlayRender(View view, Graphics graphics)
        {
            if (Showing)
            {
                var viewpoint = view.CreateViewpointCopy();
                var cameraRotate = viewpoint.InternalViewpoint.GetCamera().GetRotation();

                // Leaving the plan view cancels any area being created by dropping its points.
                if (!IsInOrthographicFloorPlan(cameraRotate, viewpoint))
                {
                    createMode = false;
                    pointList.Clear();
                    world3DPointList.Clear();
                }

                int kXBorder = 20;

                AreasInfo areasInfo = AreasInfo.Instance;
                string currentLevel = areasInfo.CurrentLevel;

                // Each button starts kXBorder past the right edge of the button before it, so the
                // row is laid out left to right.
                Point2D[] rectanglePointsBtn1 = RenderButton("Create", createMode, view, graphics, 10d, ref createAreaPointList);
                Point2D[] rectanglePointsBtn2 = RenderButton("Edit", editMode, view, graphics, rectanglePointsBtn1[2].X + kXBorder, ref editAreaPointList);
                RenderButton("Filter Level: " + currentLevel, levelsMode, view, graphics, rectanglePointsBtn2[2].X + kXBorder, ref levelsPointList);

                //Render saved areas on the screen
                var areaRectList = areasInfo.AreaRectList;
                //For floor plan only render current level's Area
                var areaRectListInSpecificLevel = areasInfo.FilterAreaRectListByCurrentLevel();

                // The bounding box of all root models clamps each level's elevations, so prisms
                // are drawn no lower or higher than the model.
                ModelItemCollection itemCol = new ModelItemCollection();
                (Autodesk.Navisworks.Api.Application.ActiveDocument as Document).Models.RootItems.CopyTo(itemCol);
                BoundingBox3D totalBBox = itemCol.BoundingBox();
                // For each area on the current level, the loop draws the bottom outline at fromZ,
                // one vertical edge per vertex, then the top outline at toZ.
                for (int i = 0; i < areaRectListInSpecificLevel.Count; i++)
                {
                    graphics.Color(Color.FromByteRGB((byte)0, (byte)255, (byte)255), 1.0);
                    graphics.LineWidth((double)2.0);
                    var areaRect = areaRectListInSpecificLevel[i];
                    // In edit mode a selected area is drawn red instead of turquoise.
                    if (editMode && areaRect.Value.IsSelected)
                        graphics.Color(Color.Red, 1.0);
                    // PointList is rebuilt each frame from the screen positions of the top
                    // outline, so it follows the current camera.
                    areaRect.Value.PointList.Clear();
                    // Example: a level starting at -5 in a model whose lowest Z is 0 gets fromZ 0.
                    var fromZ = areaRect.Value.LevelFromElevation < totalBBox.Min.Z ? totalBBox.Min.Z : areaRect.Value.LevelFromElevation;
                    var toZ = areaRect.Value.LevelToElevation > totalBBox.Max.Z ? totalBBox.Max.Z : areaRect.Value.LevelToElevation;

                    for (int j = 0; j < areaRect.Value.World3DPointList.Count; j++)
                    {
                        var point1 = j;
                        // The last vertex wraps to index 0, so the outline is closed.
                        var point2 = j == areaRect.Value.World3DPointList.Count - 1 ? 0 : j + 1;
                        var startPoint = ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[point1], fromZ), view);
                        var endPoint = ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[point2], fromZ), view);
                        graphics.Line(startPoint, endPoint);
                        
                    }

                    for (int j = 0; j < areaRect.Value.World3DPointList.Count; j++)
                    {
                        var startPoint = ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[j], fromZ), view);
                        var endPoint = ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[j], toZ), view);
                        graphics.Line(startPoint, endPoint);
                    }

                    for (int j = 0; j < areaRect.Value.World3DPointList.Count; j++)
                    {
                        var point1 = j;
                        var point2 = j == areaRect.Value.World3DPointList.Count - 1 ? 0 : j + 1;
                        var startPoint = ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[point1], toZ), view);
                        graphics.Line(startPoint, ProjectTo2D(ModifyZ(areaRect.Value.World3DPointList[point2], toZ), view));
                        // Only the start point of each edge is added, which gives one screen point
                        // per vertex.
                        areaRect.Value.PointList.Add(new Point2D(startPoint.X, startPoint.Y));
                    }

                    // Display area name
                    if (showAreaName)
                    {
                        graphics.Color(Color.FromByteRGB(0, 255, 255), 1.0);
                        // The name is placed at the chosen vertex on the top face, shifted by the
                        // text offsets given to Text2D.
                        SimplePoint3D worldPoint = FindTLPoint(areaRect.Value.World3DPointList);
                        TextFontInfo displayFont = new TextFontInfo("Arial", 20, 1, false, false);
                        var areaTextPoint = ProjectTo2D(ModifyZ(worldPoint, toZ), view);
                        graphics.Text2D(displayFont, areaRect.Value.Name, areaTextPoint,10,-25);
                        
                    }
                }
                // newly added area
                if (createMode)
                {
                    graphics.Color(Color.FromByteRGB((byte)0, (byte)255, (byte)255), 1.0);
                    graphics.LineWidth((double)2.0);
                    // Display lines
                    for (int i = 0; i < world3DPointList.Count - 1; i++)
                    {
                        var startPoint = ProjectTo2D(ModifyZ(world3DPointList[i], totalBBox.Max.Z), view);
                        var endPoint = ProjectTo2D(ModifyZ(world3DPointList[i + 1], totalBBox.Max.Z), view);
                        graphics.Line(startPoint, endPoint);
                    }

                    // Display first point as circle
                    if (world3DPointList.Count > 2)
                    {
                        Point3D p1 = ModifyZ(world3DPointList[0], totalBBox.Max.Z);
                        Point2D position1 = ProjectTo2D(p1, view);
                        graphics.Circle(position1, threshold, true);
                    }
                    // Gated on pointList, so world3DPointList must be non-empty whenever pointList
                    // is, or the last-index read fails.
                    if (pointList.Count > 0)
                    {
                        Point3D end = ModifyZ(world3DPointList[world3DPointList.Count - 1], totalBBox.Max.Z);
                        ProjectionResult projectionResult = view.ProjectPoint(end, orthogKeepVertInView: false, backfaceCull: false);
                        Point2D point2 = new Point2D(trX, trY);
                        graphics.Line(new Point2D(projectionResult.X, projectionResult.Y), point2);
                    }
                }
            }
        }

        private Point3D ModifyZ(SimplePoint3D point, double newZ)
        {
            return new Point3D(point.X, point.Y, newZ);
        }

        private Point3D ModifyZ(Point3D point, double newZ)
        {
            return new Point3D(point.X, point.Y, newZ);
        }

        /// <summary>
        /// Off-view points are still projected and back faces are not culled, so edges are never
        /// dropped.
        /// </summary>
        private Point2D ProjectTo2D(Point3D point, View view)
        {
            ProjectionResult projectionResult = view.ProjectPoint(point, orthogKeepVertInView: false, backfaceCull: false);
            return new Point2D(projectionResult.X, projectionResult.Y);
        }
    }
}
