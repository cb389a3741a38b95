/*
 * Ties the Insights dockable pane to the VeldalinInsights feature flag. A flag change message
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
/// Represents the Veldalin Insights pane in the Revit user interface.
/// </summary>
public class InsightsPane : VeldalinDockablePaneProvider<InsightsPanel>, IRecipient<FeatureFlagChangedMessage>
{
    /// <summary>
    /// Fixed id that InsightsButtonVM also uses to toggle and query this pane.
    /// </summary>
    public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("6234d891-5964-4399-a36f-094bde99f52f"));

    #region Constructors (1)

    /// <inheritdoc />
    public InsightsPane(UIApplication app) : base(app) { }

    #endregion

    #region Properties (1)

    /// <inheritdoc />
    protected override PanelType PanelType => PanelType.Insights;

    #endregion

    #region Methods (4)

    /// <inheritdoc />
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.VeldalinInsights)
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
            // HideButton then hides the whole Insights ribbon panel if none of its items remain
            // visible.
            app.HideButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelInsights,
                           Resources.Strings.RibbonButtonInsights);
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
                           Resources.Strings.RibbonPanelInsights,
                           Resources.Strings.RibbonButtonInsights);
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
            // Reads the stored flag on every activation, independent of any
            // FeatureFlagChangedMessage.
            if (PluginHost.FeatureFlags.IsVeldalinInsightsEnabled is false)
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
