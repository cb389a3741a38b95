using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Revit.Async;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents a command that toggles the visibility of a dockable pane in Revit.
/// </summary>
public abstract class ToggleMenuItemCommand : ToggleMenuItemVM, IExternalCommand, IExternalCommandAvailability
{
    #region Methods (6)

    /// <summary>
    /// Performs an action when the command is clicked.
    /// </summary>
    /// <param name="app">The Revit UI application.</param>
    public abstract void ItemClick(UIApplication app);

    /// <inheritdoc />
    public Result Execute(ExternalCommandData commandData, ref string? message, ElementSet elements)
    {
        // Always reports Succeeded; exceptions from ItemClick propagate instead of producing a
        // Failed result.
        ItemClick(commandData.Application);
        return Result.Succeeded;
    }

    /// <inheritdoc />
    public bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories) => IsEnabled;

    /// <inheritdoc />
    public override Task ItemClick() => RevitTask.RunAsync(app => ItemClick(app));

    /// <summary>
    /// Toggles the visibility of a dockable pane in Revit.
    /// </summary>
    /// <param name="app">The Revit UI application.</param>
    /// <param name="paneId">The ID of the dockable pane to toggle.</param>
    protected void ToggleDockPane(UIApplication app, DockablePaneId paneId)
    {
        // For an unregistered or not-yet-created pane nothing happens, and IsChecked keeps its
        // previous value.
        if (DockablePane.PaneIsRegistered(paneId) && DockablePane.PaneExists(paneId))
        {
            DockablePane pane = app.GetDockablePane(paneId);
            if (pane.IsShown())
            {
                pane.Hide();
            }
            else
            {
                pane.Show();
            }
            // IsChecked is read back from the pane after Show or Hide instead of simply being
            // inverted, so the toggle state follows what Revit actually did.
            IsChecked = pane.IsShown();
        }
    }

    /// <summary>
    /// Updates the IsChecked property based on the specified pane ID.
    /// </summary>
    /// <param name="paneId">The ID of the pane.</param>
    protected void UpdateIsChecked(DockablePaneId paneId) => RevitTask.RunAsync(app => IsChecked = app.IsPaneShown(paneId));

    #endregion
}
