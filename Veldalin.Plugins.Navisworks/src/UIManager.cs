/*
 * Builds and tears down the plugin's Navisworks user interface. Initialize adds application-menu
 * entries, ribbon tabs and panels whose buttons are tied to view-model types, a status-bar control
 * and two dock-window titles, then registers the menu and progress handlers that Uninitialize
 * unregisters. Dock panes are shown, hidden or queried by plugin id, and the plugin is loaded on
 * demand first. Dialogs share one static slot: opening one closes the current dialog, and the
 * Closed handler empties the slot. The first activation of the main tab checks for a companion
 * plugin and its version, and offers a download page when it is missing or too old.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Gui.Roamer;
using Autodesk.Navisworks.Gui.Roamer.AIRLook;
using Autodesk.Windows;
using Veldalin.Plugins.Navisworks;
using Veldalin.Plugins.Resources;
using Dispatcher = System.Windows.Threading.Dispatcher;
using MainWindow = Autodesk.Navisworks.Gui.Roamer.MainWindow;

namespace Veldalin.Plugins
{
    /// <summary>
    /// All state is static, so every caller shares the same dialog slot, cached window and theme
    /// value.
    /// </summary>
    internal static class UIManager
    {
        /// <summary>
        /// Starts as the light theme; only this class can assign it.
        /// </summary>
        public static AppTheme Theme { get; private set; } = AppTheme.Light;

        /// <summary>
        /// Holds the dialog currently shown, or null when none is open. ShowDialog sets it on the
        /// dispatcher and HandleDialogClosed clears it.
        /// </summary>
        private static VeldalinDialog _dialog;

        /// <summary>
        /// The application window handle from the ribbon component manager, passed to SetOwner for
        /// each new dialog.
        /// </summary>
        private static nint MainWindowHandle => ComponentManager.ApplicationWindow;

        /// <summary>
        /// Fetched on first use and cached in the backing field below; only CreateStatusControl
        /// reads it.
        /// </summary>
        private static MainWindow AppWindow => _appWindow ??= MainWindow.GetInstance();
        private static MainWindow _appWindow;

        /// <summary>
        /// Looked up from the current WPF application on every access. It carries dock-pane
        /// visibility changes and dialog creation onto the UI thread.
        /// </summary>
        public static Dispatcher Dispatcher => System.Windows.Application.Current.Dispatcher;

        /// <summary>
        /// Finds the item in the host's workspace-windows checklist whose AutomationName equals
        /// pluginName and binds its visibility to the view model. The binding path is the string
        /// "IsVisible", so vm must expose a property with that name. If the checklist or the item
        /// is missing, nothing is bound.
        /// </summary>
        public static void BindDockWindowVisibility(string pluginName, MenuItemVM vm)
        {
            // Both pattern matches must succeed. FirstOrDefault yields null for no match, which
            // fails the type test.
            if (ComponentManager.Ribbon.FindItem("RoamerGUI_VIEW_WORKSPACE_WINDOWS", false) is NWRibbonChecklistButton checklistButton
                && checklistButton.Items.FirstOrDefault(x => x.AutomationName == pluginName) is NWRibbonDockWindowCommandItem item)
            {
                item.IsVisibleBinding = new Binding(nameof(UIElement.IsVisible)) { Source = vm };
            }
        }

        /// <summary>
        /// Does nothing when no dialog is open. The slot is emptied by the Closed handler, not
        /// here.
        /// </summary>
        public static void CloseDialog()
        {
            _dialog?.Close();
        }

        /// <summary>
        /// Ids that are unknown, disabled or not dock panes are ignored. Any exception is logged
        /// rather than thrown, so callers never see a failure.
        /// </summary>
        public static void HideDockPane(string dockPanePluginId)
        {
            try
            {
                var pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin(dockPanePluginId);

                if (pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
                {
                    // LoadedPlugin stays null until the record is loaded, so it is loaded first to
                    // get a plugin instance whose visibility can be set.
                    if (pluginRecord.LoadedPlugin == null)
                    {
                        pluginRecord.LoadPlugin();
                    }

                    var plugin = pluginRecord.LoadedPlugin;

                    if (plugin is DockPanePlugin dpp)
                    {
                        // The visibility change is routed through the UI dispatcher with the
                        // SafeInvoke extension.
                        Dispatcher.SafeInvoke(() => dpp.Visible = false);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// The menu, ribbon and status controls are created before the handlers are registered.
        /// Uninitialize reverses only the two registrations and leaves the created controls in
        /// place.
        /// </summary>
        public static void Initialize()
        {
            CreateApplicationMenuItems();
            CreateVeldalinRibbon();
            CreateClashManagerRibbon();
            CreateIsolateToolsContextualRibbon();
            CreateStatusControl();

            ApplicationMenuHandler.Register();

            ApplicationProgressHandler.Instance.Register();

            // Each title is applied by matching the dock pane's plugin id against the checklist
            // items, so an id that matches no item changes nothing.
            SetDockWindowTitle("Veldalin.Plugins.Navisworks.FileInfoPane", Strings.PanelTitleFileInfo);
            SetDockWindowTitle("Veldalin.Plugins.Navisworks.IssuesPane", Strings.PanelTitleIssues);
        }

        /// <summary>
        /// Returns the pane's Visible flag, or false for unknown, disabled or non-dock-pane ids.
        /// Querying loads the plugin as a side effect. Unlike ShowDockPane and HideDockPane, it has
        /// no try/catch, so exceptions reach the caller.
        /// </summary>
        public static bool IsPanelOpen(string dockPanePluginId)
        {
            var pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin(dockPanePluginId);

            if (pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
            {
                if (pluginRecord.LoadedPlugin == null)
                {
                    pluginRecord.LoadPlugin();
                }

                if (pluginRecord.LoadedPlugin is DockPanePlugin dpp)
                {
                    return dpp.Visible;
                }
            }

            return false;
        }

        /// <summary>
        /// Wraps the given page in a VeldalinDialog&lt;T&gt;. The factory delays construction until
        /// the dispatcher runs it, and any open dialog is replaced.
        /// </summary>
        public static void ShowDialog<T>(T page) where T : BasePage, new()
        {
            ShowDialog(() => new VeldalinDialog<T>(page));
        }

        /// <summary>
        /// Mirrors HideDockPane: it loads the plugin if needed, sets Visible to true on the
        /// dispatcher and logs any exception.
        /// </summary>
        public static void ShowDockPane(string dockPanePluginId)
        {
            try
            {
                var pluginRecord = Autodesk.Navisworks.Api.Application.Plugins.FindPlugin(dockPanePluginId);

                if (pluginRecord is DockPanePluginRecord && pluginRecord.IsEnabled)
                {
                    if (pluginRecord.LoadedPlugin == null)
                    {
                        pluginRecord.LoadPlugin();
                    }

                    var plugin = pluginRecord.LoadedPlugin;

                    if (plugin is DockPanePlugin dpp)
                    {
                        Dispatcher.SafeInvoke(() => dpp.Visible = true);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Goes through the same single-dialog slot, so it replaces any dialog already open.
        /// </summary>
        public static void ShowLoginDialog()
        {
            ShowDialog(() => new LoginDialog());
        }

        /// <summary>
        /// Logs out only when the user picks OK; Cancel or closing the box does nothing. The logout
        /// task is not awaited, so this returns before logout finishes.
        /// </summary>
        public static void ShowLogoutDialog()
        {
            if (MessageBox.Show(Strings.LogoutPromptText, Strings.LogoutPromptTitle, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.OK)
            {
                PluginHost.Api.Logout().FireAndForget();
            }
        }

        public static void ShowRateLimitMessage()
        {
            MessageBox.Show(Strings.RateLimitMessage, Strings.RateLimitTitle, MessageBoxButton.OK, MessageBoxImage.Exclamation);
        }

        /// <summary>
        /// Unregisters in the reverse order of Initialize's registrations.
        /// </summary>
        public static void Uninitialize()
        {
            ApplicationProgressHandler.Instance.Unregister();
            ApplicationMenuHandler.Unregister();
        }

        /// <summary>
        /// Clears the slot so CloseDialog becomes a no-op and the next ShowDialog starts from an
        /// empty slot. Removing the handler stops a repeated Closed event from running this again.
        /// </summary>
        private static void HandleDialogClosed(object sender, EventArgs e)
        {
            _dialog.Closed -= HandleDialogClosed;
            _dialog = null;
        }

        /// <summary>
        /// Closes the current dialog right away, then queues creation with BeginInvoke, so it
        /// returns before the new dialog appears. Errors from the factory, SetOwner or Show are
        /// logged and not thrown.
        /// </summary>
        private static void ShowDialog(Func<VeldalinDialog> dialog)
        {
            CloseDialog();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                try
                {
                    _dialog = dialog();
                    // The owner is set before Show, so the dialog opens attached to the
                    // application window.
                    _dialog.SetOwner(MainWindowHandle);
                    // Subscribing before Show means even an immediate close reaches
                    // HandleDialogClosed.
                    _dialog.Closed += HandleDialogClosed;
                    _dialog.Show();
                }
                catch (Exception ex)
                {
                    PluginHost.Log.Error(ex);
                }
            }));
        }

        /// <summary>
        /// Inserts an entry at index 1 under the host's Open menu and at index 0 under its Export
        /// menu. Each insert is skipped when its parent menu is not found, and a missing Open menu
        /// does not stop the Export insert.
        /// </summary>
        private static void CreateApplicationMenuItems()
        {
            var openItem = ComponentManager.ApplicationMenu.FindMenuItem<NWApplicationMenuItem>("RoamerGUI_FILE_OPENMENU");

            if (openItem != null)
            {
                openItem.InsertMenuItem<NWApplicationMenuItem, OpenButtonVM>(1, "VELDALIN_OPEN", Strings.ApplicationMenuButtonOpen, Strings.ApplicationMenuButtonOpenDescription, VectorIcons.GetIcon("Icon.Open"));
            }

            var exportItem = ComponentManager.ApplicationMenu.FindMenuItem<NWApplicationMenuItem>("RoamerGUI_ExportMenu");

            if (exportItem == null)
            {
                return;
            }

            exportItem.InsertMenuItem<NWApplicationMenuItem, ExportButtonVM>(0, "VELDALIN_EXPORT", Strings.ApplicationMenuButtonExport, Strings.ApplicationMenuButtonExportDescription, VectorIcons.GetIcon("Icon.Export"));
        }

        /// <summary>
        /// The tab starts hidden and disabled. Its panels are built now but cannot be reached until
        /// IsVisible and IsEnabled are set to true.
        /// </summary>
        private static void CreateClashManagerRibbon()
        {
            const string ID = "Veldalin.Plugins.Navisworks.Clash.Tab";

            var tab = ComponentManager.Ribbon.AddTab(ID, Strings.ClashRibbonTabName);
            tab.IsVisible = false;
            tab.IsEnabled = false;

            // The clash-tools panel is inserted at index 0; the others are appended in call order,
            // which fixes their left-to-right order.
            CreateClashManagerClashToolsPanel(tab);
            CreateClashManagerItemToolsPanel(tab);
            CreateClashManagerCoordinationIssuesPanel(tab);
            CreateClashManagerAreaPanel(tab);
            CreateClashManagerSettingsPanel(tab);
        }

        private static void VeldalinTab_Activated(object sender, EventArgs e)
        {
            if (sender is RibbonTab tab)
            {
                // Only run this check if the user clicked the Veldalin tab, to prevent false positives when clashing in the BCF manager (don't have access to tab's 'ActivatedBy' property)
                tab.Activated -= VeldalinTab_Activated;

                const string MinVdcPluginVersion = "9.0.0";

                // TryParse guards the constant. If parsing fails, the error is logged and the
                // check stops without a prompt.
                if (!Version.TryParse(MinVdcPluginVersion, out var minVersion))
                {
                    PluginHost.Log.Error("Failed to parse the minimum VDC plugin version.", MinVdcPluginVersion);
                    return;
                }

                // A null record means the companion plugin is not installed, which leads to the
                // download prompt.
                var vdcPlugin = PluginHost.GetPluginRecord("Veldalin.Vdc.Navisworks.PluginRibbon", "PRCR");

                if (vdcPlugin == null)
                {
                    const string PROMPT_TO_DOWNLOAD_PLUGIN = "You do not have the Veldalin VDC Plugin installed. Would you like to download it now?";
                    
                    PromptToDownload(PROMPT_TO_DOWNLOAD_PLUGIN, "Plugin Not Found");
                    return;
                }

                if (vdcPlugin.GetType().Assembly.GetName().Version < minVersion)
                {
                    const string PROMPT_TO_UPDATE_PLUGIN = "Your Veldalin VDC Plugin is out of date. Would you like to manually download and install it? If not, it should auto-update itself when you close all Autodesk products.";
                    
                    PromptToDownload(PROMPT_TO_UPDATE_PLUGIN, "Update Required");
                }
            }
        }

        /// <summary>
        /// Opens the page only when the user answers Yes. UseShellExecute is required so the shell
        /// passes the address to the default handler instead of treating it as an executable.
        /// </summary>
        private static void PromptToDownload(string message, string caption)
        {
            if (MessageBox.Show(message, caption, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
            {
                try
                {
                    Process.Start(new ProcessStartInfo { UseShellExecute = true, FileName = "https://support.vendor.example/faq/what-is-the-plugin-and-what-is-it-used-for" });
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Could not open the page automatically. Please copy the URL and paste it into your browser.\n\nURL: {"https://support.vendor.example/faq/what-is-the-plugin-and-what-is-it-used-for"}", "Error Opening Link", MessageBoxButton.OK, MessageBoxImage.Error);
                    PluginHost.Log.Error(ex, "Failed to open plugin download link.");
                }
            }
        }

        /// <summary>
        /// Inserted at index 0 so it leads the tab. Each button's behaviour comes from its
        /// view-model type argument.
        /// </summary>
        private static void CreateClashManagerClashToolsPanel(RibbonTab tab)
        {
            var panel = tab.InsertPanel(0, Strings.ClashRibbonPanelClashTools);

            panel.AddButton<DistillButtonVM>(Strings.ClashRibbonButtonDistill, VectorIcons.GetIcon("Icon.Distill"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonDistillToolTip, Title = Strings.ClashRibbonButtonDistill });
            panel.AddToggleButton<HeatmapButtonVM>(Strings.ClashRibbonButtonHeatmap, VectorIcons.GetIcon("Icon.Heatmap"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonHeatmapToolTip, Title = Strings.ClashRibbonButtonHeatmap });
            panel.AddToggleButton<IsolateClashButtonVM>(Strings.ClashRibbonButtonIsolateClash, VectorIcons.GetIcon("Icon.Isolate"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonIsolateClashToolTip, Title = Strings.ClashRibbonButtonIsolateClash });
            panel.AddButton<RenameButtonVM>(Strings.ClashRibbonButtonRename, VectorIcons.GetIcon("Icon.Rename"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonRenameToolTip, Title = Strings.ClashRibbonButtonRename });
            panel.AddButton<ViewpointsButtonVM>(Strings.ClashRibbonButtonViewpoints, VectorIcons.GetIcon("Icon.Viewpoints"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonViewpointsToolTip, Title = Strings.ClashRibbonButtonViewpoints });
        }

        private static void CreateClashManagerItemToolsPanel(RibbonTab tab)
        {
            var panel = tab.AddPanel(Strings.ClashRibbonPanelItemTools);

            // Unlike the other buttons, these two toggles also pass an explicit id string as the
            // last argument.
            panel.AddToggleButton<OrientButtonVM>(Strings.ClashRibbonButtonOrient, VectorIcons.GetIcon("Icon.Orient"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonOrientToolTip, Title = Strings.ClashRibbonButtonOrient }, "Veldalin.Plugins.Navisworks.OrientButton");
            panel.AddToggleButton<IsolateItemButtonVM>(Strings.ClashRibbonButtonIsolateItem, VectorIcons.GetIcon("Icon.Isolate"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonIsolateItemToolTip, Title = Strings.ClashRibbonButtonIsolateItem }, "Veldalin.Plugins.Navisworks.IsolateItemButton");
        }

        private static void CreateClashManagerCoordinationIssuesPanel(RibbonTab tab)
        {
            // A row panel with a row break stacks two standard-size horizontal buttons on separate
            // rows instead of side by side. The area panel uses the same layout.
            var rowPanel = tab.AddPanel(Strings.ClashRibbonPanelCoordinationIssues).AddRowPanel();

            rowPanel.AddButton<CreateIssueFromClashButtonVM>(Strings.ClashRibbonButtonCreateIssue, VectorIcons.GetIcon("Icon.CreateIssue"), Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.ClashRibbonButtonCreateIssueToolTip, Title = Strings.ClashRibbonButtonCreateIssue });
            rowPanel.AddRowBreak();
            rowPanel.AddButton<SyncIssueChangesButtonVM>(Strings.ClashRibbonButtonSyncIssueChanges, VectorIcons.GetIcon("Icon.SyncIssues"), Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.ClashRibbonButtonSyncIssueChangesToolTip, Title = Strings.ClashRibbonButtonSyncIssueChanges });
        }

        private static void CreateClashManagerAreaPanel(RibbonTab tab)
        {
            var rowPanel = tab.AddPanel(Strings.ClashRibbonPanelAreas).AddRowPanel();

            rowPanel.AddToggleButton<CreateAreaButtonVM>(Strings.ClashRibbonButtonCreateArea, VectorIcons.GetIcon("Icon.CreateArea"), Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.ClashRibbonButtonCreateAreaToolTip, Title = Strings.ClashRibbonButtonCreateArea });
            rowPanel.AddRowBreak();
            rowPanel.AddButton<AreaListButtonVM>(Strings.ClashRibbonButtonAreaList, VectorIcons.GetIcon("Icon.AreaList"), Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.ClashRibbonButtonAreaListToolTip, Title = Strings.ClashRibbonButtonAreaList });
        }

        /// <summary>
        /// AddTab gets an extra true argument here, unlike the other tabs. All four buttons go into
        /// a single panel on that tab.
        /// </summary>
        private static void CreateIsolateToolsContextualRibbon()
        {
            const string ID = "Veldalin.Plugins.Navisworks.Isolate.Tab";

            var panel = ComponentManager.Ribbon.AddTab(ID, Strings.IsolateRibbonTabName, true).AddPanel(Strings.IsolateRibbonPanelIsolateTools);

            panel.AddToggleButton<IsolateDisableButtonVM>(Strings.IsolateRibbonButtonIsolateDisable, VectorIcons.GetIcon("Icon.Isolate"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.IsolateRibbonButtonIsolateDisableToolTip, Title = Strings.IsolateRibbonButtonIsolateDisable });
            panel.AddButton<ToggleSectionHandlesButtonVM>(Strings.IsolateRibbonButtonToggleSectionHandles, VectorIcons.GetIcon("Icon.ToggleSectionHandles"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.IsolateRibbonButtonToggleSectionHandlesToolTip, Title = Strings.IsolateRibbonButtonToggleSectionHandles });
            panel.AddButton<ZoomBoxButtonVM>(Strings.IsolateRibbonButtonZoomBox, VectorIcons.GetIcon("Icon.ZoomBox"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.IsolateRibbonButtonZoomBoxToolTip, Title = Strings.IsolateRibbonButtonZoomBox });
            panel.AddButton<SaveIsolateViewpointButtonVM>(Strings.IsolateRibbonButtonSaveIsolateViewpoint, VectorIcons.GetIcon("Icon.Viewpoints"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.IsolateRibbonButtonSaveIsolateViewpointToolTip, Title = Strings.IsolateRibbonButtonSaveIsolateViewpoint });
        }

        private static void CreateClashManagerSettingsPanel(RibbonTab tab)
        {
            var panel = tab.AddPanel(Strings.ClashRibbonPanelSettings);

            panel.AddButton<ClashSettingsButtonVM>(Strings.ClashRibbonButtonSettings, VectorIcons.GetIcon("Icon.ClashSettings"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonSettingsToolTip, Title = Strings.ClashRibbonButtonSettings });
            panel.AddButton<ShortcutsButtonVM>(Strings.ClashRibbonButtonShortcuts, VectorIcons.GetIcon("Icon.Shortcuts"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.ClashRibbonButtonShortcutsToolTip, Title = Strings.ClashRibbonButtonShortcuts });
        }

        /// <summary>
        /// If a tab with the older id already exists it is reused, otherwise a new tab is added.
        /// Using InsertPanel at indexes 0 and 1 puts the documents and issues panels ahead of any
        /// panels a reused tab already has.
        /// </summary>
        private static void CreateVeldalinRibbon()
        {
            const string ID = "VeldalinTab";

            const string ID_VELDALIN_TAB_OLD = "Veldalin.Vdc.Navisworks.PluginRibbon.PRCR.ID_CustomTab_1";
            var tab = ComponentManager.Ribbon.FindTab(ID_VELDALIN_TAB_OLD) ?? ComponentManager.Ribbon.AddTab(ID, Strings.RibbonTabName);
            // Subscribed once here; the handler unsubscribes itself on the first activation.
            tab.Activated += VeldalinTab_Activated;

            var panel = tab.InsertPanel(0, Strings.RibbonPanelDocuments);

            panel.AddButton<OpenButtonVM>(Strings.RibbonButtonOpen, VectorIcons.GetIcon("Icon.Open"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.RibbonButtonOpenToolTip, Title = Strings.RibbonButtonOpen });
            panel.AddButton<AppendButtonVM>(Strings.RibbonButtonAppend, VectorIcons.GetIcon("Icon.Append"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.RibbonButtonAppendToolTip, Title = Strings.RibbonButtonAppend });

            var saveIcon = VectorIcons.GetIcon("Icon.Save");

            // The split button's first child repeats the top-level Save action, and Save As is
            // listed below it with the same icon and tooltip text.
            var saveButton = panel.AddSplitButton<SaveButtonVM>(Strings.RibbonButtonSave, saveIcon, Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.RibbonButtonSaveToolTip, Title = Strings.RibbonButtonSave });
            saveButton.AddButton<SaveButtonVM>(Strings.RibbonButtonSave, saveIcon, Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.RibbonButtonSaveToolTip, Title = Strings.RibbonButtonSave });
            saveButton.AddButton<SaveAsButtonVM>(Strings.RibbonButtonSaveAs, saveIcon, Orientation.Horizontal, RibbonItemSize.Standard, new RibbonToolTip { Content = Strings.RibbonButtonSaveToolTip, Title = Strings.RibbonButtonSaveAs });

            // The file-info and issues toggles are added without tooltips.
            panel.AddToggleButton<FileInfoButtonVM>(Strings.RibbonButtonFileInfo, VectorIcons.GetIcon("Icon.FileInfo"), Orientation.Vertical, RibbonItemSize.Large);

            panel.AddButton<ExportButtonVM>(Strings.RibbonButtonExport, VectorIcons.GetIcon("Icon.Export"), Orientation.Vertical, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.RibbonButtonExportToolTip, Title = Strings.RibbonButtonExport });

            var issuesPanel = tab.InsertPanel(1, Strings.RibbonPanelIssues);

            issuesPanel.AddToggleButton<IssuesButtonVM>(Strings.RibbonButtonIssues, VectorIcons.GetIcon("Icon.Issues"), Orientation.Vertical, RibbonItemSize.Large);

            // Adds a "from" entry at index 1 of the host's Append split button. This is the last
            // step, so returning early when that button is missing skips nothing else.
            if (ComponentManager.Ribbon.FindItem("RoamerGUI_FILE_APPEND", false) is not RibbonSplitButton appendSplitButton)
            {
                return;
            }

            appendSplitButton.InsertButton<AppendButtonVM>(1, Strings.RibbonButtonFromVeldalin, VectorIcons.GetIcon("Icon.Append"), Orientation.Horizontal, RibbonItemSize.Large, new RibbonToolTip { Content = Strings.RibbonButtonAppendToolTip, Title = Strings.RibbonButtonAppendFromVeldalin });
        }

        /// <summary>
        /// A failure here is logged, so Initialize continues with the handler registrations.
        /// </summary>
        private static void CreateStatusControl()
        {
            try
            {
                AppWindow.AddWPFStatusControl(new VeldalinStatusBar());
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Sets both the checklist item's text and its dock window's own text so they match.
        /// Nothing changes when the checklist or a matching item is missing.
        /// </summary>
        private static void SetDockWindowTitle(string pluginName, string title)
        {
            if (ComponentManager.Ribbon.FindItem("RoamerGUI_VIEW_WORKSPACE_WINDOWS", false) is NWRibbonChecklistButton checklistButton
                && checklistButton.Items.FirstOrDefault(x => x.AutomationName == pluginName) is NWRibbonDockWindowCommandItem item)
            {
                item.Text = title;
                item.DockWindow.Text = title;
            }
        }
    }
}
