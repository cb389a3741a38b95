using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the logic for the Open button in the Veldalin Revit plugin.
/// </summary>
[Transaction(TransactionMode.ReadOnly)]
public class OpenButtonVM : MenuItemCommand
{
    #region Methods (1 public)

    /// <inheritdoc />
    public override void ItemClick(UIApplication app) =>
        UIManager.ShowDialog(new OpenPage
        {
            CompanyId = PluginHost.RecentProject.CompanyId,
            FolderId = PluginHost.RecentProject.ParentId,
            ProjectId = PluginHost.RecentProject.ProjectId
        });

    #endregion
}
