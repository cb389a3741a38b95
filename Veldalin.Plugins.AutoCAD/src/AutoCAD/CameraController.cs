namespace Veldalin.Plugins.AutoCAD;

/// <summary>
/// The camera the issues page reads and sets through CameraHostObject. The AutoCAD plugin has no
/// camera code: a drawing gives the page no camera or snapshot, and camera requests change nothing.
/// </summary>
internal sealed class CameraController
{
    public Task<BcfCamera?> GetBcfCamera() => Task.FromResult<BcfCamera?>(null);

    public Task<BcfCoordinate?> GetCameraDirection() => Task.FromResult<BcfCoordinate?>(null);

    public Task<BcfCoordinate?> GetPosition() => Task.FromResult<BcfCoordinate?>(null);

    public Task<string?> GetSnapshot() => Task.FromResult<string?>(null);

    public Task SetBcfCamera(BcfCamera camera) => Task.CompletedTask;

    public Task SetLookAt(double x, double y, double z) => Task.CompletedTask;

    public Task SetMarkup(BcfMarkup markup) => Task.CompletedTask;

    public Task ClearMarkup() => Task.CompletedTask;

    public Task SetPosition(double x, double y, double z) => Task.CompletedTask;

    public Task SetSections(IEnumerable<BcfClippingPlane> sections) => Task.CompletedTask;
}
