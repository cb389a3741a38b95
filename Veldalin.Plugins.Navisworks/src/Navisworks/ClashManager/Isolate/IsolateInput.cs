/*
 * Turns mouse input into resizing of the isolate section box, which lives in IsolateRenderer's
 * static fields. MouseDown hit-tests the handle triangles, then records the grabbed face in
 * planeToMove and stores the starting mouse point. MouseDrag projects each mouse step onto that
 * face's screen-space axis, scales it by the handle scale and rebuilds boundingBox. MouseUp copies
 * the result into initialBoundingBox and sets planeToMove back to -1, which means no drag is
 * active. None of the three edits the box while the orient plugin is showing.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Veldalin.Plugins.Navisworks.ClashManager.Orient;
using System;
using static System.Math;

namespace Veldalin.Plugins.Navisworks.ClashManager.Isolate
{
    [Plugin("Veldalin.Plugins.Navisworks.Isolate.Input", "PRCR")]

    public class IsolateInput : InputPlugin
    {
        readonly OrientPlugin _orientAddIn;

        public IsolateInput()
        {
            // Looked up once here; its IsShowing flag suspends all box editing in this class.
            _orientAddIn = (OrientPlugin)PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Orient", "PRCR");
        }

        public override bool MouseDrag(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, int x, int y, double timeOffset)
        {
            // Acts only during a grab started in MouseDown; the base call below runs either way.
            if (IsolateRenderer.isShowing && IsolateRenderer.planeToMove != -1 && !_orientAddIn.IsShowing && IsolateRenderer.showHandles)
            {
                // figure out how much to adjust the bounding box by
                var newMousePoint = new Vector2D(x, y);
                var screenSpaceMovementVector = newMousePoint - IsolateRenderer.lastMousePoint;
                var screenSpaceVectorToProject = IsolateRenderer.screenSpaceAxisLines[IsolateRenderer.planeToMove];
                // Only motion along the grabbed face's screen axis counts. A move of (10, 0)
                // pixels against axis (3, 4) gives a dot product of 30. Dividing by the axis
                // length 5 gives 6 pixels, and a handle scale of 2 turns that into 3 units.
                var distanceToMovePlane = screenSpaceMovementVector.Dot(screenSpaceVectorToProject) / screenSpaceVectorToProject.Length / IsolateRenderer.dragHandleScales[IsolateRenderer.planeToMove];

                IsolateRenderer.boundingBox = MakeBoundingBox(IsolateRenderer.boundingBox.Min, IsolateRenderer.boundingBox.Max, distanceToMovePlane);

                // Each drag event then applies only the step since the previous event, not the
                // total since the grab.
                IsolateRenderer.lastMousePoint = newMousePoint;

                view.RequestDelayedRedraw(ViewRedrawRequests.OverlayRender);
            }

            return base.MouseDrag(view, modifiers, x, y, timeOffset);
        }

        /// <summary>
        /// Moves the one face picked by planeToMove. Top, Left and Back shift the max corner's Y, X
        /// and Z, and the other three shift the min corner.
        /// </summary>
        private BoundingBox3D MakeBoundingBox(Point3D min, Point3D max, double distanceToMovePlane)
        {
            var planeToMove = IsolateRenderer.planeToMove;
            switch (planeToMove)
            {
                case (int)IsolateRenderer.Side.Top:
                    // Top
                    var newTopPoint = new Point3D(max.X, max.Y + distanceToMovePlane, max.Z);
                    // A move is dropped when the face would end within 1 unit of the opposite one.
                    // With min.Y 0 and max.Y 5, a distance of -4.5 gives 0.5 and is ignored. A
                    // distance of -7 gives -2 and is accepted, because Abs lets the face pass the
                    // other side.
                    if (Abs(newTopPoint.Y - min.Y) > 1)
                    {
                        max = newTopPoint;
                    }
                    break;

                case (int)IsolateRenderer.Side.Bottom:
                    // Bottom
                    var newBottomPoint = new Point3D(min.X, min.Y + distanceToMovePlane, min.Z);
                    if (Abs(max.Y - newBottomPoint.Y) > 1)
                    {
                        min = newBottomPoint;
                    }
                    break;

                case (int)IsolateRenderer.Side.Left:
                    // Left
                    var newLeftPoint = new Point3D(max.X + distanceToMovePlane, max.Y, max.Z);
                    if (Abs(newLeftPoint.X - min.X) > 1)
                    {
                        max = newLeftPoint;
                    }
                    break;

                case (int)IsolateRenderer.Side.Right:
                    // Right
                    var newRightPoint = new Point3D(min.X + distanceToMovePlane, min.Y, min.Z);
                    if (Abs(max.X - newRightPoint.X) > 1)
                    {
                        min = newRightPoint;
                    }
                    break;

                case (int)IsolateRenderer.Side.Back:
                    // Back
                    var newBackPoint = new Point3D(max.X, max.Y, max.Z + distanceToMovePlane);
                    if (Abs(newBackPoint.Z - min.Z) > 1)
                    {
                        max = newBackPoint;
                    }
                    break;

                case (int)IsolateRenderer.Side.Front:
                    // Front
                    var newFrontPoint = new Point3D(min.X, min.Y, min.Z + distanceToMovePlane);
                    if (Abs(max.Z - newFrontPoint.Z) > 1)
                    {
                        min = newFrontPoint;
                    }
                    break;
            }

            // Re-sorts each axis so min stays below max after a face crosses its opposite. In the
            // -7 case, min.Y becomes -2 and max.Y becomes 0.
            var minX = min.X >= max.X ? max.X : min.X;
            var minY = min.Y >= max.Y ? max.Y : min.Y;
            var minZ = min.Z >= max.Z ? max.Z : min.Z;
            var maxX = min.X >= max.X ? min.X : max.X;
            var maxY = min.Y >= max.Y ? min.Y : max.Y;
            var maxZ = min.Z >= max.Z ? min.Z : max.Z;

            return new BoundingBox3D(new Point3D(minX, minY, minZ), new Point3D(maxX, maxY, maxZ));
        }

        public override bool MouseDown(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if (IsolateRenderer.isShowing && !_orientAddIn.IsShowing && IsolateRenderer.showHandles)
            {
                // check if the mouse down target is a handle
                for (int i = 0; i < IsolateRenderer.dragHandlePoints.Length; i++)
                {
                    // Uses the handle index into trianglePoints, so that array must be at least as
                    // long as dragHandlePoints. The first triangle that contains the click wins.
                    if (PolygonUtils.IsInConvexPolygon(IsolateRenderer.trianglePoints[i], new Point2D(x, y)))
                    {
                        IsolateRenderer.planeToMove = i;
                        IsolateRenderer.UpdateScreenSpaceAxisLines();
                        IsolateRenderer.lastMousePoint = new Vector2D(x, y);
                        return true;
                    }
                }
            }

            return base.MouseDown(view, modifiers, button, x, y, timeOffset);
        }

        public override bool MouseUp(Autodesk.Navisworks.Api.View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset)
        {
            if (IsolateRenderer.isShowing && IsolateRenderer.planeToMove != -1 && !_orientAddIn.IsShowing)
            {
                // save off the resized bounding box
                IsolateRenderer.initialBoundingBox = IsolateRenderer.boundingBox;
                // Ends the drag so later MouseDrag calls leave the box alone.
                IsolateRenderer.planeToMove = -1;
            }

            return base.MouseUp(view, modifiers, button, x, y, timeOffset);
        }
    }
}
