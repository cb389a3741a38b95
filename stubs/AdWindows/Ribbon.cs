// Stand-in for Autodesk.Windows (AdWindows.dll, ships with Autodesk hosts; not served): the ribbon and application menu
// members the plug-ins call, as plain objects (collections, properties, events). Bindings are kept, not evaluated.
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace Autodesk.Windows
{
    public static class ComponentManager
    {
        /// <summary>
        /// This property is settable so the host can install its own ribbon, unlike AdWindows,
        /// where ComponentManager.Ribbon is read-only and set by the host application.
        /// </summary>
        public static RibbonControl Ribbon { get; set; }
        public static ApplicationMenu ApplicationMenu { get; set; }
        public static IntPtr ApplicationWindow { get; set; }
    }

    public class RibbonControl
    {
        private RibbonTab _activeTab;

        public Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;
        public RibbonTabCollection Tabs { get; } = new RibbonTabCollection();

        public RibbonTab ActiveTab
        {
            get => _activeTab;
            // This setter marks only the new tab active and never clears IsActive on the previous
            // tab. In AdWindows, only the current tab reports IsActive.
            set
            {
                _activeTab = value;
                value?.OnActivated();
            }
        }

        public RibbonTab FindTab(string id) => Tabs.FirstOrDefault(x => x.Id == id);

        /// <summary>Searches the panels of every tab (or only the active one) for an item with the id, nested items included.</summary>
        public RibbonItem FindItem(string id, bool searchActiveTabOnly)
        {
            var tabs = searchActiveTabOnly ? new[] { ActiveTab }.Where(x => x != null) : Tabs;
            return tabs.SelectMany(t => t.Panels).Select(p => RibbonItemCollection.Find(p.Source.Items, id)).FirstOrDefault(x => x != null);
        }
    }

    public class RibbonTabCollection : ObservableCollection<RibbonTab> { }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public bool IsContextualTab { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsActive { get; set; }
        public RibbonPanelCollection Panels { get; } = new RibbonPanelCollection();

        public event EventHandler Activated;

        internal void OnActivated()
        {
            IsActive = true;
            Activated?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RibbonPanelCollection : ObservableCollection<RibbonPanel> { }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
    }

    public class RibbonPanelSource
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public enum RibbonItemSize
    {
        Standard,
        Large,
    }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem>
    {
        internal static RibbonItem Find(System.Collections.Generic.IEnumerable<RibbonItem> items, string id)
        {
            foreach (var item in items)
            {
                if (item.Id == id)
                    return item;
                var nested = item switch
                {
                    RibbonRowPanel row => Find(row.Items, id),
                    RibbonListButton list => Find(list.Items, id),
                    RibbonMenuItem menu => Find(menu.Items, id),
                    _ => null,
                };
                if (nested != null)
                    return nested;
            }
            return null;
        }
    }

    public class RibbonItem
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Text { get; set; }
        public string Description { get; set; }
        public string AutomationName { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public Orientation Orientation { get; set; }
        public object ToolTip { get; set; }
        public bool IsToolTipEnabled { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public BindingBase IsVisibleBinding { get; set; }
        public BindingBase IsEnabledBinding { get; set; }
    }

    public class RibbonCommandItem : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
        public BindingBase CommandHandlerBinding { get; set; }
        public object CommandParameter { get; set; }
    }

    public class RibbonButton : RibbonCommandItem { }

    public class RibbonToggleButton : RibbonButton
    {
        public bool IsChecked { get; set; }
        public BindingBase IsCheckedBinding { get; set; }
    }

    public class RibbonListButton : RibbonButton
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonSplitButton : RibbonListButton
    {
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public class RibbonChecklistButton : RibbonListButton { }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonRowBreak : RibbonItem { }

    public class RibbonMenuItem : RibbonCommandItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class ApplicationMenuItem : RibbonMenuItem { }

    public class ApplicationMenu
    {
        public ApplicationMenuContent MenuContent { get; } = new ApplicationMenuContent();

        public event EventHandler Opening;

        public void Open() => Opening?.Invoke(this, EventArgs.Empty);
    }

    public class ApplicationMenuContent
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public RibbonItemCollection RecentDocuments { get; } = new RibbonItemCollection();
    }
}
