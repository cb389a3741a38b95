using Autodesk.Navisworks.Api;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks
{
    /// <summary>
    /// The issues page's camera in Navisworks: BCF viewpoints read from and applied to the current view, through
    /// Navisworks' camera, clipping-plane and redline JSON. Errors are logged and a fallback is returned instead of
    /// being thrown to the caller.
    /// </summary>
    internal class CameraController
    {
        private static Document ActiveDocument => Application.ActiveDocument;

        public Task<BcfCamera> GetBcfCamera()
        {
            return Run(() => ActiveDocument.CurrentViewpoint.Value.ToBcfCamera(ActiveDocument.Units), null);
        }

        public Task<BcfCoordinate> GetCameraDirection()
        {
            return Run(() => ActiveDocument.CurrentViewpoint.Value.GetDirection(), new BcfCoordinate());
        }

        public Task<BcfCoordinate> GetPosition()
        {
            return Run(() => ActiveDocument.CurrentViewpoint.Value.GetPosition(), new BcfCoordinate());
        }

        /// <summary>The current view as a PNG data URI; an empty string when no image could be made.</summary>
        public Task<string> GetSnapshot()
        {
            return Run(() =>
            {
                var view = ActiveDocument.ActiveView;
                using var bitmap = view.GenerateImage(ImageGenerationStyle.ViewWithOverlay, view.Width, view.Height);
                using var stream = new MemoryStream();
                bitmap.Save(stream, ImageFormat.Png);
                return $"data:image/png;base64,{Convert.ToBase64String(stream.ToArray())}";
            }, string.Empty);
        }

        public Task SetBcfCamera(BcfCamera bcfCamera)
        {
            return Run(() => ApplyBcfCamera(bcfCamera), false);
        }

        /// <summary>Sets the current view's camera from the BCF camera; false when it holds neither kind.</summary>
        internal static bool ApplyBcfCamera(BcfCamera bcfCamera)
        {
            var camera = JsonConvert.DeserializeObject<AutodeskCamera>(ActiveDocument.CurrentViewpoint.Value.GetCamera());

            if (bcfCamera.PerspectiveCamera is BcfPerspectiveCamera perspective)
            {
                var scale = ToDocumentUnits(perspective.Unit);
                SetDirections(camera, perspective.CameraViewPoint, perspective.CameraDirection, perspective.CameraUpVector, scale);
                camera.Projection = CameraProjections.Perspective;
                // The vertical extent seen at the target distance gives the field of view.
                camera.VerticalExtent = 2 * camera.TargetDistance * Math.Tan(UnitConverter.SanifyFieldOfView(perspective.FieldOfView) / 2);
            }
            else if (bcfCamera.OrthogonalCamera is BcfOrthogonalCamera orthogonal)
            {
                var scale = ToDocumentUnits(orthogonal.Unit);
                SetDirections(camera, orthogonal.CameraViewPoint, orthogonal.CameraDirection, orthogonal.CameraUpVector, scale);
                camera.Projection = CameraProjections.Orthographic;
                if (orthogonal.VerticalExtent is double extent && extent > 0)
                {
                    camera.VerticalExtent = extent * scale;
                }
            }
            else
            {
                return false;
            }

            ApplyCamera(camera);
            return true;
        }

        /// <summary>Turns the camera, from where it stands, towards the point.</summary>
        public Task SetLookAt(double x, double y, double z)
        {
            return Run(() =>
            {
                var camera = JsonConvert.DeserializeObject<AutodeskCamera>(ActiveDocument.CurrentViewpoint.Value.GetCamera());
                var direction = new Vector3D(x - camera.Position[0], y - camera.Position[1], z - camera.Position[2]);
                if (direction.Length == 0)
                {
                    return false;
                }

                direction = direction.Normalize();
                camera.ViewDirection = new[] { direction.X, direction.Y, direction.Z };
                camera.UpDirection = new[] { 0.0, 0.0, 1.0 };
                ApplyCamera(camera);
                return true;
            }, false);
        }

        /// <summary>Moves the camera to the point, keeping its direction.</summary>
        public Task SetPosition(double x, double y, double z)
        {
            return Run(() =>
            {
                var camera = JsonConvert.DeserializeObject<AutodeskCamera>(ActiveDocument.CurrentViewpoint.Value.GetCamera());
                camera.Position = new[] { x, y, z };
                ApplyCamera(camera);
                return true;
            }, false);
        }

        public Task SetMarkup(BcfMarkup markup)
        {
            return Run(() => ApplyMarkup(markup), false);
        }

        internal static bool ApplyMarkup(BcfMarkup markup)
        {
            ActiveDocument.ActiveView.SetRedlines(JsonConvert.SerializeObject(new AutodeskMarkup(markup)));
            return true;
        }

        public Task ClearMarkup()
        {
            return SetMarkup(new BcfMarkup());
        }

        /// <summary>Sections become the view's clipping planes; none switches clipping off.</summary>
        public Task SetSections(IEnumerable<BcfClippingPlane> sections)
        {
            return Run(() => ApplySections(sections), false);
        }

        internal static bool ApplySections(IEnumerable<BcfClippingPlane> sections)
        {
            var planes = new AutodeskClippingPlanes(sections, ActiveDocument.Units);
            planes.Enabled = planes.Planes.Any();
            ActiveDocument.ActiveView.SetClippingPlanes(JsonConvert.SerializeObject(planes));
            ActiveDocument.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
            return true;
        }

        /// <summary>The factor from a BCF camera's unit (feet when it names none) to the document's units.</summary>
        private static double ToDocumentUnits(string unit)
        {
            return UnitConversion.ScaleFactor(UnitConverter.UnitFromAbbreviation(unit ?? "ft"), ActiveDocument.Units);
        }

        private static void SetDirections(AutodeskCamera camera, BcfCoordinate position, BcfCoordinate direction, BcfCoordinate up, double scale)
        {
            camera.Position = position.ToArray().Select(v => v * scale).ToArray();
            camera.ViewDirection = direction.ToArray();
            camera.UpDirection = up.ToArray();
        }

        private static void ApplyCamera(AutodeskCamera camera)
        {
            var viewpoint = ActiveDocument.CurrentViewpoint.CreateCopy();
            viewpoint.SetCamera(JsonConvert.SerializeObject(camera));
            ActiveDocument.CurrentViewpoint.CopyFrom(viewpoint);
            PluginHost.Messenger.Send<CameraChangedMessage>();
        }

        /// <summary>Runs on the Navisworks UI thread, where the API may be called.</summary>
        private static Task<T> Run<T>(Func<T> action, T fallback)
        {
            return Task.FromResult(UIManager.Dispatcher.SafeInvoke(() =>
            {
                try
                {
                    return ActiveDocument == null || ActiveDocument.IsClear ? fallback : action();
                }
                catch (Exception e)
                {
                    PluginHost.Log.Error(e);
                    return fallback;
                }
            }));
        }
    }
}
