/*
 * Builds and edits a ribbon in which tabs hold panels, a panel's source holds buttons, split
 * buttons, toggle buttons and row panels, and row panels hold buttons and row breaks. Every button
 * comes from CreateButton, which binds the command and the enabled and visible state to a view
 * model. The public methods create that view model anew on each call, so no two buttons share one.
 * Toggle buttons also bind their checked state. HidePanel and ShowPanel find a panel by title on
 * the Veldalin tab and change its visibility through the UI dispatcher.
 */
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Windows;

namespace Veldalin.Plugins;

internal static class RibbonExtensions
{
    /// <summary>
    /// Layout defaults to vertical in a panel source and to horizontal in a row panel or split
    /// button, and size defaults to large in every overload.
    /// </summary>
    public static void AddButton<TViewModel>(this RibbonPanelSource panelSource,
        string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : MenuItemVM, new()
    {
        AddButton(panelSource.Items, text, icon, orientation, size, toolTip, new TViewModel());
    }

    public static void AddButton<TViewModel>(this RibbonRowPanel panelSource,
        string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : MenuItemVM, new()
    {
        AddButton(panelSource.Items, text, icon, orientation, size, toolTip, new TViewModel());
    }
    
    public static RibbonButton AddButton<TViewModel>(this RibbonSplitButton splitButton,
        string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : MenuItemVM, new()
    {
        return AddButton(splitButton.Items, text, icon, orientation, size, toolTip, new TViewModel());
    }

    /// <summary>
    /// Shared by the panel, row panel and split button overloads, this appends the button to the
    /// end of the collection and returns it so split-button callers can keep a reference.
    /// </summary>
    private static RibbonButton AddButton<TViewModel>(this RibbonItemCollection items, string text, ImageSource icon, Orientation orientation,
        RibbonItemSize size, RibbonToolTip? toolTip, TViewModel vm) where TViewModel : MenuItemVM, new()
    {
        var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, vm);
        items.Add(button);

        return button;
    }

    /// <summary>
    /// Returns the panel's source rather than the panel, because items are added to the source, and
    /// the panel goes after any existing panels.
    /// </summary>
    public static RibbonPanelSource AddPanel(this RibbonTab tab, string title)
    {
        var panel = CreatePanel(title);
        tab.Panels.Add(panel);

        return panel.Source;
    }

    /// <summary>
    /// A row break starts a new row for the items that follow it in the row panel.
    /// </summary>
    public static void AddRowBreak(this RibbonRowPanel panelSource)
    {
        panelSource.Items.Add(new RibbonRowBreak());
    }

    public static RibbonRowPanel AddRowPanel(this RibbonPanelSource panelSource)
    {
        var rowPanel = new RibbonRowPanel();
        panelSource.Items.Add(rowPanel);
        return rowPanel;
    }

    public static RibbonSplitButton AddSplitButton<TViewModel>(this RibbonPanelSource panelSource,
        string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : MenuItemVM, new()
    {
        // The target-typed new() creates a TViewModel inferred from the generic argument.
        var splitButton = CreateButton<RibbonSplitButton, TViewModel>(text, icon, orientation, size, toolTip, new());
        // Turned off so the split button does not track one of its child items as its current
        // item.
        splitButton.IsSynchronizedWithCurrentItem = false;
        panelSource.Items.Add(splitButton);

        return splitButton;
    }
    
    public static RibbonTab AddTab(this RibbonControl control, string id, string title, bool isContextual = false)
    {
        var tab = new RibbonTab { Id = id, Title = title, IsContextualTab = isContextual };
        control.Tabs.Add(tab);
        
        return tab;
    }

    /// <summary>
    /// Only this overload accepts an id, and the row panel overload leaves the id null.
    /// </summary>
    public static void AddToggleButton<TViewModel>(this RibbonPanelSource panelSource,
        string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null, string? id = null) where TViewModel : ToggleMenuItemVM, new()
    {
        var vm = new TViewModel();
        var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm, id);
        // The checked state is bound by the string name IsChecked, so the view model needs a
        // property with exactly that name.
        button.IsCheckedBinding = new Binding("IsChecked") { Source = vm };
        panelSource.Items.Add(button);
    }
    
    public static void AddToggleButton<TViewModel>(this RibbonRowPanel panelSource,
        string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : ToggleMenuItemVM, new()
    {
        var vm = new TViewModel();
        var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm);
        button.IsCheckedBinding = new Binding("IsChecked") { Source = vm };
        panelSource.Items.Add(button);
    }

    /// <summary>
    /// The icon fills both Image and LargeImage so it shows at either size. The three bindings use
    /// the view model as their Source, so the button reads its command and its enabled and visible
    /// state from it.
    /// </summary>
    private static TButtonType CreateButton<TButtonType, TViewModel>(string text, ImageSource icon, Orientation orientation,
        RibbonItemSize size, RibbonToolTip? toolTip, TViewModel vm, string? id = null)
        where TButtonType : RibbonButton, new()
        where TViewModel : MenuItemVM, new()
    {
        return new TButtonType
        {
            CommandHandlerBinding = new Binding(nameof(MenuItemVM.ItemClickCommand)) { Source = vm },
            Id = id,
            Image = icon,
            IsEnabledBinding = new Binding(nameof(MenuItemVM.IsEnabled)) { Source = vm },
            IsVisibleBinding = new Binding(nameof(MenuItemVM.IsVisible)) { Source = vm },
            LargeImage = icon,
            Orientation = orientation,
            ShowImage = true,
            ShowText = true,
            Size = size,
            Text = text,
            ToolTip = toolTip,
        };
    }

    private static RibbonPanel CreatePanel(string title)
    {
        var panelSource = new RibbonPanelSource
        {
            Title = title,
        };
        
        return new RibbonPanel
        {
            Source = panelSource,
        };
    }
    
    /// <summary>
    /// Places the new button at the given position among the split button's items and shifts later
    /// items down.
    /// </summary>
    public static RibbonButton InsertButton<TViewModel>(this RibbonSplitButton splitButton, int index,
        string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large,
        RibbonToolTip? toolTip = null) where TViewModel : MenuItemVM, new()
    {
        var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, new());
        splitButton.Items.Insert(index, button);
        return button;
    }

    public static RibbonPanelSource InsertPanel(this RibbonTab tab, int index, string title)
    {
        var panel = CreatePanel(title);
        tab.Panels.Insert(index, panel);

        return panel.Source;
    }
    
    /// <summary>
    /// Panels are matched on their source's title. Only the first match is hidden, and nothing
    /// happens when the tab or the panel is not found.
    /// </summary>
    public static void HidePanel(this RibbonControl ribbon, string title) =>
        UIManager.Dispatcher.SafeInvoke(() =>
        {
            if (ribbon.GetVeldalinTab() is { } tab)
            {
                if (tab.Panels.FirstOrDefault(x => x.Source.Title == title) is { } panel)
                    panel.IsVisible = false;
            }
        });

    /// <summary>
    /// Looks up the tab by its long id first, then falls back to "VeldalinTab".
    /// </summary>
    public static RibbonTab? GetVeldalinTab(this RibbonControl? ribbon) =>
        ribbon.FindTab("Veldalin.Vdc.Navisworks.PluginRibbon.PRCR.ID_CustomTab_1") ?? ribbon.FindTab("VeldalinTab");
    
    /// <summary>
    /// Mirrors HidePanel with the same lookup and sets the first matching panel visible again.
    /// </summary>
    public static void ShowPanel(this RibbonControl ribbon, string title) =>
        UIManager.Dispatcher.SafeInvoke(() =>
        {
            if (ribbon.GetVeldalinTab() is { } tab)
            {
                if (tab.Panels.FirstOrDefault(x => x.Source.Title == title) is { } panel)
                    panel.IsVisible = true;
            }
        });
}
