/*
 * Ties the grids dockable pane to the ExportGrids feature flag. A flag change message queues
 * EnablePane or DisablePane through RevitTask, so the ribbon and pane calls run in Revit's API
 * context. Enabling only makes the ribbon button visible and leaves the pane closed, while
 * disabling hides both the button and the pane. Each view activation hides the pane again while
 * the flag is off. Errors from these calls are logged as warnings and not rethrown.
 */
using System.Windows;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;
using Revit.Async;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the grids pane in the Veldalin Revit plugin.
/// </summary>
public class GridsPane : VeldalinDockablePaneProvider<GridsPanel>, IRecipient<FeatureFlagChangedMessage>
{
    /// <summary>
    /// Fixed id that GridsButtonVM also uses to toggle and query this pane.
    /// </summary>
    public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("4c33ddcd-d784-4d46-a6ad-6cd957de9521"));

    #region Constructors (1)

    /// <inheritdoc />
    public GridsPane(UIApplication app) : base(app) { }

    #endregion

    #region Properties (1)

    /// <inheritdoc />
    protected override PanelType PanelType => PanelType.Grids;

    #endregion

    #region Methods (4)

    /// <inheritdoc />
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.ExportGrids)
        {
            if (message.Value is true)
            {
                RevitTask.RunAsync(EnablePane);
            }
            else
            {
                RevitTask.RunAsync(DisablePane);
            }
        }
    }

    private void DisablePane(UIApplication app)
    {
        try
        {
            // The Export panel also holds the Locations button, so HideButton's visibility update
            // keeps the panel shown while that button is still visible.
            app.HideButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelExport,
                           Resources.Strings.RibbonButtonGrids);
            app.HidePane(PaneId);
        }
        catch (Exception exception)
        {
            PluginHost.Log.Warn(exception);
        }
    }

    private void EnablePane(UIApplication app)
    {
        try
        {
            app.ShowButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelExport,
                           Resources.Strings.RibbonButtonGrids);
        }
        catch (Exception exception)
        {
            PluginHost.Log.Warn(exception);
        }
    }

    /// <inheritdoc />
    protected override void OnApplicationViewActivated(UIApplication app)
    {
        try
        {
            if (PluginHost.FeatureFlags.IsExportGridsEnabled is false)
            {
                app.HidePane(PaneId);
            }
        }
        catch (Exception exception)
        {
            PluginHost.Log.Warn(exception);
        }
    }

    #endregion
}
