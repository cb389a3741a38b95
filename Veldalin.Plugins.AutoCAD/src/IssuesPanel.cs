/*
 * Follows the CoordinationIssues flag. Once its web view is ready, it points the view at the
 * issues page for a company and project taken from the cloud document cache, the document's file
 * info or the recent project.
 */
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

public sealed class IssuesPanel : VeldalinPanel, IRecipient<FeatureFlagChangedMessage>
{
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.CoordinationIssues)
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

    protected override async void HandleWebViewReady(object sender, EventArgs e)
    {
        try
        {
            var page = new IssuesPage();

            // ConfigureAwait(true) resumes on the captured context, so TryNavigate runs where the
            // handler started.
            var fileInfo = await PluginHost.Document.GetVeldalinFileUrl().ConfigureAwait(true);

            // A cached entry for this file wins; the file info's own ids come next if it is not
            // default; the recent project is the last resort.
            if (CloudDocumentCache.TryGetValue(fileInfo, out var cachedDoc))
            {
                page.CompanyId = cachedDoc.CompanyId;
                page.ProjectId = cachedDoc.ProjectId;
            }
            else if (fileInfo != default)
            {
                page.CompanyId = fileInfo.CompanyId;
                page.ProjectId = fileInfo.ProjectId;
            }
            else
            {
                page.CompanyId = PluginHost.RecentProject.CompanyId;
                page.ProjectId = PluginHost.RecentProject.ProjectId;
            }

            _webView1.TryNavigate(page.GenerateUrl());
        }
        catch (Exception ex) { PluginHost.Log.Warn(ex); }
    }
}
