// Stand-in for Autodesk.Navisworks.Api.Interop (the Lc* native wrappers Navisworks ships; not served): only the members
// the plug-in calls, as plain objects kept per document state.
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api.Clash;

namespace Autodesk.Navisworks.Api.Interop
{
    public class LcOpState
    {
        internal LcOpBackground Background { get; } = new LcOpBackground();
        internal LcClClashResultHighlighter Highlighter { get; } = new LcClClashResultHighlighter();
        internal LcClCurrentIssue CurrentIssue { get; } = new LcClCurrentIssue();
        internal HashSet<SavedItem> VisibleSets { get; } = new HashSet<SavedItem>();

        public static LcOpState GetActiveInstance() => Application.ActiveDocument?.State;
    }

    public enum LcOpBackgroundBackgroundStyle
    {
        eLcOpBackgroundSolidColor,
        eLcOpBackgroundVerticalGradient,
        eLcOpBackgroundQuarterGradient,
        eLcOpBackgroundHorizon,
    }

    public enum LcOpBackgroundColorIndex
    {
        eLcOpBackgroundColorSolid,
        eLcOpBackgroundColorTop,
        eLcOpBackgroundColorBottom,
        eLcOpBackgroundColorTopLeft,
        eLcOpBackgroundColorTopRight,
        eLcOpBackgroundColorBottomLeft,
        eLcOpBackgroundColorBottomRight,
    }

    public class LcOpBackground
    {
        private readonly Dictionary<LcOpBackgroundColorIndex, Color> _colors = new Dictionary<LcOpBackgroundColorIndex, Color>();
        private LcOpBackgroundBackgroundStyle _style = LcOpBackgroundBackgroundStyle.eLcOpBackgroundVerticalGradient;

        public LcOpBackgroundBackgroundStyle GetStyle() => _style;
        public void SetStyle(LcOpBackgroundBackgroundStyle style) => _style = style;
        public Color GetColor(LcOpBackgroundColorIndex index) => _colors.TryGetValue(index, out var c) ? c : Color.White;
        public void SetColor(LcOpBackgroundColorIndex index, Color color) => _colors[index] = color;
    }

    public class LcOpBackgroundElement
    {
        private readonly LcOpState _state;

        private LcOpBackgroundElement(LcOpState state) => _state = state;

        public static LcOpBackgroundElement Get(LcOpState state) => new LcOpBackgroundElement(state);

        public LcOpBackground GetSettings() => _state.Background;
        public LcOpBackground EditSettings() => _state.Background;
    }

    public static class LcOpSelectionSetsElement
    {
        public static void MakeVisible(LcOpState state, SavedItem set) => state.VisibleSets.Add(set);
    }

    public class LcOaViewer { }

    public class LcOpKernelExViewer : LcOaViewer
    {
        internal LcOpKernelExViewer(View view) => View = view;

        internal View View { get; }
    }

    public class LcOaCamera
    {
        private readonly Viewpoint _viewpoint;

        internal LcOaCamera(Viewpoint viewpoint) => _viewpoint = viewpoint;

        public Vector3D UpVector() => _viewpoint.UpDirection;
        public Vector3D RightVector() => _viewpoint.RightDirection;
        public Vector3D ViewDir() => _viewpoint.ViewDirection;
        public Rotation3D GetRotation() => _viewpoint.Rotation;
    }

    public class LcOaViewpoint
    {
        private readonly Viewpoint _viewpoint;

        internal LcOaViewpoint(Viewpoint viewpoint) => _viewpoint = viewpoint;

        public LcOaCamera GetCamera() => new LcOaCamera(_viewpoint);
        public Point3D GetPosition() => _viewpoint.Position;
    }

    /// <summary>An affine transform: a 3x3 linear part and a translation.</summary>
    public class LcLMatrix4f
    {
        private readonly Matrix3 _linear;
        private readonly Vector3D _translation;

        public LcLMatrix4f(Matrix3 linear, Vector3D translation)
        {
            _linear = linear;
            _translation = translation;
        }

        public Matrix3 GetLinear() => _linear;
        public Vector3D GetTranslation() => _translation;

        /// <summary>The inverse, for a linear part that is a rotation (its transpose).</summary>
        public LcLMatrix4f Inverse()
        {
            var m = _linear;
            var t = new Matrix3(m.Get(0, 0), m.Get(1, 0), m.Get(2, 0), m.Get(0, 1), m.Get(1, 1), m.Get(2, 1), m.Get(0, 2), m.Get(1, 2), m.Get(2, 2));
            var v = _translation;
            return new LcLMatrix4f(t, new Vector3D(
                -(t.Get(0, 0) * v.X + t.Get(0, 1) * v.Y + t.Get(0, 2) * v.Z),
                -(t.Get(1, 0) * v.X + t.Get(1, 1) * v.Y + t.Get(1, 2) * v.Z),
                -(t.Get(2, 0) * v.X + t.Get(2, 1) * v.Y + t.Get(2, 2) * v.Z)));
        }
    }

    public abstract class LcOpRedline
    {
        public Color LineColor { get; private set; } = Color.Red;
        public int LineThickness { get; private set; } = 1;

        public void SetLineColor(Color color) => LineColor = color;
        public void SetLineThickness(int thickness) => LineThickness = thickness;

        /// <summary>Screen pixels (origin top left) to window space (origin bottom left).</summary>
        public static Point2D ScreenToWindowSpace(LcOpKernelExViewer viewer, Point2D point) => new Point2D(point.X, viewer.View.Height - point.Y);

        /// <summary>Window pixels to camera space (-1..1 on the height, centred).</summary>
        public static Point2D WindowToCameraSpace(LcOpKernelExViewer viewer, Point2D point)
        {
            var half = viewer.View.Height / 2.0;
            return new Point2D((point.X - viewer.View.Width / 2.0) / half, (point.Y - half) / half);
        }

        public static Point2D ScreenToCameraSpace(LcOaViewer viewer, int x, int y)
        {
            var exViewer = (LcOpKernelExViewer)viewer;
            return WindowToCameraSpace(exViewer, ScreenToWindowSpace(exViewer, new Point2D(x, y)));
        }
    }

    public class LcOpRedlineArrow : LcOpRedline
    {
        public LcOpRedlineArrow(Point2D start, Point2D end) { Start = start; End = end; }

        public Point2D Start { get; }
        public Point2D End { get; }
    }

    public class LcOpRedlineEllipse : LcOpRedline
    {
        public LcOpRedlineEllipse(Point2D corner1, Point2D corner2) { Corner1 = corner1; Corner2 = corner2; }

        public Point2D Corner1 { get; }
        public Point2D Corner2 { get; }
    }

    public class LcOpRedlineText : LcOpRedline
    {
        public LcOpRedlineText(string text, Point2D position) { Text = text; Position = position; }

        public string Text { get; }
        public Point2D Position { get; }
    }

    public class LcClClashResultHighlighter
    {
        public ClashDisplaySettings DisplaySettings { get; } = new ClashDisplaySettings();

        public static LcClClashResultHighlighter GetInstance(LcOpState state) => state.Highlighter;

        public class ClashDisplaySettings
        {
            public bool AutoLoad { get; set; } = true;
            public bool AutoZoom { get; set; } = true;
            public bool DimOther { get; set; } = true;
            public bool HideOther { get; set; }
            public bool AutoSave { get; set; }
        }
    }

    /// <summary>The clash result the Clash Detective has current.</summary>
    public class LcClCurrentIssue
    {
        public SavedItem Current { get; private set; }

        public static LcClCurrentIssue GetInstance(LcOpState state) => state.CurrentIssue;

        public SavedItem GetCurrentIssueAsSavedItem() => Current;
        public void ClearCurrentIssue() => Current = null;
        /// <summary>
        /// This stub only stores the item and ignores index, zoom and select. Navisworks can zoom
        /// to and select the clash when it makes it current; here the view and the selection stay
        /// as they were.
        /// </summary>
        public void SetCurrentIssueFromSavedItem(SavedItem item, int index, bool zoom, bool select) => Current = item;
    }

    public class LcClashReportResultSelector
    {
        public HashSet<Guid> Guids { get; } = new HashSet<Guid>();

        public void AddGuid(Guid guid) => Guids.Add(guid);
    }

    /// <summary>The Clash Detective report writer; the "viewpoints" report adds a folder "Report (filter)" of saved viewpoints.</summary>
    public static class LcClClashReport
    {
        public static int GroupMode { get; private set; }
        public static bool FilterMode { get; private set; }
        public static int ReportDriver { get; private set; }
        public static bool ViewpointsRespectHighlighting { get; private set; }

        public static void SetCurrentGroupMode(int mode) => GroupMode = mode;
        public static void SetCurrentFilterMode(bool mode) => FilterMode = mode;
        public static void SetCurrentReportDriver(int driver) => ReportDriver = driver;
        public static void SetViewpointsRespectHighlighting(bool respect) => ViewpointsRespectHighlighting = respect;

        /// <summary>
        /// guiProxy is ignored. The group, filter, driver and highlighting settings stored above
        /// never change the output here, though the Navisworks report writer applies them. Each
        /// viewpoint is the active view's camera moved to ten units above the clash centre.
        /// </summary>
        public static void WriteReport(LcOpState state, object guiProxy, LcClashReportResultSelector selector, string filter)
        {
            var document = Application.ActiveDocument;
            var folder = new FolderItem($"Report ({filter})");
            foreach (var test in document.GetClash().TestsData.Tests)
            {
                var testFolder = new FolderItem(test.DisplayName);
                foreach (var item in document.GetClash().TestsData.AllItems)
                {
                    if (item is IClashResult result && selector.Guids.Contains(item.Guid) && IsIn(item, test))
                    {
                        var vp = document.ActiveView.CreateViewpointCopy();
                        var c = result.Center;
                        vp.Position = new Point3D(c.X, c.Y, c.Z + 10);
                        testFolder.Children.Add(new SavedViewpoint(vp) { DisplayName = item.DisplayName });
                    }
                }
                if (testFolder.Children.Count > 0)
                    folder.Children.Add(testFolder);
            }
            document.SavedViewpoints.RootItem.Children.Add(folder);
        }

        private static bool IsIn(SavedItem item, SavedItem test)
        {
            for (var p = item.Parent; p != null; p = p.Parent)
                if (p == test)
                    return true;
            return false;
        }
    }
}
