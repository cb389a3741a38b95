/*
 * Declares the File Info dock pane and the ribbon toggle that shows or hides it. PluginId is the
 * pane's plugin name joined to its developer id "DORDENO" by a dot. The toggle uses it to show,
 * hide and query the pane. The checked state is read from UIManager at construction and again on
 * each PanelVisibilityChangedMessage for PanelType.FileInfo, which the dock pane base sends
 * whenever the pane's visibility changes.
 */
using Autodesk.Navisworks.Api.Plugins;

namespace Veldalin.Plugins.Navisworks
{
    [Plugin("Veldalin.Plugins.Navisworks.FileInfoPane", "DORDENO", DisplayName = "File Info")]
    [DockPanePlugin(432, 500, AutoScroll = false, FixedSize = false, MinimumWidth = 432)]
    public class FileInfoPane : VeldalinDockPane<FileInfoPanel>
    {
        public const string PluginId = "Veldalin.Plugins.Navisworks.FileInfoPane.DORDENO";

        protected override PanelType PanelType => PanelType.FileInfo;
    }

    public class FileInfoButtonVM : ToggleMenuItemVM, CommunityToolkit.Mvvm.Messaging.IRecipient<PanelVisibilityChangedMessage>
    {
        public FileInfoButtonVM()
        {
            IsChecked = UIManager.IsPanelOpen(FileInfoPane.PluginId);
        }

        public override System.Threading.Tasks.Task ItemClick()
        {
            if (IsChecked)
            {
                UIManager.ShowDockPane(FileInfoPane.PluginId);
            }
            else
            {
                UIManager.HideDockPane(FileInfoPane.PluginId);
            }

            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void Receive(PanelVisibilityChangedMessage message)
        {
            if (message.PanelType == PanelType.FileInfo)
            {
                // The state is re-queried from UIManager, because the message sent by
                // VeldalinDockPane sets only the panel type.
                IsChecked = UIManager.IsPanelOpen(FileInfoPane.PluginId);
            }
        }
    }
}
