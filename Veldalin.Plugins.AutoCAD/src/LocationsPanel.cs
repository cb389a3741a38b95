/*
 * Switches the web view on or off through the dispatcher as the ExportLocations flag changes. Once
 * the view is ready, it navigates to the locations page for the recent project's company and
 * project. Any failure is logged as a warning.
 */
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

public sealed class LocationsPanel : VeldalinPanel, IRecipient<FeatureFlagChangedMessage>
{
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.ExportLocations)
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
            var page = new LocationsPage
            {
                CompanyId = PluginHost.RecentProject.CompanyId,
                ProjectId = PluginHost.RecentProject.ProjectId
            };
            _webView1.TryNavigate(page.GenerateUrl());
        }
        catch (Exception ex) { PluginHost.Log.Warn(ex); }
    }
}
