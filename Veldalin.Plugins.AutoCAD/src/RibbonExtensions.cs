/*
 * Extension methods that build the plugin's ribbon, from a tab through its panels, row panels and
 * split buttons down to individual buttons. Callers chain them in that order: AddTab or
 * GetVeldalinTab gives a tab, AddPanel or InsertPanel gives the panel source that holds items, and
 * AddRowPanel or AddSplitButton give further containers. Every button goes through CreateButton,
 * which creates no view model of its own and binds the command, enabled and visible state to the
 * instance its caller passes in. Toggle buttons also bind their checked state to that same
 * instance. HidePanel and ShowPanel act on an existing panel later, by looking it up by title in
 * the plugin's tab.
 */
using Autodesk.Windows;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace Veldalin.Plugins
{
    internal static class RibbonExtensions
    {
        /// <summary>
        /// Shared by the panel source, row panel and split button overloads, which differ only in
        /// the collection and default orientation they pass; the button is appended at the end.
        /// </summary>
        private static RibbonButton AddButton<TViewModel>(this RibbonItemCollection items, string text, ImageSource icon, Orientation orientation, RibbonItemSize size, RibbonToolTip toolTip, TViewModel vm)
            where TViewModel : MenuItemVM, new()
        {
            var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, vm);
            items.Add(button);
            return button;
        }

        /// <summary>
        /// The same icon is set as both Image and LargeImage, so Size alone decides which one the
        /// ribbon shows. Only the panel-source toggle button passes an id; all other buttons keep
        /// the default null.
        /// </summary>
        private static TButtonType CreateButton<TButtonType, TViewModel>(string text, ImageSource icon, Orientation orientation, RibbonItemSize size, RibbonToolTip toolTip, TViewModel vm, string id = null)
            where TButtonType : RibbonButton, new()
            where TViewModel : MenuItemVM, new()
        {
            var button = new TButtonType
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
                ToolTip = toolTip
            };
            return button;
        }

        private static RibbonPanel CreatePanel(string title)
        {
            // The panel only wraps this source, and items are added to the source, which is why
            // AddPanel and InsertPanel return it rather than the panel.
            var source = new RibbonPanelSource
            {
                Title = title
            };
            var panel = new RibbonPanel
            {
                Source = source
            };
            return panel;
        }

        /// <summary>
        /// Buttons in a panel source default to vertical orientation, while the row panel and split
        /// button overloads default to horizontal.
        /// </summary>
        public static void AddButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
            where TViewModel : MenuItemVM, new()
        {
            panelSource.Items.AddButton<TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
        }

        public static void AddButton<TViewModel>(this RibbonRowPanel panelSource, string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
            where TViewModel : MenuItemVM, new()
        {
            panelSource.Items.AddButton<TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
        }

        public static void AddToggleButton<TViewModel>(this RibbonRowPanel panelSource, string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
            where TViewModel : ToggleMenuItemVM, new()
        {
            // The view model is kept in a local so the checked-state binding below points at the
            // same instance as the bindings CreateButton sets up.
            var vm = new TViewModel();
            var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm);
            button.IsCheckedBinding = new Binding(nameof(ToggleMenuItemVM.IsChecked)) { Source = vm };
            panelSource.Items.Add(button);
        }

        /// <summary>
        /// A row break makes the items added after it start a new row in the row panel.
        /// </summary>
        public static void AddRowBreak(this RibbonRowPanel panelSource)
        {
            panelSource.Items.Add(new RibbonRowBreak());
        }

        public static RibbonButton AddButton<TViewModel>(this RibbonSplitButton splitButton, string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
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

        public static RibbonSplitButton AddSplitButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
            where TViewModel : MenuItemVM, new()
        {
            var button = CreateButton<RibbonSplitButton, TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
            // Turns off syncing the split button's current item with the item chosen last.
            button.IsSynchronizedWithCurrentItem = false;
            panelSource.Items.Add(button);
            return button;
        }

        /// <summary>
        /// Tabs are ordinary unless isContextual is passed as true.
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

        public static void AddToggleButton<TViewModel>(this RibbonPanelSource panelSource, string text, ImageSource icon, Orientation orientation = Orientation.Vertical, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null, string id = null)
            where TViewModel : ToggleMenuItemVM, new()
        {
            var vm = new TViewModel();
            var button = CreateButton<RibbonToggleButton, TViewModel>(text, icon, orientation, size, toolTip, vm, id);
            button.IsCheckedBinding = new Binding(nameof(ToggleMenuItemVM.IsChecked)) { Source = vm };
            panelSource.Items.Add(button);
        }

        public static RibbonTab GetVeldalinTab(this RibbonControl ribbon)
        {
            // Looks up the first id and falls back to "VeldalinTab"; returns null when neither tab
            // exists.
            return ribbon.FindTab("Veldalin.Vdc.Navisworks.PluginRibbon.PRCR.ID_CustomTab_1") ?? ribbon.FindTab("VeldalinTab");
        }

        public static void HidePanel(this RibbonControl ribbon, string title)
        {
            // The lookup and change go through UIManager.Dispatcher.SafeInvoke rather than running
            // directly on the calling thread, since ribbon objects belong to the UI.
            UIManager.Dispatcher.SafeInvoke(() =>
            {
                var tab = ribbon.GetVeldalinTab();

                if (tab != null)
                {
                    // Titles are compared with ==, so the match is exact and case-sensitive; with
                    // duplicate titles only the first panel is hidden, and a missing tab or panel
                    // leaves the ribbon unchanged.
                    var panel = tab.Panels.FirstOrDefault(x => x.Source.Title == title);

                    if (panel != null)
                    {
                        panel.IsVisible = false;
                    }
                }
            });
        }

        public static RibbonPanelSource InsertPanel(this RibbonTab tab, int index, string title)
        {
            var panel = CreatePanel(title);
            // The new panel takes the given index, and existing panels from that position onward
            // move one place later.
            tab.Panels.Insert(index, panel);
            return panel.Source;
        }

        public static RibbonButton InsertButton<TViewModel>(this RibbonSplitButton splitButton, int index, string text, ImageSource icon, Orientation orientation = Orientation.Horizontal, RibbonItemSize size = RibbonItemSize.Large, RibbonToolTip toolTip = null)
            where TViewModel : MenuItemVM, new()
        {
            var button = CreateButton<RibbonButton, TViewModel>(text, icon, orientation, size, toolTip, new TViewModel());
            splitButton.Items.Insert(index, button);
            return button;
        }

        /// <summary>
        /// Mirrors HidePanel, setting IsVisible back to true on the first panel with the given
        /// title.
        /// </summary>
        public static void ShowPanel(this RibbonControl ribbon, string title)
        {
            UIManager.Dispatcher.SafeInvoke(() =>
            {
                var tab = ribbon.GetVeldalinTab();

                if (tab != null)
                {
                    var panel = tab.Panels.FirstOrDefault(x => x.Source.Title == title);

                    if (panel != null)
                    {
                        panel.IsVisible = true;
                    }
                }
            });
        }
    }
}
