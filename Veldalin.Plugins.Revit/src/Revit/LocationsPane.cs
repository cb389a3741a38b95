/*
 * Ties the Locations dockable pane to the ExportLocations feature flag. A flag change message
 * queues EnablePane or DisablePane through RevitTask, so the ribbon and pane calls run in Revit's
 * API context. Enabling only makes the ribbon button visible and leaves the pane closed, while
 * disabling hides both the button and the pane. Each view activation hides the pane again while
 * the flag is off. Errors are logged as warnings rather than rethrown.
 */
using System.Windows;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;
using Revit.Async;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Represents the locations pane in the Veldalin Revit plugin.
/// </summary>
public class LocationsPane : VeldalinDockablePaneProvider<LocationsPanel>, IRecipient<FeatureFlagChangedMessage>
{
    /// <summary>
    /// Fixed id that LocationsButtonVM also uses to toggle and query this pane.
    /// </summary>
    public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("7354ff78-d512-41f4-8209-599f603c2d67"));

    #region Constructors (1)

    /// <inheritdoc />
    public LocationsPane(UIApplication app) : base(app) { }

    #endregion

    #region Properties (1)

    /// <inheritdoc />
    protected override PanelType PanelType => PanelType.Locations;

    #endregion

    #region Methods (4)

    /// <inheritdoc />
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.ExportLocations)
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
            // The Export panel also holds the Grids button, so HideButton's visibility update
            // hides the panel only once no item in it is visible.
            app.HideButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelExport,
                           Resources.Strings.RibbonButtonLocations);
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
            // ShowButton also makes the Export panel visible again, because the now-visible button
            // makes UpdateVisibility set the panel visible.
            app.ShowButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelExport,
                           Resources.Strings.RibbonButtonLocations);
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
            if (PluginHost.FeatureFlags.IsExportLocationsEnabled is false)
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
