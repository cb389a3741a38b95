/*
 * Opens the export dialog prefilled with where the active document lives. It tries the cached
 * cloud document details first, then the parsed file URL, and then the most recent project.
 */
using System.Windows.Controls;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Handles the logic for the Export button functionality.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class ExportButtonVM : MenuItemCommand
{
    #region Methods (1 public)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app)
    {
        ExportPage page = new ExportPage();
        VeldalinFileUrl? url = app.ActiveUIDocument.GetVeldalinFileUrl();

        if (CloudDocumentCache.TryGetValue(url, out CloudDocument? doc) is true)
        {
            page.CompanyId = doc.CompanyId;
            page.Filename = doc.Filename;
            page.FolderId = doc.ParentId;
            page.ProjectId = doc.ProjectId;
        }
        else if (url is not null)
        {
            page.CompanyId = url.CompanyId;
            page.Filename = url.Filename;
            page.ProjectId = url.ProjectId;
        }
        else
        {
            // Without a cache entry or URL, the company, folder and project come from the recent
            // project, and the filename is the document title.
            page.CompanyId = PluginHost.RecentProject.CompanyId;
            page.Filename = app.ActiveUIDocument.Document.Title;
            page.FolderId = PluginHost.RecentProject.ParentId;
            page.ProjectId = PluginHost.RecentProject.ProjectId;
        }
        UIManager.ShowDialog(page);
    }

    #endregion
}
