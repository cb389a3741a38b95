using Autodesk.Navisworks.Api;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>
/// The issues pane's camera: CameraHostObject -> CameraController, which runs every call through UIManager.Dispatcher
/// (WPF), so the test calls the controller's work below that call, on the current view.
/// </summary>
[Collection("navisworks")]
public class IssuesCameraTests
{
    [Fact]
    public void BcfViewpointToAndFromNavisworksView()
    {
        var document = new Document { Units = Units.Meters };
        NavisworksHost.SetMainDocument(document);
        var view = document.ActiveView;

        // A BCF camera at 1, 2, 3 m (given in feet), looking along +X, with a 90° vertical field of view.
        Assert.True(CameraController.ApplyBcfCamera(new BcfCamera
        {
            PerspectiveCamera = new BcfPerspectiveCamera
            {
                CameraViewPoint = new BcfCoordinate(1 / 0.3048, 2 / 0.3048, 3 / 0.3048), CameraDirection = new BcfCoordinate(1, 0, 0),
                CameraUpVector = new BcfCoordinate(0, 0, 1), FieldOfView = 90, Unit = "ft",
            },
        }));

        // Navisworks -> BCF: feet, whatever the document's units.
        var current = document.CurrentViewpoint.Value;
        var perspective = current.ToBcfCamera(document.Units).PerspectiveCamera;
        Assert.Equal("ft", perspective.Unit);
        Assert.Equal(new[] { 1, 2, 3 }.Select(v => v / 0.3048), perspective.CameraViewPoint.ToArray(), new Tolerance());
        Assert.Equal(new[] { 1.0, 0, 0 }, perspective.CameraDirection.ToArray(), new Tolerance());
        Assert.Equal(90, perspective.FieldOfView, 3);
        Assert.Equal(new[] { 1.0, 0, 0 }, current.GetDirection().ToArray(), new Tolerance());
        Assert.Equal(new[] { 1.0, 2, 3 }, current.GetPosition().ToArray(), new Tolerance());
        current.Projection = ViewpointProjection.Orthographic;
        var orthogonal = current.ToBcfCamera(document.Units).OrthogonalCamera;
        // The height the 90° view sees at its target distance (the view's 10 m).
        Assert.Equal(20 / 0.3048, orthogonal.VerticalExtent.Value, 3);

        // BCF sections -> the view's clipping planes, in the document's units.
        var sections = new[] { new BcfClippingPlane { Direction = new BcfCoordinate(0, 0, 1), Value = 10, Unit = "ft" } };
        Assert.True(CameraController.ApplySections(sections));
        var planes = JObject.Parse(view.GetClippingPlanes());
        Assert.Equal(("ClipPlaneSet", true), ((string)planes["Type"], (bool)planes["Enabled"]));
        Assert.Equal(new[] { 0, 0, 1 }, planes["Planes"][0]["Normal"].Select(n => (int)n));
        Assert.Equal(3.048, (double)planes["Planes"][0]["Distance"], 3);

        // BCF markup -> the view's redlines.
        var markup = new BcfMarkup
        {
            Arrows = [new BcfArrowMarkup { Color = new BcfColor { R = 255 }, StartPoint = new BcfPoint(0.1, 0.2), EndPoint = new BcfPoint(0.3, 0.4), Thickness = 2 }],
            Text = [new BcfTextMarkup { Color = new BcfColor(), Origin = new BcfPoint(0.5, 0.5), Text = "Clash" }],
        };
        Assert.True(CameraController.ApplyMarkup(markup));
        var redlines = JObject.Parse(view.GetRedlines());
        Assert.Equal("RedlineCollection", (string)redlines["Type"]);
        Assert.Equal(new[] { "RedlineArrow", "RedlineText" }, redlines["Values"].Select(v => (string)v["Type"]));
        Assert.Equal(new[] { 1.0, 0, 0 }, redlines["Values"][0]["Color"].Select(c => (double)c));
        Assert.Equal(new[] { 0.3, 0.4 }, redlines["Values"][0]["End"].Select(c => (double)c));
        Assert.Equal("Clash", (string)redlines["Values"][1]["Text"]);
    }

    sealed class Tolerance : IEqualityComparer<double>
    {
        public bool Equals(double x, double y) => Math.Abs(x - y) < 1e-6;
        public int GetHashCode(double obj) => 0;
    }
}
