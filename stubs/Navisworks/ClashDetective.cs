// Stand-in for the Clash Detective plug-in's internals (Autodesk.Navisworks.Clash, ships with Navisworks; not served),
// the Unity container it exposes (Microsoft.Practices.Unity as Navisworks ships it) and Prism regions: only the members
// the plug-in calls. The pane's view models work on the active document's clash tests.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Interop;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Gui.Common.VM;
using Microsoft.Practices.Prism.Regions;
using Microsoft.Practices.Unity;

namespace Microsoft.Practices.Unity
{
    public interface IUnityContainer
    {
        IUnityContainer RegisterInstance(Type type, object instance);
        object Resolve(Type type);
    }

    public class UnityContainer : IUnityContainer
    {
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public IUnityContainer RegisterInstance(Type type, object instance)
        {
            _instances[type] = instance;
            return this;
        }

        /// <summary>
        /// Any type that has not been registered throws InvalidOperationException in this stub.
        /// Unity differs: it builds an unregistered concrete class through its constructor, and it
        /// throws ResolutionFailedException when it cannot resolve a type, such as an unregistered
        /// interface.
        /// </summary>
        public object Resolve(Type type) => _instances.TryGetValue(type, out var instance)
            ? instance
            : throw new InvalidOperationException($"The type {type} has not been registered.");
    }

    public static class UnityContainerExtensions
    {
        public static T Resolve<T>(this IUnityContainer container) => (T)container.Resolve(typeof(T));

        public static IUnityContainer RegisterInstance<T>(this IUnityContainer container, T instance) => container.RegisterInstance(typeof(T), instance);
    }
}

namespace Microsoft.Practices.Prism.Regions
{
    public interface IRegion
    {
        string Name { get; }
        IEnumerable<object> Views { get; }
    }

    public class Region : IRegion
    {
        public Region(string name) => Name = name;

        public string Name { get; }
        public List<object> ViewList { get; } = new List<object>();
        public IEnumerable<object> Views => ViewList;
    }

    public class RegionManager
    {
        public List<IRegion> Regions { get; } = new List<IRegion>();
    }
}

namespace Autodesk.Navisworks.Gui.Common.VM
{
    /// <summary>The rows selected in a Clash Detective grid.</summary>
    public class GridTreeSelectionCollection : ObservableCollection<object> { }
}

namespace Autodesk.Navisworks.Clash
{
    /// <summary>The Clash Detective dock pane; its view models come from the Unity container once the pane has been activated.</summary>
    [Plugin("ClashDockPane", "Navisworks", DisplayName = "Clash Detective")]
    [DockPanePlugin(400, 600)]
    public class ClashDockPane : DockPanePlugin
    {
        private static IUnityContainer _container;

        public static T Resolve<T>() => _container == null
            ? throw new InvalidOperationException("Clash Detective has not been activated.")
            : _container.Resolve<T>();

        public override System.Windows.Forms.Control CreateControlPane() => null;

        public override void DestroyControlPane(System.Windows.Forms.Control pane) { }

        public override void OnVisibleChanged()
        {
            if (Visible)
                Activate();
        }

        private static void Activate()
        {
            if (_container != null)
                return;
            var ui = new UIService();
            var service = new ClashService();
            var results = new ResultsTabVM(ui);
            var display = new DisplayOptionsVM();
            var regions = new RegionManager();
            _container = new UnityContainer()
                .RegisterInstance(ui)
                .RegisterInstance(service)
                .RegisterInstance(results)
                .RegisterInstance(display)
                .RegisterInstance(new TestsVM(service, ui))
                .RegisterInstance(new ReportTabVM())
                .RegisterInstance(new ClashWindowVM(regions));
            // The views are WPF controls: where WPF can't load (Mono) the pane has its view models only.
            try
            {
                AddViews(regions, results, display);
            }
            catch (TypeLoadException)
            {
            }
        }

        private static void AddViews(RegionManager regions, ResultsTabVM results, DisplayOptionsVM display)
        {
            var tabs = new Region("ClashTabs");
            tabs.ViewList.Add(new ResultsTab { DataContext = results });
            var options = new Region("DisplayOptions");
            options.ViewList.Add(new DisplayOptionsView { DataContext = display });
            regions.Regions.Add(tabs);
            regions.Regions.Add(options);
        }
    }

    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            Raise(name);
        }

        protected void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

    public class ClashWindowVM : ViewModelBase
    {
        private readonly RegionManager m_region_manager;
        private Type _activeTab;

        internal ClashWindowVM(RegionManager regionManager) => m_region_manager = regionManager;

        public Type ActiveTab => _activeTab;

        private void SetActiveTab(Type tab) => _activeTab = tab;
    }

    public class ResultsTab : System.Windows.Controls.UserControl
    {
        private readonly Syncfusion.UI.Xaml.TreeGrid.SfTreeGrid DataGrid_Results = new Syncfusion.UI.Xaml.TreeGrid.SfTreeGrid();

        public ResultsTab() => Content = DataGrid_Results;
    }

    public class DisplayOptionsView : System.Windows.Controls.UserControl { }

    public enum ViewpointModes
    {
        Automatic,
        InteractiveNavisworks,
        SavedViewpoint,
    }

    public class DisplayOptionsVM : ViewModelBase
    {
        private bool _dim = true, _hide, _highlightAll;
        private ViewpointModes _mode = ViewpointModes.Automatic;

        public bool IsolationDimOther { get => _dim; set => Set(ref _dim, value); }
        public bool IsolationHideOther { get => _hide; set => Set(ref _hide, value); }
        public bool HighlightAll { get => _highlightAll; set => Set(ref _highlightAll, value); }
        public ViewpointModes ViewpointMode { get => _mode; set => Set(ref _mode, value); }
    }

    /// <summary>A row of the results grid: a clash result or a group.</summary>
    public class ClashIssueVM : ViewModelBase
    {
        public ClashIssueVM(SavedItem apiItem) => ApiItem = apiItem;

        public SavedItem ApiItem { get; }
        public bool IsGroup => ApiItem is ClashResultGroup;
        public ClashResultStatus? Status => (ApiItem as IClashResult)?.Status;
    }

    public class UIService : ViewModelBase
    {
        private TestVM _currentTest;

        public string CurrentUsername { get; set; } = Environment.UserName;
        public TestVM CurrentTest { get => _currentTest; set => Set(ref _currentTest, value); }
    }

    public class ResultsTabVM : ViewModelBase
    {
        private bool _isActive;

        internal ResultsTabVM(UIService ui)
        {
            UIService = ui;
            SelectedItems.CollectionChanged += (_, _) => OnSelectionChanged();
        }

        public UIService UIService { get; }
        public GridTreeSelectionCollection SelectedItems { get; } = new GridTreeSelectionCollection();
        public bool HasSelectionWithAtleastOneIssue => SelectedItems.OfType<ClashIssueVM>().Any();
        public bool IsActive { get => _isActive; set => Set(ref _isActive, value); }

        /// <summary>Selects the rows of these results, as a click in the grid does.</summary>
        public void Select(IEnumerable<SavedItem> items)
        {
            SelectedItems.Clear();
            foreach (var item in items)
                SelectedItems.Add(new ClashIssueVM(item));
        }

        private void OnSelectionChanged()
        {
            Raise(nameof(SelectedItems));
            Raise(nameof(HasSelectionWithAtleastOneIssue));
            Raise("SelectionHasChildren");
        }
    }

    public class TestVM
    {
        internal TestVM(ClashTest test) => Test = test;

        public ClashTest Test { get; }
    }

    public class TestsCollection
    {
        public TestVM FindTestVmFromTest(ClashTest test) => test == null ? null : new TestVM(test);
    }

    public class ClashService
    {
        public TestsCollection Tests { get; } = new TestsCollection();

        public SavedItem ResolveGuid(Guid guid) => Application.ActiveDocument.GetClash().TestsData.AllItems.FirstOrDefault(x => x.Guid == guid);

        public void TestsEditResultStatus(IClashResult result, ClashResultStatus status, string user) =>
            Application.ActiveDocument.GetClash().TestsData.TestsEditResultStatus(result, status, user);

        /// <summary>Jumps to the current result's saved viewpoint; false when it keeps none.</summary>
        public bool LoadCurrentResultView()
        {
            var viewpoint = LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance()).Current?.StoredViewpoint;
            if (viewpoint != null)
                Application.ActiveDocument.ActiveView.CopyViewpointFrom(viewpoint, ViewChange.JumpTo);
            return viewpoint != null;
        }

        public void FocusOnCurrentClash()
        {
            if (LcClCurrentIssue.GetInstance(LcOpState.GetActiveInstance()).Current is IClashResult result)
            {
                var view = Application.ActiveDocument.ActiveView;
                var vp = view.CreateViewpointCopy();
                var c = result.Center;
                vp.Position = new Point3D(c.X, c.Y, c.Z + 10);
                view.CopyViewpointFrom(vp, ViewChange.JumpTo);
            }
        }
    }

    public class TestsVM
    {
        internal TestsVM(ClashService service, UIService ui) => Service = service;

        public ClashService Service { get; }
        public TestVM CurrentTest
        {
            get => ClashDockPane.Resolve<UIService>().CurrentTest;
            set => ClashDockPane.Resolve<UIService>().CurrentTest = value;
        }
    }

    public class ReportFormatter
    {
        public ReportFormatter(string userName) => UserName = userName;

        public string UserName { get; }
    }

    public class StatusFlag
    {
        public StatusFlag(ClashResultStatus status) => Status = status;

        public ClashResultStatus Status { get; }
        public bool IsChecked { get; set; }
    }

    public class ReportTabVM
    {
        public ReportTabVM()
        {
            ReportFormatters = new[] { "HTML", "HTML (Tabular)", "XML", "Text", "As viewpoints" }.Select(x => new ReportFormatter(x)).ToList();
            CurrentReportFormatter = ReportFormatters[0];
            StatusFlags = Enum.GetValues(typeof(ClashResultStatus)).Cast<ClashResultStatus>().Select(x => new StatusFlag(x)).ToList();
        }

        public List<ReportFormatter> ReportFormatters { get; }
        public ReportFormatter CurrentReportFormatter { get; set; }
        public List<StatusFlag> StatusFlags { get; }
        public bool RespectFilters { get; set; } = true;
    }

    public class ClashGUIProxy { }

    public abstract class QuickFilter
    {
        public string DisplayString => GetFilterDisplayString();

        public bool IsFilteredOut(IClashResult result) => IsFilteredOutImpl(result);

        protected abstract string GetFilterDisplayString();
        protected abstract bool IsFilteredOutImpl(IClashResult result);
    }
}
