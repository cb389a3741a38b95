/*
 * Exposes host and update information to COM callers and relays update-manager events to
 * subscribers through Publish. The constructor attaches five handlers to PluginHost.UpdateManager
 * events, and Dispose detaches the same five after clearing subscriptions, so each instance must
 * be disposed to stop receiving update events. Properties read through to PluginHost on every
 * access instead of caching.
 */
using System.Runtime.InteropServices;

namespace Veldalin.Plugins;

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public sealed class HostHostObject : BaseHostObject, IDisposable
{
    public HostHostObject()
    {
        PluginHost.UpdateManager.UpdateCanceled += HandleUpdateCanceled;
        PluginHost.UpdateManager.UpdateCompleted += HandleUpdateCompleted;
        PluginHost.UpdateManager.UpdateFailed += HandleUpdateFailed;
        PluginHost.UpdateManager.UpdateProgress += HandleUpdateProgress;
        PluginHost.UpdateManager.UpdateStarted += HandleUpdateStarted;
    }

    public long CompanyId
    {
        get => PluginHost.RecentProject.CompanyId;
    }

    public string PluginVersion
    {
        get => PluginHost.PluginVersion;
    }

    public string ProductName
    {
        get => PluginHost.ProductName;
    }

    public string ProductType
    {
        // Enum.GetName returns the member name, or null when the value is not a defined
        // ProductType member.
        get => Enum.GetName(typeof(ProductType), PluginHost.ProductType);
    }

    public string ProductVersion
    {
        get => PluginHost.ProductVersion;
    }

    public long ProjectId
    {
        get => PluginHost.RecentProject.ProjectId;
    }

    public bool UpdateAvailable
    {
        get => PluginHost.UpdateManager.UpdateAvailable;
        set => PluginHost.UpdateManager.UpdateAvailable = value;
    }

    public void CloseDialog()
    {
        UIManager.CloseDialog();
    }

    public void Dispose()
    {
        UnsubscribeAll();

        PluginHost.UpdateManager.UpdateCanceled -= HandleUpdateCanceled;
        PluginHost.UpdateManager.UpdateCompleted -= HandleUpdateCompleted;
        PluginHost.UpdateManager.UpdateFailed -= HandleUpdateFailed;
        PluginHost.UpdateManager.UpdateProgress -= HandleUpdateProgress;
        PluginHost.UpdateManager.UpdateStarted -= HandleUpdateStarted;
    }

    public async Task<bool> DownloadUpdate(string fileName, string downloadUrl)
    {
        // The result is always true once the download finishes; a failure surfaces as a faulted
        // task rather than as false.
        await PluginHost.UpdateManager.DownloadUpdate(fileName, downloadUrl);
        return true;
    }

    public void ReportError(string message, string stackTrace)
    {
        // Wraps the caller-supplied message and stack trace in an exception so they can be logged
        // as an error.
        var exception = new WebException(message, stackTrace);

        PluginHost.Log.Error(exception);
    }

    private void HandleUpdateCanceled(object sender, EventArgs e)
    {
        Publish("updateCanceled", null);
    }

    private void HandleUpdateCompleted(object sender, EventArgs e)
    {
        Publish("updateCompleted", null);
    }

    private void HandleUpdateFailed(object sender, EventArgs e)
    {
        Publish("updateFailed", null);
    }

    private void HandleUpdateProgress(object sender, UpdateProgressEventArgs e)
    {
        // Only update progress carries a value; the other handlers publish null.
        Publish("updateProgress", e.Progress);
    }

    private void HandleUpdateStarted(object sender, EventArgs e)
    {
        Publish("updateStarted", null);
    }
}
