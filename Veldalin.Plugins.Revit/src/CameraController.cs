/*
 * Reads and changes the camera of the 3D view that GetIssuesView returns for the active Revit
 * document. Each Revit-side operation runs through RevitTask.RunAsync and looks the view up again
 * each time. When the view is null, the operation does nothing. Exceptions are logged, not
 * rethrown, and the caller gets a neutral result instead: null, BcfCoordinate.Empty, false or an
 * empty string. Setters first request a switch to that view, then apply the change, then announce
 * it with CameraChangedMessage. GetSnapshot exports the view to a temporary PNG and turns it into
 * a base64 data URI.
 */
using System.IO;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Revit;
using Revit.Async;
using View = Autodesk.Revit.DB.View;

namespace Veldalin.Plugins;

internal class CameraController
{
    /// <summary>
    /// Returns "data:image/png;base64,&lt;bytes&gt;" built from the exported file. It returns an
    /// empty string when the export reports false or when any step throws; the exception is logged.
    /// </summary>
    public async Task<string> GetSnapshot()
    {
        try
        {
            var tempImageFileName = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            // The random file name sits directly in the temp folder, so this only makes sure that
            // folder exists; it is a no-op when the folder is already there.
            Directory.CreateDirectory(Path.GetDirectoryName(tempImageFileName)!);

            // The file is read only after the export reports success; on false the method falls
            // through to the empty-string result.
            if (await NativeGetSnapshot(tempImageFileName))
            {
                var bytes = File.ReadAllBytes(tempImageFileName);
                return $"data:image/png;base64,{Convert.ToBase64String(bytes)}";
            }
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }

        return string.Empty;
    }

    /// <summary>
    /// Called from inside the RunAsync callbacks, and only after a camera change has completed
    /// without throwing, so subscribers never hear of a failed change.
    /// </summary>
    private static void RaiseCameraUpdated()
    {
        PluginHost.Messenger.Send<CameraChangedMessage>();
    }

    public Task ClearMarkup()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns null when there is no issues view or the conversion throws, so callers must handle a
    /// null camera.
    /// </summary>
    public async Task<BcfCamera> GetBcfCamera()
    {
        return await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    return view3d.ToBcfCamera(uiApp.ActiveUIDocument);
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
            return null;
        });
    }

    /// <summary>
    /// Wraps the view's ViewDirection vector. BcfCoordinate.Empty is returned both when there is no
    /// view and when an exception is logged.
    /// </summary>
    public async Task<BcfCoordinate> GetCameraDirection()
    {
        return await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    return new BcfCoordinate(view3d.ViewDirection);
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
            return BcfCoordinate.Empty;
        });
    }

    /// <summary>
    /// Uses the view's Origin as the camera position, with the same Empty fallback as the direction
    /// getter.
    /// </summary>
    public async Task<BcfCoordinate> GetPosition()
    {
        return await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    return new BcfCoordinate(view3d.Origin);
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
            return BcfCoordinate.Empty;
        });
    }

    /// <summary>
    /// Exports the issues view as a 1000-pixel, 72-DPI PNG that is fit to the page and written to
    /// imagePath. It returns true once ExportImage returns without throwing, and false when there
    /// is no view or an exception is logged.
    /// </summary>
    public async Task<bool> NativeGetSnapshot(string imagePath)
    {
        return await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    // The options object is disposable; the using declaration releases it when the
                    // callback's block ends, after the export.
                    using var exportOptions = new ImageExportOptions
                    {
                        ExportRange = ExportRange.CurrentView,
                        FilePath = imagePath,
                        HLRandWFViewsFileType = ImageFileType.PNG,
                        ImageResolution = ImageResolution.DPI_72,
                        PixelSize = 1000,
                        ShadowViewsFileType = ImageFileType.PNG,
                        ViewName = view3d.Name,
                        ZoomType = ZoomFitType.FitToPage
                    };
                    uiApp.ActiveUIDocument.Document.ExportImage(exportOptions);
                    return true;
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }

            return false;
        });
    }

    /// <summary>
    /// Order matters: request the switch to the issues view, apply the camera, then notify. If
    /// SetBcfCamera throws, no message is sent.
    /// </summary>
    public async Task SetBcfCamera(BcfCamera bcfCamera)
    {
        await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    uiApp.ActiveUIDocument.RequestViewChange(view3d);
                    view3d.SetBcfCamera(uiApp.ActiveUIDocument, bcfCamera);
                    RaiseCameraUpdated();
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
        });
    }

    /// <summary>
    /// The x, y, z values are applied as the view direction, not as a target point; for example (0,
    /// 0, -1) makes the view look straight down.
    /// </summary>
    public async Task SetLookAt(double x, double y, double z)
    {
        await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    uiApp.ActiveUIDocument.RequestViewChange(view3d);
                    view3d.SetViewDirection(new XYZ(x, y, z));
                    RaiseCameraUpdated();
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
        });
    }

    public Task SetMarkup(BcfMarkup _)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Moves the view origin, which is the eye position read back by GetPosition, without changing
    /// the direction.
    /// </summary>
    public async Task SetPosition(double x, double y, double z)
    {
        await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    uiApp.ActiveUIDocument.RequestViewChange(view3d);
                    view3d.SetViewOrigin(new XYZ(x, y, z));
                    RaiseCameraUpdated();
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
        });
    }

    /// <summary>
    /// A non-empty sequence builds a section box from the planes and shows it. A null or empty
    /// sequence resets the box and hides it, so passing an empty list clears any sectioning.
    /// </summary>
    public async Task SetSections(IEnumerable<BcfClippingPlane> sections)
    {
        await RevitTask.RunAsync(uiApp =>
        {
            try
            {
                var view3d = uiApp.ActiveUIDocument.GetIssuesView();
                if (view3d is not null)
                {
                    uiApp.ActiveUIDocument.RequestViewChange(view3d);

                    // The "== true" comparison turns a null sequence (null from ?.) into the reset
                    // branch instead of an exception.
                    if (sections?.Any() == true)
                    {
                        view3d.SetSectionBox(sections);
                        view3d.ShowSectionBox();
                    }
                    else
                    {
                        view3d.ResetSectionBox();
                        view3d.HideSectionBox();
                    }
                }
            }
            catch (Exception e)
            {
                PluginHost.Log.Error(e);
            }
        });
    }
}
