// Stand-in for Autodesk.Navisworks.Api.Plugins (Navisworks ships it; not served): plug-in base classes, attributes and
// plug-in records, only the members the plug-in calls. Records are made from the [Plugin] classes of an assembly;
// LoadPlugin creates the class by reflection as Navisworks does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Autodesk.Navisworks.Api.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginAttribute : Attribute
    {
        public PluginAttribute(string name, string developerId)
        {
            Name = name;
            DeveloperId = developerId;
        }

        public string Name { get; }
        public string DeveloperId { get; }
        public string DisplayName { get; set; }
        public string ToolTip { get; set; }
        public bool SupportsIsSelfEnabled { get; set; } = true;
        public string Options { get; set; }
    }

    public enum AddInLocation
    {
        None,
        AddIn,
        Help,
        Export,
        Import,
        ContextMenu,
        CurrentSelectionContextMenu,
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddInPluginAttribute : Attribute
    {
        public AddInPluginAttribute(AddInLocation location) => Location = location;

        public AddInLocation Location { get; }
        public string Icon { get; set; }
        public string LargeIcon { get; set; }
        public bool Shortcut { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DockPanePluginAttribute : Attribute
    {
        public DockPanePluginAttribute(int preferredWidth, int preferredHeight)
        {
            PreferredWidth = preferredWidth;
            PreferredHeight = preferredHeight;
        }

        public int PreferredWidth { get; }
        public int PreferredHeight { get; }
        public bool AutoScroll { get; set; }
        public bool FixedSize { get; set; }
        public int MinimumWidth { get; set; }
        public int MinimumHeight { get; set; }
    }

    public abstract class Plugin
    {
        public PluginRecord PluginRecord { get; internal set; }
        public string Id => PluginRecord?.Id;
        public string Name => PluginRecord?.Name;
        public string DeveloperId => PluginRecord?.DeveloperId;
        public string DisplayName => PluginRecord?.DisplayName;

        protected virtual void OnLoaded() { }
        protected virtual void OnUnloading() { }

        internal virtual void RaiseLoaded() => OnLoaded();
        internal virtual void RaiseUnloading() => OnUnloading();
    }

    public abstract class EventWatcherPlugin : Plugin
    {
        public new abstract void OnLoaded();
        public new abstract void OnUnloading();

        internal override void RaiseLoaded() => OnLoaded();
        internal override void RaiseUnloading() => OnUnloading();
    }

    public class CommandState
    {
        public CommandState() : this(true) { }
        public CommandState(bool isEnabled) => IsEnabled = isEnabled;

        public bool IsEnabled { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool IsChecked { get; set; }
    }

    public abstract class AddInPlugin : Plugin
    {
        public virtual CommandState CanExecute() => new CommandState(true);
        public abstract int Execute(params string[] parameters);
    }

    public abstract class CustomPlugin : Plugin
    {
        public virtual int Execute(params string[] parameters) => 0;
    }

    public abstract class RenderPlugin : Plugin
    {
        public virtual void Render(View view, Graphics graphics) { }
        public virtual void OverlayRender(View view, Graphics graphics) { }
    }

    public abstract class InputPlugin : Plugin
    {
        public virtual bool MouseDown(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset) => false;
        public virtual bool MouseUp(View view, KeyModifiers modifiers, ushort button, int x, int y, double timeOffset) => false;
        public virtual bool MouseMove(View view, KeyModifiers modifiers, int x, int y, double timeOffset) => false;
        public virtual bool MouseDrag(View view, KeyModifiers modifiers, int x, int y, double timeOffset) => false;
        public virtual bool KeyDown(View view, KeyModifiers modifier, ushort key, double timeOffset) => false;
        public virtual bool KeyUp(View view, KeyModifiers modifier, ushort key, double timeOffset) => false;
        public virtual Cursor GetCursor(View view, KeyModifiers modifier) => Cursor.Default;
    }

    public abstract class DockPanePlugin : Plugin
    {
        private bool _visible;
        private System.Windows.Forms.Control _pane;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                    return;
                _visible = value;
                // The pane is created the first time Visible turns true and is kept when hidden.
                // This stub never calls DestroyControlPane, unlike Navisworks, which calls it when
                // the pane is torn down.
                if (value && _pane == null)
                    _pane = CreateControlPane();
                OnVisibleChanged();
            }
        }

        public abstract System.Windows.Forms.Control CreateControlPane();
        public abstract void DestroyControlPane(System.Windows.Forms.Control pane);
        public virtual void OnVisibleChanged() { }

        public void ActivatePane() => Visible = true;
    }

    public class FileMetadata
    {
        public DateTime ModificationTime { get; set; }
        public string RevisionId { get; set; }
        public ulong Size { get; set; }
    }

    public enum FileProtocolOpenMode
    {
        Read,
        Write,
    }

    public abstract class FileProtocolHandle : IDisposable
    {
        public virtual void Dispose() { }
    }

    public abstract class FileProtocolPlugin : Plugin
    {
        public abstract IEnumerable<string> SupportedSchemes { get; }
        public virtual bool IsRemote => false;
        public virtual bool SupportsGetPut => false;
        public virtual bool SupportsOwnCache => false;
        public virtual bool SupportsDirectOpen => false;

        public virtual bool GetFileInfo(Uri uri, FileMetadata info) => false;
        public virtual bool GetFile(Uri uri, string localPath, Progress progress) => false;
        public virtual bool PutFile(string localPath, Uri uri, Progress progress) => false;
        public virtual bool GetFileToCache(Uri uri, Progress progress, out string cachePath) { cachePath = null; return false; }
        public virtual FileProtocolHandle OpenFile(Uri uri, FileProtocolOpenMode mode) => null;
        public virtual bool TryGetDisplayName(Uri uri, out string displayName) { displayName = null; return false; }
        public virtual bool TryGetVerboseDisplayName(Uri uri, out string displayName) { displayName = null; return false; }
        public virtual bool TryGetMRUPath(Uri logicalUri, out string mruPath) { mruPath = null; return false; }
        public virtual bool TryGetPhysicalPath(Uri logicalUri, out string physicalPath) { physicalPath = null; return false; }
        public virtual bool TryResolveRelative(string resolvedParent, string relativeChild, out string resolvedChild) { resolvedChild = null; return false; }
        public virtual bool TryResolveAbsolute(string originalParent, string originalChild, string resolvedParent, out string resolvedChild) { resolvedChild = null; return false; }
    }

    public class PluginRecord
    {
        internal PluginRecord(Type type, PluginAttribute attribute)
        {
            PluginType = type;
            Name = attribute.Name;
            DeveloperId = attribute.DeveloperId;
            DisplayName = attribute.DisplayName ?? attribute.Name;
        }

        /// <summary>Navisworks forms the id as "name.developerId".</summary>
        public string Id => $"{Name}.{DeveloperId}";
        public string Name { get; }
        public string DeveloperId { get; }
        public string DisplayName { get; }
        public bool IsEnabled { get; set; } = true;
        public bool IsLoaded => LoadedPlugin != null;
        public Plugin LoadedPlugin { get; private set; }
        public Type PluginType { get; }

        public void LoadPlugin()
        {
            if (LoadedPlugin != null || !IsEnabled)
                return;
            var plugin = (Plugin)Activator.CreateInstance(PluginType, nonPublic: true);
            plugin.PluginRecord = this;
            LoadedPlugin = plugin;
            plugin.RaiseLoaded();
        }

        public void UnloadPlugin()
        {
            LoadedPlugin?.RaiseUnloading();
            LoadedPlugin = null;
        }

        internal static PluginRecord Create(Type type, PluginAttribute attribute)
        {
            if (typeof(AddInPlugin).IsAssignableFrom(type)) return new AddInPluginRecord(type, attribute);
            if (typeof(DockPanePlugin).IsAssignableFrom(type)) return new DockPanePluginRecord(type, attribute);
            if (typeof(RenderPlugin).IsAssignableFrom(type)) return new RenderPluginRecord(type, attribute);
            if (typeof(InputPlugin).IsAssignableFrom(type)) return new InputPluginRecord(type, attribute);
            if (typeof(EventWatcherPlugin).IsAssignableFrom(type)) return new EventWatcherPluginRecord(type, attribute);
            if (typeof(FileProtocolPlugin).IsAssignableFrom(type)) return new FileProtocolPluginRecord(type, attribute);
            return new CustomPluginRecord(type, attribute);
        }
    }

    public class AddInPluginRecord : PluginRecord { internal AddInPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class DockPanePluginRecord : PluginRecord { internal DockPanePluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class RenderPluginRecord : PluginRecord { internal RenderPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class InputPluginRecord : PluginRecord { internal InputPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class EventWatcherPluginRecord : PluginRecord { internal EventWatcherPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class FileProtocolPluginRecord : PluginRecord { internal FileProtocolPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }
    public class CustomPluginRecord : PluginRecord { internal CustomPluginRecord(Type t, PluginAttribute a) : base(t, a) { } }

    public class ApplicationPlugins
    {
        private readonly List<PluginRecord> _records = new List<PluginRecord>();

        public IReadOnlyList<PluginRecord> PluginRecords => _records;
        public IEnumerable<Plugin> LoadedPlugins => _records.Where(r => r.LoadedPlugin != null).Select(r => r.LoadedPlugin).ToList();

        public PluginRecord FindPlugin(string pluginId) => _records.FirstOrDefault(r => r.Id == pluginId);

        /// <summary>Makes a record for every [Plugin] class of the assembly (what Navisworks does for each plug-in folder).</summary>
        public IReadOnlyList<PluginRecord> AddPluginAssembly(Assembly assembly)
        {
            var added = new List<PluginRecord>();
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // Types that need an assembly the machine lacks don't load (null here, in the order of the assembly's type
                // table from its second row); found by their token, they are left out by IsPlugin, which names the plug-ins.
                types = ex.Types.Select((t, i) => t ?? assembly.ManifestModule.ResolveType(0x02000002 + i)).ToArray();
            }
            foreach (var type in types.Where(t => !t.IsAbstract && IsPlugin(t)))
            {
                var attribute = type.GetCustomAttribute<PluginAttribute>();
                if (attribute == null || FindPlugin($"{attribute.Name}.{attribute.DeveloperId}") != null)
                    continue;
                var record = PluginRecord.Create(type, attribute);
                _records.Add(record);
                added.Add(record);
            }
            return added;
        }

        /// <summary>The [Plugin] classes that got no record because their type does not load here, with why.</summary>
        public Dictionary<Type, TypeLoadException> TypesNotLoaded { get; } = new Dictionary<Type, TypeLoadException>();

        private bool IsPlugin(Type type)
        {
            try
            {
                return typeof(Plugin).IsAssignableFrom(type);
            }
            catch (TypeLoadException ex)
            {
                if (type.GetCustomAttribute<PluginAttribute>() != null)
                    TypesNotLoaded[type] = ex;
                return false;
            }
        }

        /// <summary>Runs an add-in plug-in's command as its ribbon or context-menu entry does.</summary>
        public int ExecuteAddInPlugin(string pluginId, params string[] parameters)
        {
            var record = FindPlugin(pluginId) as AddInPluginRecord;
            record?.LoadPlugin();
            var plugin = record?.LoadedPlugin as AddInPlugin;
            return plugin != null && plugin.CanExecute().IsEnabled ? plugin.Execute(parameters) : -1;
        }
    }
}
