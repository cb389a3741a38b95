/*
 * Switches the web view on or off through the dispatcher as the ExportGrids feature flag changes.
 * Once the view is ready, it navigates to the grids page for the recent project's company and
 * project. Any failure is logged as a warning rather than thrown.
 */
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

public sealed class GridsPanel : VeldalinPanel, IRecipient<FeatureFlagChangedMessage>
{
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.ExportGrids)
        {
            if (message.Value)
            {
                Dispatcher.SafeInvoke(InitializeWebView);
            }
            else
            {
                Dispatcher.SafeInvoke(UninitializeWebView);
            }
        }
    }

    protected override void HandleWebViewReady(object sender, EventArgs e)
    {
        try
        {
            var page = new GridsPage
            {
                CompanyId = PluginHost.RecentProject.CompanyId,
                ProjectId = PluginHost.RecentProject.ProjectId
            };
            _webView1.TryNavigate(page.GenerateUrl());
        }
        catch (Exception ex) { PluginHost.Log.Warn(ex); }
    }
}
