/*
 * Initializes or uninitializes the web view through the dispatcher when a flag message arrives,
 * and navigates to the insights page once it is ready; errors are logged as warnings, not thrown.
 */
using CommunityToolkit.Mvvm.Messaging;
namespace Veldalin.Plugins;

/// <summary>
/// Insights panel whose web view follows the VeldalinInsights flag.
/// </summary>
public sealed class InsightsPanel : VeldalinPanel, IRecipient<FeatureFlagChangedMessage>
{
    public void Receive(FeatureFlagChangedMessage message)
    {
        // Messages for other flags are ignored.
        if(message.Flag==FeatureFlag.VeldalinInsights)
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
            var page = new InsightsPage();
            _webView1.TryNavigate(page.GenerateUrl());
        }
        catch (Exception ex) { PluginHost.Log.Warn(ex); }
    }
}
