/*
 * Wires the plugin's UI into AutoCAD. Initialize adds the export menu entry, the Issues palette
 * when its flag is on, the ribbon tab, the status bar pane and theme tracking, then registers the
 * progress handler and the menu-opening hook. Uninitialize undoes that hook and the registration.
 * At most one plugin dialog is held at a time: ShowDialog closes the current one and then builds
 * the next on the ribbon's dispatcher. Theme mirrors the COLORTHEME system variable and is
 * broadcast through the messenger.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Autodesk.AutoCAD.StatusBar;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Veldalin.Plugins.AutoCAD;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Size = System.Drawing.Size;
using StatusBar = Autodesk.AutoCAD.StatusBar.StatusBar;

namespace Veldalin.Plugins;

internal static class UIManager
{
    /// <summary>
    /// The one open dialog; null when none is shown, and cleared again by HandleDialogClosed.
    /// </summary>
    private static VeldalinDialog _dialog;
    /// <summary>
    /// Stays Light until UpdateTheme first runs during Initialize.
    /// </summary>
    public static AppTheme Theme { get; private set; } = AppTheme.Light;

    public static void CloseDialog() => _dialog?.Close();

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
        // Only OK starts the logout; it is fire-and-forget, so this method returns without
        // waiting.
        var result = MessageBox.Show(Resources.Strings.LogoutPromptText, Resources.Strings.LogoutPromptTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

        if (result == MessageBoxResult.OK)
        {
            PluginHost.Api.Logout().FireAndForget();
        }
    }

    public static void ShowRateLimitMessage()
    {
        MessageBox.Show(Resources.Strings.RateLimitMessage, Resources.Strings.RateLimitTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
    }

    private static void HandleDialogClosed(object sender, EventArgs e)
    {
        // Works on the _dialog field rather than sender, then drops the reference so the next
        // ShowDialog starts fresh.
        _dialog.Closed -= HandleDialogClosed;
        _dialog = null;
    }

    private static nint MainWindowHandle => ComponentManager.ApplicationWindow;

    private static void ShowDialog(Func<VeldalinDialog> dialog)
    {
        // Closing first keeps at most one plugin dialog open.
        CloseDialog();

        // BeginInvoke queues creation on the UI thread and returns at once, so the dialog does not
        // exist yet when ShowDialog returns.
        Dispatcher.BeginInvoke((Action)(() =>
        {
            try
            {
                _dialog = dialog();
                // Owned by the AutoCAD main window.
                _dialog.SetOwner(MainWindowHandle);
                _dialog.Closed += HandleDialogClosed;
                _dialog.Show();
            }
            catch (Exception ex)
            {
                // Runs on the dispatcher with no caller to catch it, so failures are logged here
                // instead.
                PluginHost.Log.Error(ex);
            }
        }));
    }

    public static Dispatcher Dispatcher => ComponentManager.Ribbon.Dispatcher;

    public static void Initialize()
    {
        CreateApplicationMenuItems();
        CreatePanels();
        CreateRibbon();
        CreateStatusControl();
        WatchThemeChanges();
        ApplicationProgressHandler.Instance.Register();
        // The menu is checked again on each opening; CreateApplicationMenuItems skips the insert
        // when the button already exists.
        ComponentManager.ApplicationMenu.Opening += ApplicationMenuOpening;
    }

    public static void Uninitialize()
    {
        ComponentManager.ApplicationMenu.Opening -= ApplicationMenuOpening;
        ApplicationProgressHandler.Instance.Unregister();
    }

    private static void ApplicationMenuOpening(object sender, EventArgs e)
    {
        CreateApplicationMenuItems();
    }

    private static void CreateApplicationMenuItems()
    {
        // Without AutoCAD's built-in export entry, nothing is added.
        var exportItem = ComponentManager.ApplicationMenu.FindMenuItem<ApplicationMenuItem>("AcExport");

        if (exportItem != default)
        {
            // Duplicate check by id, needed because this runs on every menu opening.
            var hasButton = exportItem.Items.Any(x => x.Id == "VELDALIN_EXPORT");

            if (!hasButton)
            {
                // Index 0 puts the button at the top of the export submenu.
                exportItem.InsertMenuItem<ApplicationMenuItem, ExportButtonVM>(
                    0,
                    "VELDALIN_EXPORT",
                    Resources.Strings.ApplicationMenuButtonExport,
                    Resources.Strings.ApplicationMenuButtonExportDescription,
                    Resources.VectorIcons.GetIcon("Icon.Export"));
            }
        }
    }

    private static void CreatePanels()
    {
        // Read once at Initialize; IssuesPanel then follows later flag changes itself.
        if (PluginHost.FeatureFlags.IsCoordinationIssuesEnabled)
        {
            var issuePalette = new PaletteSet(Resources.Strings.PanelTitleIssues)
            {
                Size = new Size(400, 600),
                DockEnabled = DockSides.Left | DockSides.Right,
                Style = PaletteSetStyles.ShowCloseButton,
                KeepFocus = true,
            };

            // The palette starts hidden until something shows it.
            issuePalette.Visible = false;

            issuePalette.AddVisual("IssuesPanel", new IssuesPanel());
        }
    }

    private static void CreateRibbon()
    {
        var tab = ComponentManager.Ribbon.AddTab("VeldalinTab", Resources.Strings.RibbonTabName, false);
        var panel = tab.AddPanel(Resources.Strings.RibbonPanelDocuments);

        panel.AddButton<ExportButtonVM>(
            Resources.Strings.RibbonButtonExport,
            Resources.VectorIcons.GetIcon("Icon.Export"),
            Orientation.Vertical,
            RibbonItemSize.Large,
            new RibbonToolTip { Content = Resources.Strings.RibbonButtonExportToolTip, Title = Resources.Strings.RibbonButtonExport });
    }

    // Inserts the custom pane at the start of the status bar.
    private static void CreateStatusControl()
    {
        try
        {
            // Reflection reaches the status bar through StatusBarService's static StatusBar
            // property; if the type or property is missing, a null in the chain throws, and the
            // error is logged below.
            var statusBar = typeof(StatusBar).Assembly
                .GetType("Autodesk.AutoCAD.StatusBar.StatusBarService")
                .GetProperty("StatusBar", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                .GetValue(null, null) as StatusBar;

            // The template lets the pane build a VeldalinStatusBar as its content.
            var element = new FrameworkElementFactory(typeof(VeldalinStatusBar));
            var pane = new CustomPane { Content = new DataTemplate { VisualTree = element } };

            statusBar.Panes.Insert(0, pane);
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    private static void WatchThemeChanges()
    {
        // Reads the theme immediately so Theme and subscribers are set before any change.
        UpdateTheme();

        Application.SystemVariableChanged += (sender, e) =>
        {
            // Changes to other system variables, and notices with Changed false, are ignored.
            if (e.Name != "COLORTHEME" || !e.Changed) return;
            UpdateTheme();
        };
    }

    internal static void UpdateTheme()
    {
        // The value is unboxed as a short; 0 gives Light and any other value, such as 1, gives
        // Dark.
        Theme = (short)Application.GetSystemVariable("COLORTHEME") == 0 ? AppTheme.Light : AppTheme.Dark;
        // Sent on every read, even when the theme is unchanged.
        PluginHost.Messenger.Send(new ThemeChangedMessage { Theme = Theme });
    }
}
