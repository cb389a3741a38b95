/*
 * Builds and drives the plugin's Revit user interface from static state. Initialize, given the
 * UIApplication, adds an export entry to the application menu, registers four dockable panes,
 * builds ribbon panels whose buttons are shown or hidden by feature flags, adds a status bar to
 * the main window's grid, and starts mirroring Revit's theme into Theme and messenger broadcasts.
 * At most one dialog is kept open: each show request closes the current one and builds the next on
 * the main window's dispatcher, and the Closed handler clears the reference. The main window and
 * its dispatcher are looked up on first use and then cached.
 */
using System.Reflection;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Revit;

using Strings = Veldalin.Plugins.Resources.Strings;

namespace Veldalin.Plugins;

static class UIManager
{
    /// <summary>
    /// Holds the dialog that is currently open, or null. ShowDialog sets it on the dispatcher, and
    /// HandleDialogClosed clears it.
    /// </summary>
    static VeldalinDialog _dialog;
    static UIFramework.MainWindow _appWindow;
    static System.Windows.Threading.Dispatcher _dispatcher;

    /// <summary>
    /// Stays Light until UpdateTheme reads Revit's current theme during Initialize.
    /// </summary>
    public static AppTheme Theme { get; private set; } = AppTheme.Light;

    public static void CloseDialog()
    {
        _dialog?.Close();
    }

    /// <summary>
    /// The page is captured and handed to the dialog's constructor only when the dispatcher runs
    /// the factory.
    /// </summary>
    public static void ShowDialog<T>(T page) where T : BasePage, new()
    {
        ShowDialog(() => new VeldalinDialog<T>(page));
    }

    public static void ShowLoginDialog()
    {
        ShowDialog(() => new LoginDialog());
    }

    public static void ShowLogoutDialog()
    {
        // Logout starts only when the user confirms with OK. It goes through FireAndForget rather
        // than being awaited, so this method returns at once.
        if (System.Windows.MessageBox.Show(Strings.LogoutPromptText, Strings.LogoutPromptTitle, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning)
            == System.Windows.MessageBoxResult.OK)
        {
            PluginHost.Api.Logout().FireAndForget();
        }
    }

    public static void ShowRateLimitMessage()
    {
        System.Windows.MessageBox.Show(Strings.RateLimitMessage,
            Strings.RateLimitTitle, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
    }

    static void HandleDialogClosed(object sender, EventArgs e)
    {
        // The handler unhooks itself and clears _dialog, so CloseDialog does nothing until another
        // dialog is shown.
        _dialog.Closed -= HandleDialogClosed;
        _dialog = null;
    }

    static void ShowDialog(Func<VeldalinDialog> dialog)
    {
        // Closing the current dialog first keeps at most one dialog open at a time.
        CloseDialog();

        // The dialog is built on the main window's dispatcher whatever thread calls this.
        // BeginInvoke does not wait, so the dialog appears after this method returns.
        Dispatcher.BeginInvoke(() =>
        {
            try
            {
                _dialog = dialog();
                _dialog.SetOwner(MainWindowHandle);
                _dialog.Closed += HandleDialogClosed;
                _dialog.Show();
            }
            catch (Exception ex)
            {
                // A failure while building or showing the dialog is logged instead of thrown,
                // because the caller has already returned.
                PluginHost.Log.Error(ex);
            }
        });
    }

    /// <summary>
    /// This Win32 handle of Revit's main window is set as the owner of each dialog.
    /// </summary>
    static IntPtr MainWindowHandle => ComponentManager.ApplicationWindow;

    /// <summary>
    /// Cached on first read, which requires Revit's main window to exist by then; Dispatcher is
    /// derived from it and cached the same way.
    /// </summary>
    static UIFramework.MainWindow AppWindow => _appWindow ?? (_appWindow = UIFramework.MainWindow.getMainWnd());
    public static System.Windows.Threading.Dispatcher Dispatcher => _dispatcher ?? (_dispatcher = AppWindow.Dispatcher);

    /// <summary>
    /// WatchThemeChanges runs last, so the first ThemeChangedMessage goes out after the panes,
    /// ribbon and status bar exist.
    /// </summary>
    public static void Initialize(Autodesk.Revit.UI.UIApplication app)
    {
        CreateApplicationMenuItems();
        CreateDockPanels(app);
        CreateRibbon(app);
        CreateStatusControl();
        WatchThemeChanges(app);
    }

    public static void Uninitialize()
    {
    }

    static void CreateApplicationMenuItems()
    {
        // The built-in Export menu is found by its id; if it is missing, no menu entry is added.
        var exportMenuItem = ComponentManager.ApplicationMenu.FindMenuItem<ApplicationMenuItem>("ID_EXPORT");

        if (exportMenuItem is null)
        {
            return;
        }

        exportMenuItem.InsertMenuItem<ApplicationMenuItem, ExportButtonVM>(
            0,
            "VELDALIN_EXPORT",
            Strings.ApplicationMenuButtonExport,
            Strings.ApplicationMenuButtonExportDescription,
            Resources.VectorIcons.GetIcon("Icon.Export")
        );
    }

    static void CreateDockPanels(Autodesk.Revit.UI.UIApplication app)
    {
        app.RegisterDockablePane(GridsPane.PaneId, Strings.PanelTitleGrids, new GridsPane(app));
        app.RegisterDockablePane(InsightsPane.PaneId, Strings.PanelTitleInsights, new InsightsPane(app));
        app.RegisterDockablePane(IssuesPane.PaneId, Strings.PanelTitleIssues, new IssuesPane(app));
        app.RegisterDockablePane(LocationsPane.PaneId, Strings.PanelTitleLocations, new LocationsPane(app));
    }

    static void CreateRibbon(Autodesk.Revit.UI.UIApplication app)
    {
        // The tab is created only when no ribbon tab has that name, so an existing tab is reused
        // rather than created twice.
        var tab = UIFramework.RevitRibbonControl.RibbonControl.Tabs.FirstOrDefault(x => x.Name == Strings.RibbonTabName);
        if (tab is null)
        {
            _ = app.CreateRibbonTab(Strings.RibbonTabName);
        }

        CreateRibbonDocumentsPanel(app);
        CreateRibbonIssuesPanel(app);
        CreateRibbonInsightsPanel(app);
        CreateRibbonExportsPanel(app);

        // Add a link button to the link panel of the built-in Insert tab.
        if (UIFramework.RevitRibbonControl.RibbonControl.Tabs.FirstOrDefault(x => x.Id == "Insert") is UIFramework.RvtRibbonTab insertTab
            && insertTab.Panels.FirstOrDefault(x => x.Source.Id == "link_shr") is UIFramework.RvtRibbonPanel linkPanel)
        {
            // Returns the first non-public instance constructor of RibbonPanel that takes two
            // parameters, or null if there is none.
            static ConstructorInfo FindParameterlessRibbonPanelConstructor()
            {
                var bindingFlags = BindingFlags.Instance | BindingFlags.NonPublic;

                var constructors = typeof(Autodesk.Revit.UI.RibbonPanel).GetConstructors(bindingFlags);

                return Array.Find(constructors, x => x.GetParameters().Length == 2);
            }

            // The built-in link panel and its id are passed to that constructor, giving an API
            // RibbonPanel around the Insert tab's panel, so AddButton can be used on it as on the
            // plugin's own panels.
            _ = (FindParameterlessRibbonPanelConstructor().Invoke([linkPanel, "link_shr"]) as Autodesk.Revit.UI.RibbonPanel)
                .AddButton<LinkButtonVM>(
                    "buttonLinkFromVeldalin",
                    Resources.Strings.RibbonButtonFromVeldalin,
                    Resources.VectorIcons.GetIcon("Icon.Append"),
                    isVisible: PluginHost.FeatureFlags.IsRevitLinkEnabled
                );
        }
    }

    static void CreateRibbonDocumentsPanel(Autodesk.Revit.UI.UIApplication app)
    {
        var panel = app.GetOrCreateRibbonPanel(Strings.RibbonTabName, Strings.RibbonPanelDocuments);

        // Each feature flag is read once, when its button is added, and becomes that button's
        // visibility.
        _ = panel.AddButton<LinkButtonVM>(
            "buttonLink",
            Strings.RibbonButtonLink,
            Resources.VectorIcons.GetIcon("Icon.Append"),
            isVisible: PluginHost.FeatureFlags.IsRevitLinkEnabled
        );

        _ = panel.AddButton<ExportButtonVM>(
            "buttonExport",
            Strings.RibbonButtonExport,
            Resources.VectorIcons.GetIcon("Icon.Export"),
            toolTip: Strings.RibbonButtonExportToolTip
        );

        // UpdateVisibility is called after every button has been added, so it acts on the panel's
        // full set of buttons.
        panel.UpdateVisibility();
    }

    static void CreateRibbonExportsPanel(Autodesk.Revit.UI.UIApplication app)
    {
        var panel = app.GetOrCreateRibbonPanel(Strings.RibbonTabName, Strings.RibbonPanelExport);

        _ = panel.AddButton<GridsButtonVM>(
            "buttonGrids",
            Strings.RibbonButtonGrids,
            Resources.VectorIcons.GetIcon("Icon.Grids"),
            toolTip: Strings.RibbonButtonGridsTooltip,
            helpUrl: Strings.RibbonButtonGridsHelpUrl,
            isVisible: PluginHost.FeatureFlags.IsExportGridsEnabled
        );

        _ = panel.AddButton<LocationsButtonVM>(
            "buttonLocations",
            Strings.RibbonButtonLocations,
            Resources.VectorIcons.GetIcon("Icon.Locations"),
            isVisible: PluginHost.FeatureFlags.IsExportLocationsEnabled
        );

        // As in the other panel builders, visibility is updated only after both buttons are in
        // place.
        panel.UpdateVisibility();
    }

    static void CreateRibbonInsightsPanel(Autodesk.Revit.UI.UIApplication app)
    {
        var panel = app.GetOrCreateRibbonPanel(Strings.RibbonTabName, Strings.RibbonPanelInsights);

        _ = panel.AddButton<InsightsButtonVM>(
            "buttonInsights",
            Strings.RibbonButtonInsights,
            Resources.VectorIcons.GetIcon("Icon.Insights"),
            toolTip: Strings.RibbonButtonInsightsToolTip,
            isVisible: PluginHost.FeatureFlags.IsVeldalinInsightsEnabled
        );

        panel.UpdateVisibility();
    }

    static void CreateRibbonIssuesPanel(Autodesk.Revit.UI.UIApplication app)
    {
        var panel = app.GetOrCreateRibbonPanel(Strings.RibbonTabName, Strings.RibbonPanelIssues);

        _ = panel.AddButton<IssuesButtonVM>(
            "buttonIssues",
            Strings.RibbonButtonIssues,
            Resources.VectorIcons.GetIcon("Icon.Issues"),
            isVisible: PluginHost.FeatureFlags.IsCoordinationIssuesEnabled
        );

        panel.UpdateVisibility();
    }

    static void CreateStatusControl()
    {
        // If the main window's content is not a Grid, no status control is added.
        if (AppWindow.Content is not System.Windows.Controls.Grid mainWindowContent)
        {
            return;
        }

        // Every child except Revit's status bar gets a column span one larger, so a child spanning
        // 1 column now spans 2. Revit's status bar moves to column 1, which leaves column 0 for
        // the plugin's bar.
        foreach (System.Windows.FrameworkElement element in mainWindowContent.Children)
        {
            if (element.Name != "statusBar")
            {
                int columnSpan = System.Windows.Controls.Grid.GetColumnSpan(element);
                System.Windows.Controls.Grid.SetColumnSpan(element, columnSpan + 1);
            }
            else
            {
                System.Windows.Controls.Grid.SetColumn(element, 1);
            }
        }

        // On a grid with no prior column definitions, these become column 0 (Auto, sized to the
        // plugin's bar) and column 1 (star, taking the remaining width for Revit's status bar).
        mainWindowContent.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition { Width = System.Windows.GridLength.Auto });
        mainWindowContent.ColumnDefinitions.Add(new System.Windows.Controls.ColumnDefinition());

        var statusBar = new VeldalinStatusBar();

        System.Windows.Controls.Grid.SetColumn(statusBar, 0);
        System.Windows.Controls.Grid.SetRow(statusBar, 4);

        _ = mainWindowContent.Children.Add(statusBar);
    }

    static void WatchThemeChanges(Autodesk.Revit.UI.UIApplication app)
    {
        // The theme is read once right away, so Theme and any subscribers are current before Revit
        // first raises ThemeChanged.
        UpdateTheme();

        app.ThemeChanged += (object sender, ThemeChangedEventArgs e) =>
        {
            UpdateTheme();
        };
    }

    internal static void UpdateTheme()
    {
        // Any Revit theme other than Light maps to Dark.
        Theme = Autodesk.Revit.UI.UIThemeManager.CurrentTheme == Autodesk.Revit.UI.UITheme.Light ? AppTheme.Light : AppTheme.Dark;

        // The message is sent on every call, even when the theme is unchanged, and it carries the
        // new value itself.
        _ = PluginHost.Messenger.Send(new ThemeChangedMessage { Theme = Theme });
    }
}
