// Stand-in for Autodesk.Revit.UI (RevitAPIUI.dll ships with Revit; not served): only the members the plug-in calls.
// One Revit session per process: the ribbon, the dockable panes and the theme are session-wide. Pane content (WPF) is
// never built; showing or hiding a pane raises DockableFrameVisibilityChanged.
// Host side (not in Revit's API): the UIControlledApplication and ExternalCommandData constructors,
// UIApplication.RaiseIdling, UIApplication.PostedCommands and the setter of UIApplication.ActiveAddInId.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    public interface IExternalCommandAvailability
    {
        bool IsCommandAvailable(UIApplication applicationData, CategorySet selectedCategories);
    }

    public class ExternalCommandData
    {
        public ExternalCommandData(UIApplication application) => Application = application;
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; } = new Dictionary<string, string>();
        public View View => Application.ActiveUIDocument?.ActiveView;
    }

    public class UIControlledApplication
    {
        private readonly UIApplication _application;

        public UIControlledApplication(UIApplication application)
        {
            _application = application;
            ControlledApplication = new ControlledApplication(application.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        /// <summary>The same event as UIApplication.Idling; the sender is the UIApplication.</summary>
        public event EventHandler<IdlingEventArgs> Idling
        {
            add => _application.Idling += value;
            remove => _application.Idling -= value;
        }

        /// <summary>Non-public in Revit; the plug-in calls it through reflection.</summary>
        internal UIApplication getUIApplication() => _application;
    }

    public class UIApplication
    {
        private readonly List<RevitCommandId> _postedCommands = new();

        public UIApplication(Application application)
        {
            Application = application;
            application.UIApplication = this;
            UIThemeManager.Changed += () => ThemeChanged?.Invoke(this, new ThemeChangedEventArgs());
        }

        public event EventHandler<IdlingEventArgs> Idling;
        public event EventHandler<ViewActivatingEventArgs> ViewActivating;
        public event EventHandler<ViewActivatedEventArgs> ViewActivated;
        public event EventHandler<DockableFrameVisibilityChangedEventArgs> DockableFrameVisibilityChanged;
        public event EventHandler<ThemeChangedEventArgs> ThemeChanged;

        public Application Application { get; }
        public UIDocument ActiveUIDocument { get; internal set; }
        /// <summary>
        /// Reads as an empty id until the host sets it; Revit sets the active add-in id itself
        /// while an add-in's code runs.
        /// </summary>
        public AddInId ActiveAddInId { get; set; } = new AddInId(Guid.Empty);

        /// <summary>Host side: commands posted so far, oldest first.</summary>
        public IReadOnlyList<RevitCommandId> PostedCommands => _postedCommands;

        /// <summary>Host side: Revit raises Idling when it has nothing else to do.</summary>
        public void RaiseIdling() => Idling?.Invoke(this, new IdlingEventArgs());

        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var document = Application.OpenDocumentFile(fileName);
            var uiDocument = new UIDocument(document);
            uiDocument.ActiveView = document.DefaultView;
            return uiDocument;
        }

        /// <summary>
        /// The id is only appended to PostedCommands and no command runs; Revit runs a posted
        /// command once control returns from the API call.
        /// </summary>
        public void PostCommand(RevitCommandId commandId) => _postedCommands.Add(commandId ?? throw new ArgumentNullException(nameof(commandId)));

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) => DockablePane.Register(this, id, title, provider);

        public DockablePane GetDockablePane(DockablePaneId id) =>
            DockablePane.PaneIsRegistered(id) ? new DockablePane(id) : throw new InvalidOperationException("The pane is not registered.");

        /// <summary>Returns the new tab (Revit returns nothing; the plug-in discards a value).</summary>
        public UIFramework.RvtRibbonTab CreateRibbonTab(string tabName) => Ribbon.CreateTab(tabName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => Ribbon.CreatePanel(tabName, panelName);

        public List<RibbonPanel> GetRibbonPanels(string tabName) => Ribbon.Panels(tabName).ToList();

        internal void RaiseViewActivating(ViewActivatingEventArgs e) => ViewActivating?.Invoke(this, e);
        internal void RaiseViewActivated(ViewActivatedEventArgs e) => ViewActivated?.Invoke(this, e);
        internal void RaiseDockableFrameVisibilityChanged(DockableFrameVisibilityChangedEventArgs e) => DockableFrameVisibilityChanged?.Invoke(this, e);
    }

    public class UIDocument
    {
        private readonly List<UIView> _views = new();
        private View _activeView;

        public UIDocument(Document document) => Document = document;

        public Document Document { get; }

        /// <summary>Activating a view raises ViewActivating and ViewActivated and makes this the active document.</summary>
        public View ActiveView
        {
            get => _activeView;
            set
            {
                if (value?.Document != Document) throw new ArgumentException("The view does not belong to this document.");
                if (Document.ActiveTransaction is not null) throw new InvalidOperationException("The active view cannot change while a transaction is open.");
                var application = Document.Application.UIApplication;
                var previous = application?.ActiveUIDocument?.ActiveView;
                application?.RaiseViewActivating(new ViewActivatingEventArgs(previous, value));
                if (_views.All(x => x.ViewId != value.Id)) _views.Add(new UIView(value));
                _activeView = Document.ActiveView = value;
                if (application is not null) application.ActiveUIDocument = this;
                application?.RaiseViewActivated(new ViewActivatedEventArgs(previous, value));
            }
        }

        /// <summary>
        /// A view stays listed from its first activation on, since nothing here closes a view; in
        /// Revit a view drops out of this list once its window is closed.
        /// </summary>
        public IList<UIView> GetOpenUIViews() => _views.ToList();

        /// <summary>Revit switches views once the API call returns; the stand-in switches at once.</summary>
        public void RequestViewChange(View view) => ActiveView = view;

        /// <summary>Nothing is drawn, so there is nothing to redraw.</summary>
        public void RefreshActiveView() { }

        /// <summary>The Save As dialog, answered with its default: the model's own path, or the temp folder for a new or cloud model.</summary>
        public void SaveAs() =>
            Document.SaveAs(string.IsNullOrEmpty(Document.PathName) || Document.IsModelInCloud ? Path.Combine(Path.GetTempPath(), Document.Title + ".rvt") : Document.PathName);
    }

    public class UIView
    {
        private readonly View _view;
        private XYZ[] _corners;

        internal UIView(View view) => _view = view;

        public ElementId ViewId => _view.Id;

        /// <summary>Until zoomed, the view shows 20 feet square around its origin.</summary>
        public XYZ[] GetZoomCorners() => _corners?.ToArray() ?? new[]
        {
            _view.Origin - _view.RightDirection * 10 - _view.UpDirection * 10,
            _view.Origin + _view.RightDirection * 10 + _view.UpDirection * 10,
        };

        /// <summary>
        /// The corners are kept exactly as passed and come back from GetZoomCorners unchanged;
        /// Revit fits the rectangle into the view window, so the corners it reports afterwards
        /// follow the window's proportions.
        /// </summary>
        public void ZoomAndCenterRectangle(XYZ viewCorner1, XYZ viewCorner2) => _corners = new[] { viewCorner1, viewCorner2 };
    }

    public class RevitCommandId
    {
        private RevitCommandId(string name) => Name = name;
        public string Name { get; }
        /// <summary>
        /// Any non-empty name gives an id here, whether or not Revit has such a command; Revit
        /// returns null for a name that is not a command.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) => string.IsNullOrEmpty(name) ? null : new RevitCommandId(name);
    }

    public enum UITheme { Light, Dark }

    public static class UIThemeManager
    {
        private static UITheme _currentTheme = UITheme.Light;

        internal static event Action Changed;

        /// <summary>Setting a new theme raises ThemeChanged on every UIApplication.</summary>
        public static UITheme CurrentTheme
        {
            get => _currentTheme;
            set
            {
                if (_currentTheme == value) return;
                _currentTheme = value;
                Changed?.Invoke();
            }
        }
    }

    #region Dockable panes

    public class DockablePaneId : GuidEnum
    {
        public DockablePaneId(Guid value) : base(value) { }
    }

    public enum DockPosition { Top = 56, Left, Right, Bottom, Floating, Tabbed }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Tabbed;
        public double MinimumWidth { get; set; }
        public double MinimumHeight { get; set; }
    }

    public interface IFrameworkElementCreator
    {
        System.Windows.FrameworkElement CreateFrameworkElement();
    }

    public class DockablePaneProviderData
    {
        public System.Windows.FrameworkElement FrameworkElement { get; set; }
        public IFrameworkElementCreator FrameworkElementCreator { get; set; }
        public DockablePaneState InitialState { get; set; } = new DockablePaneState();
        public bool VisibleByDefault { get; set; } = true;
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    public class DockablePane
    {
        private sealed class Registration
        {
            public UIApplication Application;
            public string Title;
            public DockablePaneProviderData Data;
            public bool Shown;
        }

        private static readonly Dictionary<Guid, Registration> Panes = new();

        internal DockablePane(DockablePaneId id) => Id = id;

        public DockablePaneId Id { get; }

        public static bool PaneIsRegistered(DockablePaneId id) => Panes.ContainsKey(id.Guid);

        /// <summary>A registered pane exists at once: the stand-in builds no pane window to wait for.</summary>
        public static bool PaneExists(DockablePaneId id) => PaneIsRegistered(id);

        /// <summary>Registering again replaces the earlier registration.</summary>
        internal static void Register(UIApplication application, DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            var data = new DockablePaneProviderData();
            provider.SetupDockablePane(data);
            Panes[id.Guid] = new Registration { Application = application, Title = title, Data = data, Shown = data.VisibleByDefault };
        }

        public string GetTitle() => Panes[Id.Guid].Title;
        public bool IsShown() => Panes[Id.Guid].Shown;
        public void Show() => SetShown(true);
        public void Hide() => SetShown(false);

        private void SetShown(bool shown)
        {
            var pane = Panes[Id.Guid];
            if (pane.Shown == shown) return;
            pane.Shown = shown;
            pane.Application.RaiseDockableFrameVisibilityChanged(new DockableFrameVisibilityChangedEventArgs(Id, shown));
        }
    }

    #endregion

    #region Ribbon

    public enum ContextualHelpType { Url = 1, ChmFile = 2, ContextId = 3 }

    public class ContextualHelp
    {
        public ContextualHelp(ContextualHelpType helpType, string helpPath) { HelpType = helpType; HelpPath = helpPath; }
        public ContextualHelpType HelpType { get; }
        public string HelpPath { get; }
    }

    public abstract class RibbonItemData
    {
        protected RibbonItemData(string name, string text) { Name = name; Text = text; }
        public string Name { get; }
        public string Text { get; set; }
        public string ToolTip { get; set; }
    }

    public abstract class ButtonData : RibbonItemData
    {
        private ContextualHelp _help;
        protected ButtonData(string name, string text) : base(name, text) { }
        public System.Windows.Media.ImageSource Image { get; set; }
        public System.Windows.Media.ImageSource LargeImage { get; set; }
        public void SetContextualHelp(ContextualHelp contextualHelp) => _help = contextualHelp;
        public ContextualHelp GetContextualHelp() => _help;
    }

    public class PushButtonData : ButtonData
    {
        public PushButtonData(string name, string text, string assemblyName, string className) : base(name, text)
        {
            AssemblyName = assemblyName;
            ClassName = className;
        }

        public string AssemblyName { get; set; }
        public string ClassName { get; set; }
    }

    public class PulldownButtonData : ButtonData
    {
        public PulldownButtonData(string name, string text) : base(name, text) { }
    }

    public class SplitButtonData : PulldownButtonData
    {
        public SplitButtonData(string name, string text) : base(name, text) { }
    }

    public abstract class RibbonItem
    {
        protected RibbonItem(RibbonItemData data)
        {
            Name = data.Name;
            ItemText = data.Text;
            ToolTip = data.ToolTip;
        }

        public string Name { get; }
        public string ItemText { get; set; }
        public string ToolTip { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;
    }

    public abstract class RibbonButton : RibbonItem
    {
        private readonly ButtonData _data;

        /// <summary>The images stay on the data, so a button is made without loading WPF.</summary>
        protected RibbonButton(ButtonData data) : base(data) => _data = data;

        public System.Windows.Media.ImageSource Image { get => _data.Image; set => _data.Image = value; }
        public System.Windows.Media.ImageSource LargeImage { get => _data.LargeImage; set => _data.LargeImage = value; }
        public ContextualHelp GetContextualHelp() => _data.GetContextualHelp();
    }

    public class PushButton : RibbonButton
    {
        internal PushButton(PushButtonData data) : base(data)
        {
            AssemblyName = data.AssemblyName;
            ClassName = data.ClassName;
        }

        public string AssemblyName { get; }
        public string ClassName { get; }
    }

    public class PulldownButton : RibbonButton
    {
        private readonly List<PushButton> _items = new();
        internal PulldownButton(PulldownButtonData data) : base(data) { }

        public IList<PushButton> GetItems() => _items.ToList();

        public PushButton AddPushButton(PushButtonData buttonData)
        {
            if (_items.Any(x => x.Name == buttonData.Name)) throw new ArgumentException("An item with this name already exists.", nameof(buttonData));
            var button = new PushButton(buttonData);
            _items.Add(button);
            return button;
        }
    }

    public class SplitButton : PulldownButton
    {
        internal SplitButton(SplitButtonData data) : base(data) { }
        public bool IsSynchronizedWithCurrentItem { get; set; } = true;
    }

    public class RibbonPanel
    {
        private readonly List<RibbonItem> _items = new();

        internal RibbonPanel(string name) => Name = name;

        /// <summary>Non-public in Revit; the plug-in uses it through reflection to wrap a built-in panel.</summary>
        private RibbonPanel(UIFramework.RvtRibbonPanel panel, string name) : this(name) => Title = panel.Source?.Title;

        public string Name { get; set; }
        public string Title { get; set; }
        public bool Visible { get; set; } = true;
        public bool Enabled { get; set; } = true;

        public IList<RibbonItem> GetItems() => _items.ToList();

        public RibbonItem AddItem(RibbonItemData itemData)
        {
            if (_items.Any(x => x.Name == itemData.Name)) throw new ArgumentException("An item with this name already exists in the panel.", nameof(itemData));
            // Only push, pulldown and split button data are built; Revit's AddItem also makes text
            // boxes, combo boxes and radio button groups from their data.
            RibbonItem item = itemData switch
            {
                PushButtonData push => new PushButton(push),
                SplitButtonData split => new SplitButton(split),
                PulldownButtonData pulldown => new PulldownButton(pulldown),
                _ => throw new ArgumentException("Unsupported item data.", nameof(itemData)),
            };
            _items.Add(item);
            return item;
        }
    }

    /// <summary>The session's add-in tabs and their panels, each tab also shown on UIFramework's ribbon control.</summary>
    internal static class Ribbon
    {
        private static readonly Dictionary<string, List<RibbonPanel>> Tabs = new();

        public static UIFramework.RvtRibbonTab CreateTab(string tabName)
        {
            if (string.IsNullOrEmpty(tabName) || Tabs.ContainsKey(tabName) || UIFramework.RevitRibbonControl.RibbonControl.Tabs.Any(x => x.Name == tabName))
                throw new ArgumentException("The tab name is empty or already in use.", nameof(tabName));
            // Nothing here limits how many add-in tabs are made; Revit refuses to create more than
            // 20 custom tabs in a session.
            Tabs[tabName] = new List<RibbonPanel>();
            var tab = new UIFramework.RvtRibbonTab { Id = tabName, Name = tabName, Title = tabName };
            UIFramework.RevitRibbonControl.RibbonControl.Tabs.Add(tab);
            return tab;
        }

        public static RibbonPanel CreatePanel(string tabName, string panelName)
        {
            if (Panels(tabName).Any(x => x.Name == panelName)) throw new ArgumentException("A panel with this name already exists.", nameof(panelName));
            var panel = new RibbonPanel(panelName) { Title = panelName };
            Tabs[tabName].Add(panel);
            return panel;
        }

        public static IEnumerable<RibbonPanel> Panels(string tabName) =>
            Tabs.TryGetValue(tabName, out var panels) ? panels : throw new ArgumentException("The tab does not exist.", nameof(tabName));
    }

    #endregion
}
