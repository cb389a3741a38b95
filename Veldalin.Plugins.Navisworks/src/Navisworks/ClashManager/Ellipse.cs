/*
 * Represents one clash group as an ellipse drawn over the view. The constructor takes the bounding
 * box around the group's clash results once and keeps its center plus its max and min corners in
 * model space. Each Draw call projects those three points into the current view, derives on-screen
 * radii, fills the ellipse in Color and stamps the group's number bitmap at its center. WasClicked
 * tests clicks against the center and radii stored by the most recent successful Draw, so it
 * returns false until Draw has projected at least once.
 */
using Autodesk.Navisworks.Api;
using Point3D = Autodesk.Navisworks.Api.Point3D;
using Graphics = Autodesk.Navisworks.Api.Graphics;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        public class Ellipse
        {
                public Ellipse(ClashGroupWorkingCopy group)
                {
                        ClashGroup = group;
                        // NumberOfModels is counted once here and is not refreshed if the group's
                        // results change later.
                        NumberOfModels = ClashManagerUtils.CountModelsInClashList(group.ClashResults);
                        Hotness = 0;
                        // The model-space points are fixed here; only their screen projections
                        // change from view to view.
                        CalculateEllipse();
                }

                public Point2D Center { get; private set; }
                /// <summary>
                /// XRadiusPoint holds the bounding box max corner and YRadiusPoint the min corner;
                /// Draw uses only the screen X offset of the first and the screen Y offset of the
                /// second.
                /// </summary>
                public Point3D XRadiusPoint { get; private set; }
                public Point3D YRadiusPoint { get; private set; }

                public List<ClashResultWorkingCopy> Clashes
                {
                        get
                        {
                                return ClashGroup.ClashResults;
                        }
                }
                public int NumberOfClashes
                {
                        get
                        {
                                return ClashGroup.ClashResults.Count;
                        }
                }
                public Point3D ClashCentroid { get; private set; }
                public int NumberOfModels { get; private set; }
                public double ProjectedXRadius { get; private set; }
                public double ProjectedYRadius { get; private set; }
                public Point2D ProjectedCenter { get; private set; }

                public Autodesk.Navisworks.Api.Color Color { get; set; }
                public double Hotness { get; set; }

                public ClashGroupWorkingCopy ClashGroup { get; }

                public void Draw(int index, View view, Graphics g)
                {
                        g.Color(Color, 1.0);
                        ProjectionResult projClashCentroid = view.ProjectPoint(ClashCentroid, false, true);
                        ProjectionResult projXLocal = view.ProjectPoint(XRadiusPoint, false, true);
                        ProjectionResult projYLocal = view.ProjectPoint(YRadiusPoint, false, true);

                        // If any of the three points fails to project, nothing is drawn and the
                        // projected values from the previous Draw stay in place, so WasClicked
                        // keeps testing the old position.
                        if (projClashCentroid != null && projXLocal != null && projYLocal != null)
                        {
                                // Radii are absolute screen distances, X from the centroid to the
                                // max corner and Y from the centroid to the min corner. Example:
                                // centroid X 300 and max corner X 290 give an X radius of 10.
                                ProjectedXRadius = projXLocal.X - projClashCentroid.X >= 0 ? projXLocal.X - projClashCentroid.X : (projClashCentroid.X - projXLocal.X);
                                ProjectedYRadius = projYLocal.Y - projClashCentroid.Y >= 0 ? projYLocal.Y - projClashCentroid.Y : (projClashCentroid.Y - projYLocal.Y);
                                ProjectedCenter = new Point2D(projClashCentroid.X, projClashCentroid.Y);
                                // A floor of 20 keeps tiny or edge-on groups visible and
                                // clickable; the 10 above becomes 20.
                                ProjectedXRadius = Math.Max(ProjectedXRadius, 20.0);
                                ProjectedYRadius = Math.Max(ProjectedYRadius, 20.0);

                                g.Ellipse(ProjectedCenter, ProjectedXRadius, ProjectedYRadius, true);
                                // Labels are one-based, so index 0 shows bitmap number 1.
                                DrawText(index + 1, view, g);
                        }
                }

                public bool WasClicked(PointF clickPoint)
                {
                        // Standard ellipse test: dx²/rx² + dy²/ry² ≤ 1. Example: center (100,100),
                        // radii 40 and 20, click (120,110) gives 400/1600 + 100/400 = 0.5, so it
                        // counts as a hit.
                        if (ProjectedCenter != null && !double.IsNaN(ProjectedXRadius) && !double.IsNaN(ProjectedYRadius))
                        {
                                double val1 = (Math.Pow(clickPoint.X - ProjectedCenter.X, 2) / Math.Pow(ProjectedXRadius, 2));
                                double val2 = (Math.Pow(clickPoint.Y - ProjectedCenter.Y, 2) / Math.Pow(ProjectedYRadius, 2));

                                if (val1 + val2 <= 1)
                                {
                                        return true;
                                }
                        }

                        return false;
                }

                private void DrawText(int number, View view, Graphics g)
                {
                        // Number bitmaps come from the heat map render plugin's registry; a number
                        // with no registered bitmap draws no label.
                        HeatMapPlugin heatMapPlugin = (HeatMapPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.HeatMap.Render", "PRCR");
                        if (heatMapPlugin.RegisteredNumberBitmaps.ContainsKey(number))
                        {
                                var image = heatMapPlugin.RegisteredNumberBitmaps[number];
                                // The label is scaled to between 100 and 200 screen units wide,
                                // depending on the view width, and centered on the ellipse center.
                                image.SetScreenAreaFromView(view, 100, 200,
                                        ScreenReference.CenterOnPoint, (int)ProjectedCenter.X, (int)ProjectedCenter.Y);
                                ClashManagerUtils.Bitmap(g, image, 1);
                        }
                }

                private void CalculateEllipse()
                {
                        BoundingBox3D clashBounds = ClashManagerUtils.GetBoundingBoxAroundClashes(Clashes);
                        ClashCentroid = clashBounds.Center;
                        XRadiusPoint = clashBounds.Max;
                        YRadiusPoint = clashBounds.Min;
                }
        }
}
