/*
 * Declares the Coordination Issues dock pane and the ribbon toggle that shows or hides it. The
 * toggle is visible only while the CoordinationIssues feature flag is on. Switching the flag off
 * hides the pane, unchecks the toggle and hides the issues ribbon panel; switching it on shows
 * that ribbon panel again. The checked state follows UIManager.IsPanelOpen, read at construction
 * and on each PanelVisibilityChangedMessage for PanelType.Issues.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Windows;
using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins.Navisworks
{
    [Plugin("Veldalin.Plugins.Navisworks.IssuesPane", "DORDENO", SupportsIsSelfEnabled = false, DisplayName = "Coordination Issues")]
    [DockPanePlugin(432, 500, AutoScroll = false, FixedSize = false, MinimumWidth = 432)]
    public class IssuesPane : VeldalinDockPane<IssuesPanel>
    {
        public const string PluginId = "Veldalin.Plugins.Navisworks.IssuesPane.DORDENO";

        protected override PanelType PanelType => PanelType.Issues;
    }

    public class IssuesButtonVM : ToggleMenuItemVM, CommunityToolkit.Mvvm.Messaging.IRecipient<FeatureFlagChangedMessage>, CommunityToolkit.Mvvm.Messaging.IRecipient<PanelVisibilityChangedMessage>
    {
        public IssuesButtonVM()
        {
            IsChecked = UIManager.IsPanelOpen(IssuesPane.PluginId);
            IsVisible = PluginHost.FeatureFlags.IsCoordinationIssuesEnabled;
            // The binding uses the bare plugin name, without the ".DORDENO" suffix that PluginId
            // carries for show, hide and open queries.
            UIManager.BindDockWindowVisibility("Veldalin.Plugins.Navisworks.IssuesPane", this);
        }

        public override System.Threading.Tasks.Task ItemClick()
        {
            if (IsChecked)
            {
                UIManager.ShowDockPane(IssuesPane.PluginId);
            }
            else
            {
                UIManager.HideDockPane(IssuesPane.PluginId);
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void Receive(FeatureFlagChangedMessage message)
        {
            if (message.Flag == FeatureFlag.CoordinationIssues)
            {
                IsVisible = message.Value;
                // Turning the flag off also closes the pane and clears IsChecked, so the toggle is
                // not left checked for a hidden pane.
                if (!message.Value)
                {
                    UIManager.HideDockPane(IssuesPane.PluginId);
                    IsChecked = false;
                    ComponentManager.Ribbon.HidePanel(Strings.RibbonPanelIssues);
                }
                else
                {
                    // Turning the flag on only restores the ribbon panel. The pane itself stays
                    // closed until the toggle is clicked.
                    ComponentManager.Ribbon.ShowPanel(Strings.RibbonPanelIssues);
                }
            }
        }

        public void Receive(PanelVisibilityChangedMessage message)
        {
            if (message.PanelType == PanelType.Issues)
            {
                IsChecked = UIManager.IsPanelOpen(IssuesPane.PluginId);
            }
        }
    }
}
