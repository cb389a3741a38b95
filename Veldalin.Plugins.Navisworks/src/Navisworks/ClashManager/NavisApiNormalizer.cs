/*
 * Wraps Navisworks API calls for the clash manager: capturing the active view as an image, mapping
 * screen points into camera space, building redline ellipse, text and arrow objects, resetting
 * hidden items, and setting a clash result's status. No state is kept between calls.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using System.Drawing;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public static class NavisApiNormalizer
    {
        public static Bitmap GenerateImageWithOverlay()
        {
            View view = Application.ActiveDocument.ActiveView;
           
            // The image takes the active view's current pixel width and height.
            return view.GenerateImage(ImageGenerationStyle.ViewWithOverlay, view.Width, view.Height, true);
        }

        public static Point2D ScreenToCameraSpace(Point2D pointScreenSpace, bool world3d = false)
        {
            // Get the screen point in Window space by converting it relative to the top left of the active viewer. 
            LcOpKernelExViewer viewer = Application.ActiveDocument.ActiveView.Viewer;

            // The screen point must first become relative to the viewer window; only that window
            // point can be mapped to camera space.
            Point2D pointWindowSpace = LcOpRedline.ScreenToWindowSpace(viewer, pointScreenSpace);

            return LcOpRedline.WindowToCameraSpace(viewer, pointWindowSpace);
        }

        public static LcOpRedlineEllipse GetLcOpRedlineEllipse(Point2D start, Point2D end, bool world3d = false)
        {
            return new LcOpRedlineEllipse(start, end);
        }

        public static void ResetAllHiddenToModelState()
        {
            Application.ActiveDocument.Models.ResetAllHiddenToModelState();
        }

        internal static LcOpRedlineText GetLcOpRedlineText(string text, Point2D textBasePoint, double scale = 1, bool world3d = false)
        {
            return new LcOpRedlineText(text, textBasePoint);
        }

        internal static LcOpRedlineArrow GetLcOpRedlineArrow(Point2D start, Point2D end, bool world3d = false)
        {
            return new LcOpRedlineArrow(start, end);
        }

        /// <summary>
        /// Dispatches on the concrete type to reach the matching TestsEditResultStatus overload. It
        /// passes the existing AssignedTo so only the status changes. An IClashResult of any other
        /// type is left untouched.
        /// </summary>
        internal static void SetClashTestStatus(this DocumentClashTests tests, IClashResult clash, ClashResultStatus status)
        {
            if (clash is ClashResult singleClash)
            {
                tests.TestsEditResultStatus(singleClash, status, singleClash.AssignedTo);
            }
            else if (clash is ClashResultGroup clashGroup)
            {
                tests.TestsEditResultStatus(clashGroup, status, clashGroup.AssignedTo);
            }
        }
    }
}
