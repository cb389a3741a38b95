/*
 * Ties the Issues dockable pane to the CoordinationIssues feature flag. A flag change message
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
/// Represents the issues pane in the Veldalin Revit plugin.
/// </summary>
public class IssuesPane : VeldalinDockablePaneProvider<IssuesPanel>, IRecipient<FeatureFlagChangedMessage>
{
    /// <summary>
    /// Fixed id that IssuesButtonVM also uses to toggle and query this pane.
    /// </summary>
    public static readonly DockablePaneId PaneId = new DockablePaneId(new Guid("db537b95-76ec-4685-8294-ed6bfff81133"));

    #region Constructors (1)

    /// <inheritdoc />
    public IssuesPane(UIApplication app) : base(app) { }

    #endregion

    #region Properties (1)

    /// <inheritdoc />
    protected override PanelType PanelType => PanelType.Issues;

    #endregion

    #region Methods (4)

    /// <inheritdoc />
    public void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.CoordinationIssues)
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
            // HideButton then hides the whole Issues ribbon panel if none of its items remain
            // visible.
            app.HideButton(Resources.Strings.RibbonTabName,
                           Resources.Strings.RibbonPanelIssues,
                           Resources.Strings.RibbonButtonIssues);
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
                           Resources.Strings.RibbonPanelIssues,
                           Resources.Strings.RibbonButtonIssues);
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
            // HidePane does nothing when the pane is not registered or does not exist, so this
            // check can run before the pane is set up.
            if (PluginHost.FeatureFlags.IsCoordinationIssuesEnabled is false)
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
