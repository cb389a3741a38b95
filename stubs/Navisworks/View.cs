// Stand-in for Autodesk.Navisworks.Api (Navisworks ships it; not served): viewpoints, the view, overlay graphics and
// input types, only the members the plug-in calls. The view projects with a plain camera; overlay drawing is recorded
// in Graphics.Calls so a host program can show what a render plug-in drew.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Linq;
using Autodesk.Navisworks.Api.Interop;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Navisworks.Api
{
    public enum ViewpointProjection
    {
        Perspective,
        Orthographic,
    }

    public class Viewpoint
    {
        public Point3D Position { get; set; } = new Point3D(0, 0, 10);
        public Rotation3D Rotation { get; set; } = new Rotation3D();
        public ViewpointProjection Projection { get; set; } = ViewpointProjection.Perspective;
        public double HeightField { get; set; } = 10;
        public double FocalDistance { get; set; } = 10;
        public double AspectRatio { get; set; } = 4.0 / 3.0;

        public LcOaViewpoint InternalViewpoint => new LcOaViewpoint(this);

        public Vector3D ViewDirection => Rotate(new Vector3D(0, 0, -1));
        public Vector3D UpDirection => Rotate(new Vector3D(0, 1, 0));
        public Vector3D RightDirection => Rotate(new Vector3D(1, 0, 0));

        public Viewpoint CreateCopy() => (Viewpoint)MemberwiseClone();

        /// <summary>Moves the camera back along its direction until the box fills the view.</summary>
        public void ZoomBox(BoundingBox3D box)
        {
            if (box.IsEmpty)
                return;
            var radius = Math.Max(box.Size.Length / 2, 1e-6);
            var direction = ViewDirection;
            var distance = Projection == ViewpointProjection.Perspective ? radius / Math.Tan(Math.PI / 8) : radius * 2;
            Position = new Point3D(box.Center.X - direction.X * distance, box.Center.Y - direction.Y * distance, box.Center.Z - direction.Z * distance);
            FocalDistance = distance;
            if (Projection == ViewpointProjection.Orthographic)
                HeightField = radius * 2;
        }

        /// <summary>The camera as Navisworks' JSON form (Position, ViewDirection, UpDirection, Projection...).</summary>
        public string GetCamera() => new JObject
        {
            ["Type"] = "Camera",
            ["Version"] = 1,
            ["UnitsToMetersScaleFactor"] = 1.0,
            ["Position"] = new JArray(Position.X, Position.Y, Position.Z),
            ["ViewDirection"] = new JArray(ViewDirection.X, ViewDirection.Y, ViewDirection.Z),
            ["UpDirection"] = new JArray(UpDirection.X, UpDirection.Y, UpDirection.Z),
            ["WorldUpDirection"] = new JArray(0.0, 0.0, 1.0),
            ["Projection"] = Projection.ToString(),
            ["VerticalExtent"] = HeightField,
            ["HorizontalExtent"] = HeightField * AspectRatio,
            ["TargetDistance"] = FocalDistance,
            // The rest of the form, which readers of it require: a plain camera has no lens effects.
            ["WorldFrontDirection"] = new JArray(0.0, 1.0, 0.0),
            ["WorldRightDirection"] = new JArray(1.0, 0.0, 0.0),
            ["HorizontalScale"] = 1.0,
            ["ImageFit"] = "Automatic",
            ["NearDistance"] = 0.1,
            ["NearDistanceType"] = "Automatic",
            ["FarDistance"] = 1000.0,
            ["FarDistanceType"] = "Automatic",
            ["UpOffset"] = 0.0,
            ["RightOffset"] = 0.0,
            ["ApertureDiameter"] = 0.0,
            ["ShutterSpeed"] = 0.0,
        }.ToString(Formatting.None);

        public void SetCamera(string json)
        {
            var camera = JObject.Parse(json);
            if (camera["Position"] is JArray p)
                Position = new Point3D((double)p[0], (double)p[1], (double)p[2]);
            if (camera["ViewDirection"] is JArray d && camera["UpDirection"] is JArray u)
                Rotation = FromDirections(new Vector3D((double)d[0], (double)d[1], (double)d[2]), new Vector3D((double)u[0], (double)u[1], (double)u[2]));
            if (Enum.TryParse<ViewpointProjection>((string)camera["Projection"], out var projection))
                Projection = projection;
            HeightField = (double?)camera["VerticalExtent"] ?? HeightField;
            FocalDistance = (double?)camera["TargetDistance"] ?? FocalDistance;
        }

        /// <summary>Points the camera along <paramref name="direction"/> with <paramref name="up"/> as up.</summary>
        public void AlignDirection(Vector3D direction, Vector3D up) => Rotation = FromDirections(direction, up);

        internal Vector3D Rotate(Vector3D v)
        {
            var m = Rotation.ToMatrix3();
            return new Vector3D(m.Get(0, 0) * v.X + m.Get(0, 1) * v.Y + m.Get(0, 2) * v.Z,
                m.Get(1, 0) * v.X + m.Get(1, 1) * v.Y + m.Get(1, 2) * v.Z,
                m.Get(2, 0) * v.X + m.Get(2, 1) * v.Y + m.Get(2, 2) * v.Z);
        }

        private static Rotation3D FromDirections(Vector3D direction, Vector3D up)
        {
            // Columns of the rotation: right, up, -direction.
            var z = new Vector3D(-direction.X, -direction.Y, -direction.Z).Normalize();
            var x = up.Cross(z).Normalize();
            if (x.Length == 0)
                x = new Vector3D(1, 0, 0);
            var y = z.Cross(x);
            double m00 = x.X, m01 = y.X, m02 = z.X, m10 = x.Y, m11 = y.Y, m12 = z.Y, m20 = x.Z, m21 = y.Z, m22 = z.Z;
            var trace = m00 + m11 + m22;
            if (trace > 0)
            {
                var s = Math.Sqrt(trace + 1) * 2;
                return new Rotation3D((m21 - m12) / s, (m02 - m20) / s, (m10 - m01) / s, 0.25 * s).Normalize();
            }
            if (m00 > m11 && m00 > m22)
            {
                var s = Math.Sqrt(1 + m00 - m11 - m22) * 2;
                return new Rotation3D(0.25 * s, (m01 + m10) / s, (m02 + m20) / s, (m21 - m12) / s).Normalize();
            }
            if (m11 > m22)
            {
                var s = Math.Sqrt(1 + m11 - m00 - m22) * 2;
                return new Rotation3D((m01 + m10) / s, 0.25 * s, (m12 + m21) / s, (m02 - m20) / s).Normalize();
            }
            var t = Math.Sqrt(1 + m22 - m00 - m11) * 2;
            return new Rotation3D((m02 + m20) / t, (m12 + m21) / t, 0.25 * t, (m10 - m01) / t).Normalize();
        }
    }

    public class SavedViewpoint : SavedItem
    {
        public SavedViewpoint() : this(new Viewpoint()) { }
        public SavedViewpoint(Viewpoint viewpoint) => Viewpoint = viewpoint.CreateCopy();

        public Viewpoint Viewpoint { get; private set; }
        public RedlineCollection Redlines { get; private set; } = new RedlineCollection();
        public bool RememberHidden { get; set; }
        public bool RememberColors { get; set; }
        public string ClippingPlanes { get; set; }

        internal override void CopyParts(SavedItem source, bool withChildren, bool keepGuids)
        {
            var s = (SavedViewpoint)source;
            Viewpoint = s.Viewpoint.CreateCopy();
            Redlines = new RedlineCollection(s.Redlines);
        }
    }

    public class RedlineCollection : Collection<LcOpRedline>
    {
        public RedlineCollection() { }
        public RedlineCollection(IEnumerable<LcOpRedline> redlines) { foreach (var r in redlines) Add(r); }

        public int Size() => Count;
        public LcOpRedline ItemAt(int index) => this[index];
    }

    public enum ViewChange
    {
        JumpTo,
        JumpCut,
        Animate,
        Ignore,
    }

    [Flags]
    public enum ViewRedrawRequests
    {
        Render = 1,
        OverlayRender = 2,
        Overlay = 4,
        All = Render | OverlayRender | Overlay,
    }

    public enum ImageGenerationStyle
    {
        Scene,
        ViewWithOverlay,
    }

    public class ProjectionResult
    {
        internal ProjectionResult(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }

    public class View
    {
        private readonly Document _document;
        private string _redlines = "{\"Type\":\"RedlineCollection\",\"Values\":[],\"Version\":1}";
        private string _clippingPlanes = "{\"Type\":\"ClipPlaneSet\",\"Version\":1,\"Enabled\":false,\"Linked\":false,\"Planes\":[]}";

        internal View(Document document) => _document = document;

        public int Width { get; set; } = 1280;
        public int Height { get; set; } = 720;
        public Viewpoint Viewpoint { get; private set; } = new Viewpoint();
        public LcOpKernelExViewer Viewer => new LcOpKernelExViewer(this);
        public ViewRedrawRequests PendingRedraws { get; private set; }
        public bool IsInteractive { get; private set; }

        public Viewpoint CreateViewpointCopy() => Viewpoint.CreateCopy();

        /// <summary>
        /// The ViewChange argument is ignored and the copy takes effect at once, so Animate does
        /// not animate here as it does in Navisworks.
        /// </summary>
        public void CopyViewpointFrom(Viewpoint viewpoint, ViewChange change) => Viewpoint = viewpoint.CreateCopy();

        public string GetClippingPlanes() => _clippingPlanes;

        public void SetClippingPlanes(string json) => _clippingPlanes = string.IsNullOrEmpty(json) ? _clippingPlanes : json;

        /// <summary>The view's redlines as Navisworks' JSON form (a "RedlineCollection").</summary>
        public string GetRedlines() => _redlines;

        public void SetRedlines(string json) => _redlines = json;

        /// <summary>
        /// This stub only ORs the flags together; nothing redraws until a host calls RenderOverlay,
        /// which clears them. Navisworks redraws the view by itself.
        /// </summary>
        public void RequestDelayedRedraw(ViewRedrawRequests requests) => PendingRedraws |= requests;

        public void StartInteractive() => IsInteractive = true;

        public void EndInteractive() => IsInteractive = false;

        /// <summary>Screen position (pixels, origin bottom left) of a world point; null when behind the camera.</summary>
        public ProjectionResult ProjectPoint(Point3D point, bool orthogKeepVertInView, bool backfaceCull)
        {
            var vp = Viewpoint;
            var rel = point.Subtract(vp.Position);
            double x = rel.Dot(vp.RightDirection), y = rel.Dot(vp.UpDirection), depth = rel.Dot(vp.ViewDirection);
            if (vp.Projection == ViewpointProjection.Perspective)
            {
                if (depth <= 0)
                    return null;
                x /= depth;
                y /= depth;
                // The perspective case uses a fixed half-height of 0.5 at unit depth and ignores
                // HeightField and AspectRatio, unlike Navisworks, which projects with the camera's
                // own field of view. For example, at 1280x720 a point 1 right and 10 ahead gives x
                // = 0.1, so 640 + 0.1 / 0.5 * 360 = 712.
                var halfHeight = 0.5;
                return new ProjectionResult(Width / 2.0 + x / halfHeight * Height / 2.0, Height / 2.0 + y / halfHeight * Height / 2.0);
            }
            var scale = Height / Math.Max(vp.HeightField, 1e-9);
            return new ProjectionResult(Width / 2.0 + x * scale, Height / 2.0 + y * scale);
        }

        /// <summary>A blank image of the view's size; the stand-in does not render the model.</summary>
        public Bitmap GenerateImage(ImageGenerationStyle style, int width, int height, bool transparent = false) => new Bitmap(width, height);

        /// <summary>Runs every loaded render plug-in's overlay pass and returns what they drew.</summary>
        public IReadOnlyList<string> RenderOverlay()
        {
            var graphics = new Graphics();
            foreach (var plugin in Application.Plugins.LoadedPlugins.OfType<Plugins.RenderPlugin>())
                plugin.OverlayRender(this, graphics);
            PendingRedraws = 0;
            return graphics.Calls;
        }
    }

    public class TextFontInfo
    {
        /// <summary>
        /// The weight, italic and underline arguments are dropped in this stub; Navisworks draws
        /// the text with them.
        /// </summary>
        public TextFontInfo(string face, double height, int weight, bool italic, bool underline)
        {
            Face = face;
            Height = height;
        }

        public string Face { get; }
        public double Height { get; }
    }

    public class TextExtents2D
    {
        internal TextExtents2D(double width, double height) => Bounds = new BoundingBox2D(new Point2D(0, 0), new Point2D(width, height));

        public BoundingBox2D Bounds { get; }
    }

    public class BoundingBox2D
    {
        public BoundingBox2D(Point2D min, Point2D max)
        {
            Min = min;
            Max = max;
        }

        public Point2D Min { get; }
        public Point2D Max { get; }
    }

    /// <summary>Overlay drawing; each call is recorded as text.</summary>
    public class Graphics
    {
        private readonly List<string> _calls = new List<string>();

        public IReadOnlyList<string> Calls => _calls;

        public void Color(Color color, double alpha) => _calls.Add($"Color {color} {alpha}");
        public void LineWidth(double width) => _calls.Add($"LineWidth {width}");
        public void Line(Point2D a, Point2D b) => _calls.Add($"Line {a} {b}");
        public void Line(Point3D a, Point3D b) => _calls.Add($"Line {a} {b}");
        public void Polyline2D(IEnumerable<Point2D> points) => _calls.Add($"Polyline2D {string.Join(" ", points)}");
        public void Rectangle(Point2D min, Point2D max, bool filled) => _calls.Add($"Rectangle {min} {max} {filled}");
        public void Circle(Point2D center, double radius, bool filled) => _calls.Add($"Circle {center} {radius} {filled}");
        public void Ellipse(Point2D center, double xRadius, double yRadius, bool filled) => _calls.Add($"Ellipse {center} {xRadius} {yRadius} {filled}");
        public void Triangle(Point2D a, Point2D b, Point2D c, bool filled) => _calls.Add($"Triangle {a} {b} {c} {filled}");
        public void Triangle(Point3D a, Point3D b, Point3D c, bool filled) => _calls.Add($"Triangle {a} {b} {c} {filled}");
        /// <summary>
        /// Only the text and position are recorded; the font and the two offsets leave no trace in
        /// Calls.
        /// </summary>
        public void Text2D(TextFontInfo font, string text, Point2D position, double xOffset, double yOffset) => _calls.Add($"Text2D \"{text}\" {position}");
        /// <summary>
        /// The width is an estimate of 0.6 × font height per character, so "abc" at height 10 gives
        /// 18 by 10. Navisworks measures the actual glyphs.
        /// </summary>
        public TextExtents2D Text2DExtents(TextFontInfo font, string text) => new TextExtents2D(text.Length * font.Height * 0.6, font.Height);
        public void Bitmap(int index, Point2D position, uint width, uint height, double alpha) => _calls.Add($"Bitmap {index} {position} {width}x{height}");
    }

    [Flags]
    public enum KeyModifiers
    {
        None = 0,
        kNone = 0,
        Shift = 1,
        Control = 2,
        Alt = 4,
    }

    public enum Cursor
    {
        Default,
        None,
        Crosshair,
        Hand,
    }
}
