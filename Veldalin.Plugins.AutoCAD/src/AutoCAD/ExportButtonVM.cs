/*
 * A menu item that opens the export page, prefilled with where the current drawing's cloud file
 * lives. It shows or hides itself with the ExportModels feature flag, read once at construction
 * and updated whenever a FeatureFlagChangedMessage arrives.
 */
using CommunityToolkit.Mvvm.Messaging;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Veldalin.Plugins.AutoCAD;

public class ExportButtonVM : MenuItemVM, IRecipient<FeatureFlagChangedMessage>
{
    public ExportButtonVM()
    {
        // This is only the starting value; later changes come through Receive.
        IsVisible = PluginHost.FeatureFlags.IsExportModelsEnabled;
    }

    public override async Task ItemClick()
    {
        var page = new ExportPage();
        // The page is prefilled from the cached entry, then the file URL without a folder, then
        // the recent project and the drawing's file name.
        var fileUrl = await PluginHost.Document.GetVeldalinFileUrl();
        // A cache hit also supplies the parent folder, which the URL alone lacks, so FolderId
        // stays unset in the next branch.
        if (CloudDocumentCache.TryGetValue(fileUrl, out var info))
        {
            page.CompanyId = info.CompanyId;
            page.Filename = info.Filename;
            page.FolderId = info.ParentId;
            page.ProjectId = info.ProjectId;
        }
        else if (fileUrl != null)
        {
            page.CompanyId = fileUrl.CompanyId;
            page.Filename = fileUrl.Filename;
            page.ProjectId = fileUrl.ProjectId;
        }
        else
        {
            page.CompanyId = PluginHost.RecentProject.CompanyId;
            // Name is the drawing's path and GetFileName keeps only its last part; with no active
            // document the file name is null.
            page.Filename = Path.GetFileName(Application.DocumentManager.MdiActiveDocument?.Name);
            page.FolderId = PluginHost.RecentProject.ParentId;
            page.ProjectId = PluginHost.RecentProject.ProjectId;
        }
        UIManager.ShowDialog(page);
    }

    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.ExportModels)
        {
            IsVisible = message.Value;
        }
    }
}
