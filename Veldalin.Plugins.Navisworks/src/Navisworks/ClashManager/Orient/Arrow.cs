/*
 * Draws a red arrow on screen whose tip is the projection of a fixed 3D point, and tests clicks
 * against it. Every projection rebuilds the head triangle, shaft line and click polygon from the
 * tip. They are scaled by 1 or 2 from the view width and rotated about the tip by Rotation, so the
 * shapes follow the camera. RedlineTailPoint and RedlineTipPoint give the shaft end and the tip
 * for saved redlines.
 */
using System.Drawing;
using Autodesk.Navisworks.Api;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using Color = Autodesk.Navisworks.Api.Color;
using Graphics = Autodesk.Navisworks.Api.Graphics;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient
{
    public class Arrow
    {
        private readonly Point3D centerPoint;

        public Arrow(Point3D centerPoint, View activeView)
        {
            this.centerPoint = centerPoint;
            this.Rotation = 0D;
            
            // Builds the shapes at once so WasClicked and the redline points work before any Draw.
            UpdateArrow(activeView.ProjectPoint(centerPoint, false, false), GetScale(activeView.Width));
        }

        /// <summary>
        /// Read on each rebuild, so a change shows at the next Draw or UpdateArrowWithView.
        /// </summary>
        public double Rotation { get; set; }

        public Point2D RedlineTailPoint { get; private set; }

        public Point2D RedlineTipPoint { get; private set; }

        private PointF[] ArrowPolygon { get; set; }

        private Point2D[] RectanglePoints { get; set; }

        private Point2D[] TrianglePoints { get; set; }
        
        public void Draw(View activeView, Graphics g)
        {
            // -1 means the point did not project on this view; nothing is drawn and the old shapes
            // remain.
            var scale = UpdateArrowWithView(activeView);
            if (scale == -1)
            {
                return;
            }
            
            var guidelineColor = Color.FromByteRGB(255, 0, 0);
            g.Color(guidelineColor, 0.9);
            g.LineWidth(15 * scale);
            g.Triangle(TrianglePoints[0], TrianglePoints[1], TrianglePoints[2], true);
            g.Line(RectanglePoints[0], RectanglePoints[1]);
        }

        public double UpdateArrowWithView(View activeView)
        {
            var result = activeView.ProjectPoint(this.centerPoint, false, true);
            var scale = GetScale(activeView.Width);
            if (result != null)
            {
                UpdateArrow(result, scale);
                return scale;
            }

            return -1;
        }

        public bool WasClicked(PointF clickPoint)
        {
            return PolygonUtils.IsInConvexPolygon(ArrowPolygon, clickPoint);
        }
        
        private void UpdateArrow(ProjectionResult result, double scale)
        {
            var tip = new Point2D(result.X, result.Y);
            
            RedlineTipPoint = tip;
            
            // Click area: a band 15 wide at scale 1 around the shaft from offset 20 to 200;
            // corners (25.3, 14.7) and (14.7, 25.3) lie 15 apart.
            ArrowPolygon = new[]
            {
                new PointF((float)(tip.X + 25.3 * scale), (float)(tip.Y + 14.7 * scale)),
                new PointF((float)(tip.X + 205.3 * scale), (float)(tip.Y + 194.7 * scale)),
                new PointF((float)(tip.X + 194.7 * scale), (float)(tip.Y + 205.3 * scale)),
                new PointF((float)(tip.X + 14.7 * scale), (float)(tip.Y + 25.3 * scale))
            };
            
            // With scale 1 and tip (100, 100), the head is (100, 100), (136, 104), (104, 136) and
            // the shaft runs from (120, 120) to (300, 300).
            TrianglePoints = new[]
            {
                tip,
                new Point2D(tip.X + 36 * scale, tip.Y + 4 * scale),
                new Point2D(tip.X + 4 * scale, tip.Y + 36 * scale),
            };
            
            RectanglePoints = new []
            {
                new Point2D(tip.X + 20 * scale, tip.Y + 20 * scale),
                new Point2D(tip.X + 200 * scale, tip.Y + 200 * scale),

            };

            this.ArrowPolygon = PolygonUtils.RotatePolygon(this.ArrowPolygon, tip, this.Rotation);
            this.TrianglePoints = PolygonUtils.RotateNavisPolygon(this.TrianglePoints, tip, this.Rotation);
            this.RectanglePoints = PolygonUtils.RotateNavisPolygon(this.RectanglePoints, tip, this.Rotation);
            
            

            // Taken after rotation, so the tail follows Rotation.
            RedlineTailPoint = RectanglePoints[1];
        }

        private double GetScale(int viewWidth)
        {
            // E.g. width 1999 gives 1 and 2560 gives 2, doubling every offset and the line width.
            if (viewWidth >= 2000)
            {
                return 2;
            }

            return 1;
        }
    }
}
