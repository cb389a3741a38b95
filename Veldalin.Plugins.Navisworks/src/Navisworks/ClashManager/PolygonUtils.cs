/*
 * Plane geometry on 2D vertex arrays, with overloads for Navisworks Point2D and System.Drawing
 * PointF: a point-in-polygon test, a shoelace area, and rotation about a center. Vertices are
 * taken in order, with an implied closing edge from the last vertex back to the first. The
 * rotation methods overwrite the caller's array and return that same array, so the input is not
 * preserved.
 */
using Autodesk.Navisworks.Api;

using System.Drawing;
using System.Linq;

using static System.Math;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        public class PolygonUtils
        {
                /// <summary>
                /// Even-odd ray test: for each edge from j to i that straddles the test point's Y,
                /// it computes where the edge crosses that horizontal line and flips the result if
                /// the crossing lies left of the point. An odd number of flips means inside. The
                /// straddle check keeps the two Y values unequal, so the division never divides by
                /// zero. An empty array returns false.
                /// </summary>
                public static bool IsInConvexPolygon(Point2D[] polygon, Point2D testPoint)
                {
                        bool result = false;
                        int j = polygon.Count() - 1;
                        for (int i = 0; i < polygon.Count(); i++)
                        {
                                if ((polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y) || (polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y))
                                {
                                        if (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < testPoint.X)
                                        {
                                                result = !result;
                                        }
                                }
                                // j trails i by one, so each pass takes the edge from the previous
                                // vertex; starting j at the last vertex closes the polygon.
                                j = i;
                        }
                        return result;
                }


        /// <summary>
        /// Same crossing test on PointF coordinates.
        /// </summary>
        public static bool IsInConvexPolygon(PointF[] polygon, PointF testPoint)
        {
            bool result = false;
            int j = polygon.Count() - 1;
            for (int i = 0; i < polygon.Count(); i++)
            {
                if ((polygon[i].Y < testPoint.Y && polygon[j].Y >= testPoint.Y) || (polygon[j].Y < testPoint.Y && polygon[i].Y >= testPoint.Y))
                {
                    if (polygon[i].X + (testPoint.Y - polygon[i].Y) / (polygon[j].Y - polygon[i].Y) * (polygon[j].X - polygon[i].X) < testPoint.X)
                    {
                        result = !result;
                    }
                }
                j = i;
            }
            return result;
        }

        /// <summary>
        /// From https://www.geeksforgeeks.org/area-of-a-polygon-with-given-n-ordered-vertices/
        /// </summary>
        public static double CalculatePolygonArea(PointF[] polygon)
        {
            // Sums the cross products of consecutive vertex pairs, wrapping at the end; Abs makes
            // winding order irrelevant. Example: the square (0,0),(2,0),(2,2),(0,2) gives terms 0,
            // 4, 4, 0, a sum of 8 and an area of 4. An empty array gives 0.
            int n = polygon.Length;

            double area = 0;
            // Calculate value of shoelace formula 
            for (int i = 0; i < n; i++)
            {
                int j = (i + 1) % n;
                area += polygon[i].X * polygon[j].Y - polygon[j].X * polygon[i].Y;
            }
            area = Abs(area) / 2.0;

            return area;
        }


        /// <summary>
        /// Rotates each vertex by angleInDegrees about centerPoint using the 2D rotation matrix;
        /// positive angles turn from +X toward +Y. Example: (1,0) about (0,0) by 90 gives about
        /// (0,1). Results are cast to float, so precision is lost.
        /// </summary>
        public static PointF[] RotatePolygon(PointF[] polygon, Point2D centerPoint, double angleInDegrees)
        {
            for (int i = 0; i < polygon.Count(); i++)
            {
                var a = polygon[i];

                //adapted from https://stackoverflow.com/questions/30419929/getting-the-coordinate-after-a-point-rotation

                // Convert to radians.
                double rad = angleInDegrees * (PI / 180.0);

                // Find the rotation components.
                double cos_theta = Cos(rad);
                double sin_theta = Sin(rad);

                // Rotate the point.
                var rotatedPoint = new PointF
                {
                        X = (float)
                                (cos_theta * (a.X - centerPoint.X) -
                                sin_theta * (a.Y - centerPoint.Y) +
                                centerPoint.X),
                        Y = (float)
                                (sin_theta * (a.X - centerPoint.X) +
                                cos_theta * (a.Y - centerPoint.Y) +
                                centerPoint.Y)
                };

                // Writes back into the caller's array.
                polygon[i] = rotatedPoint;
            }

            return polygon;
        }

        /// <summary>
        /// Same rotation in double precision; each vertex is replaced by a new Point2D in the
        /// caller's array.
        /// </summary>
        public static Point2D[] RotateNavisPolygon(Point2D[] polygon, Point2D centerPoint, double angleInDegrees)
        {
            for (int i = 0; i < polygon.Count(); i++)
            {
                var a = polygon[i];

                //adapted from https://stackoverflow.com/questions/30419929/getting-the-coordinate-after-a-point-rotation

                // Convert to radians.
                double rad = angleInDegrees * (PI / 180);

                // Find the rotation components.
                double cos_theta = Cos(rad);
                double sin_theta = Sin(rad);

                // Rotate the point.
                var newX =
                                (cos_theta * (a.X - centerPoint.X) -
                                sin_theta * (a.Y - centerPoint.Y) +
                                centerPoint.X);
                var newY =
                                (sin_theta * (a.X - centerPoint.X) +
                                cos_theta * (a.Y - centerPoint.Y) +
                                centerPoint.Y);

                polygon[i] = new Point2D(newX, newY);
            }

            return polygon;
        }



    }
}
