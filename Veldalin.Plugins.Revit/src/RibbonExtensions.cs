/*
 * Builds ribbon tabs, panels, rows and buttons whose state comes from view models. Every button is
 * made by CreateButton, which binds its command and its enabled and visible state to a fresh view
 * model created for that button. Toggle buttons also bind IsChecked. Panels are created with their
 * source attached and are added or inserted into a tab. ShowPanel and HidePanel find a panel by
 * title in the plugin's tab, on the UI dispatcher.
 */
using Autodesk.Windows;
using CommunityToolkit.Mvvm.Input;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Veldalin.Plugins
{
  internal static class RibbonExtensions
  {
    /// <summary>
    /// Buttons added straight to a panel default to vertical layout, while those in row panels and
    /// split buttons default to horizontal.
    /// </summary>
    public static void AddButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon,
        Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : MenuItemVM, new()
    {
      // A new view model is created on each call, so two buttons built from the same type still
      // hold separate state.
      panelSource.Items.AddButton<TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
    }

    public static void AddButton<TViewModel>(this RibbonRowPanel panelSource, string text, ImageSource icon,
        Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : MenuItemVM, new()
    {
      panelSource.Items.AddButton<TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
    }

    public static void AddToggleButton<TViewModel>(this RibbonRowPanel panelSource, string text, ImageSource icon,
        Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : ToggleMenuItemVM, new()
    {
      // One view model instance is the source of every binding on the toggle, so its checked state
      // and command stay in step.
      var vm = new TViewModel();
      var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm);

      button.IsCheckedBinding = new Binding(nameof(ToggleMenuItemVM.IsChecked))
      {
        Source = vm
      };

      panelSource.Items.Add(button);
    }

    public static void AddRowBreak(this RibbonRowPanel panelSource)
    {
      panelSource.Items.Add(new RibbonRowBreak());
    }

    /// <summary>
    /// Shared by the public AddButton overloads: creates the button, appends it to the given items
    /// and returns it.
    /// </summary>
    private static RibbonButton AddButton<TViewModel>(this RibbonItemCollection items, string text, ImageSource icon,
        Orientation orientation, RibbonItemSize size, RibbonToolTip toolTip, TViewModel vm)
        where TViewModel : MenuItemVM, new()
    {
      var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, vm);
      items.Add(button);

      return button;
    }

    public static RibbonButton AddButton<TViewModel>(this RibbonSplitButton splitButton, string text, ImageSource icon,
        Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : MenuItemVM, new()
    {
      return splitButton.Items.AddButton<TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
    }

    public static RibbonPanelSource AddPanel(this RibbonTab tab, string title)
    {
      var panel = CreatePanel(title);
      tab.Panels.Add(panel);

      return panel.Source;
    }

    public static RibbonRowPanel AddRowPanel(this RibbonPanelSource panelSource)
    {
      var rowPanel = new RibbonRowPanel();
      panelSource.Items.Add(rowPanel);

      return rowPanel;
    }

    public static RibbonSplitButton AddSplitButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon,
        Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : MenuItemVM, new()
    {
      var button = CreateButton<RibbonSplitButton, TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
      // Turned off so the split button keeps its own text and image instead of showing the last
      // chosen item.
      button.IsSynchronizedWithCurrentItem = false;

      panelSource.Items.Add(button);

      return button;
    }

    /// <summary>
    /// Only creates and adds the tab; panels are added afterwards with AddPanel or InsertPanel.
    /// </summary>
    public static RibbonTab AddTab(this RibbonControl control, string id, string title, bool isContextual = false)
    {
      var tab = new RibbonTab
      {
        Id = id,
        Title = title,
        IsContextualTab = isContextual
      };

      control.Tabs.Add(tab);

      return tab;
    }

    public static void AddToggleButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon,
        Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null,
        string id = null)
        where TViewModel : ToggleMenuItemVM, new()
    {
      var vm = new TViewModel();
      var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm, id);

      button.IsCheckedBinding = new Binding(nameof(ToggleMenuItemVM.IsChecked))
      {
        Source = vm
      };

      panelSource.Items.Add(button);
    }

    public static RibbonTab GetVeldalinTab(this RibbonControl ribbon)
    {
      // Tries the first id, then falls back to the tab with id VeldalinTab; returns null when
      // neither exists.
      return ribbon.FindTab("Veldalin.Vdc.Navisworks.PluginRibbon.PRCR.ID_CustomTab_1") ?? ribbon.FindTab("VeldalinTab");
    }

    /// <summary>
    /// Runs on the UI dispatcher. Nothing happens when the tab or a panel with that title is
    /// missing, and only the first panel with a matching title is hidden.
    /// </summary>
    public static void HidePanel(this RibbonControl ribbon, string title)
    {
      UIManager.Dispatcher.SafeInvoke(() =>
      {
        var veldalinTab = ribbon.GetVeldalinTab();
        if (veldalinTab != null)
        {
          var panel = veldalinTab.Panels.FirstOrDefault(x => x.Source.Title == title);
          if (panel != null)
          {
            panel.IsVisible = false;
          }
        }
      });
    }

    /// <summary>
    /// The index follows the panel collection's Insert, so the new panel goes before the one
    /// currently at that position.
    /// </summary>
    public static RibbonPanelSource InsertPanel(this RibbonTab tab, int index, string title)
    {
      var panel = CreatePanel(title);
      tab.Panels.Insert(index, panel);

      return panel.Source;
    }

    public static RibbonButton InsertButton<TViewModel>(this RibbonSplitButton splitButton, int index, string text, ImageSource icon,
        Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
        where TViewModel : MenuItemVM, new()
    {
      var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
      splitButton.Items.Insert(index, button);

      return button;
    }

    /// <summary>
    /// Uses the same lookup as HidePanel and makes the first matching panel visible.
    /// </summary>
    public static void ShowPanel(this RibbonControl ribbon, string title)
    {
      UIManager.Dispatcher.SafeInvoke(() =>
      {
        var veldalinTab = ribbon.GetVeldalinTab();
        if (veldalinTab != null)
        {
          var panel = veldalinTab.Panels.FirstOrDefault(x => x.Source.Title == title);
          if (panel != null)
          {
            panel.IsVisible = true;
          }
        }
      });
    }

    /// <summary>
    /// The icon serves as both the small and large image, and id stays null unless given. The
    /// bindings name MenuItemVM properties, so the view model must expose ItemClickCommand,
    /// IsEnabled and IsVisible.
    /// </summary>
    private static TButtonType CreateButton<TButtonType, TViewModel>(
        string text, ImageSource icon, Orientation orientation, RibbonItemSize size, RibbonToolTip toolTip,
        TViewModel vm, string id = null)
        where TButtonType : RibbonButton, new()
        where TViewModel : MenuItemVM, new()
    {
      var button = new TButtonType
      {
        CommandHandlerBinding = new Binding(nameof(MenuItemVM.ItemClickCommand))
        {
          Source = vm
        },
        Id = id,
        Image = icon,
        IsEnabledBinding = new Binding(nameof(MenuItemVM.IsEnabled))
        {
          Source = vm
        },
        IsVisibleBinding = new Binding(nameof(MenuItemVM.IsVisible))
        {
          Source = vm
        },
        LargeImage = icon,
        Orientation = orientation,
        ShowImage = true,
        ShowText = true,
        Size = size,
        Text = text,
        ToolTip = toolTip
      };

      return button;
    }

    /// <summary>
    /// Returns the RibbonPanel; callers hand out its Source, which is where items are added.
    /// </summary>
    private static RibbonPanel CreatePanel(string title)
    {
      var source = new RibbonPanelSource
      {
        Title = title
      };

      var panel = new RibbonPanel
      {
        Source = source,
      };

      return panel;
    }
  }
}
