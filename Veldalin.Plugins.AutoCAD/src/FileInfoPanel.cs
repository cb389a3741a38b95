/*
 * Once its web view is ready, navigates it to the file info page and logs any failure as a
 * warning.
 */
namespace Veldalin.Plugins;

public sealed class FileInfoPanel : VeldalinPanel
{
    protected override void HandleWebViewReady(object sender, EventArgs e)
    {
        try
        {
            var page = new FileInfoPage();
            _webView1.TryNavigate(page.GenerateUrl());
        }
        catch (Exception ex) { PluginHost.Log.Warn(ex); }
    }
}
