using Autodesk.Revit.UI;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Provides extension methods for working with dockable panes in Revit.
/// </summary>
internal static class DockablePaneExtensions
{
    /// <summary>
    /// Hides the specified dockable pane.
    /// </summary>
    /// <param name="app">The Revit UI application.</param>
    /// <param name="paneId">The ID of the dockable pane.</param>
    public static void HidePane(this UIApplication app, DockablePaneId paneId)
    {
        // Checking registration and existence first makes this a no-op for a pane that is unknown
        // or not yet created, rather than asking Revit for it.
        if (DockablePane.PaneIsRegistered(paneId) && DockablePane.PaneExists(paneId))
        {
            app.GetDockablePane(paneId).Hide();
        }
    }
    
    /// <summary>
    /// Determines whether the specified dockable pane is shown.
    /// </summary>
    /// <param name="app">The Revit application.</param>
    /// <param name="paneId">The ID of the dockable pane.</param>
    /// <returns>
    /// <c>true</c> if the dockable pane is registered, exists, and is shown; otherwise, <c>false</c>.
    /// </returns>
    public static bool IsPaneShown(this UIApplication app, DockablePaneId paneId) => DockablePane.PaneIsRegistered(paneId) && DockablePane.PaneExists(paneId) && app.GetDockablePane(paneId).IsShown();

    /// <summary>
    /// Shows the dockable pane with the specified ID.
    /// </summary>
    /// <param name="app">The Revit application.</param>
    /// <param name="paneId">The ID of the dockable pane.</param>
    public static void ShowPane(this UIApplication app, DockablePaneId paneId)
    {
        // When the pane is not registered or does not exist yet, nothing happens and the caller
        // gets no sign that the pane was not shown.
        if (DockablePane.PaneIsRegistered(paneId) && DockablePane.PaneExists(paneId))
        {
            app.GetDockablePane(paneId).Show();
        }
    }
}
