// Stand-in for the Navisworks host itself (not served): what the application does around plug-ins. A host program calls
// Start, LoadPluginAssembly, SetMainDocument, RaiseIdle and OpenDocument in the order Navisworks does them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Gui.Roamer.AIRLook;
using Autodesk.Windows;

namespace Autodesk.Navisworks.Api
{
    public static class NavisworksHost
    {
        /// <summary>Creates the host's ribbon (with the host items the plug-in looks up), application menu and an empty main document.</summary>
        public static void Start()
        {
            var ribbon = new RibbonControl();
            var home = new RibbonTab { Id = "ID_TabHome", Title = "Home" };
            var project = new RibbonPanelSource { Id = "ID_PanelProject", Title = "Project" };
            project.Items.Add(new RibbonSplitButton { Id = "RoamerGUI_FILE_APPEND", Text = "Append" });
            home.Panels.Add(new RibbonPanel { Source = project });
            var view = new RibbonTab { Id = "ID_TabView", Title = "View" };
            var workspace = new RibbonPanelSource { Id = "ID_PanelWorkspace", Title = "Workspace" };
            workspace.Items.Add(new NWRibbonChecklistButton { Id = "RoamerGUI_VIEW_WORKSPACE_WINDOWS", Text = "Windows" });
            view.Panels.Add(new RibbonPanel { Source = workspace });
            ribbon.Tabs.Add(home);
            ribbon.Tabs.Add(view);
            ribbon.Tabs.Add(new RibbonTab { Id = "ID_RibbonTab_SectioningTools", Title = "Sectioning Tools", IsContextualTab = true, IsVisible = false });
            ribbon.Tabs.Add(new RibbonTab { Id = "ID_RibbonTab_ItemTools", Title = "Item Tools", IsContextualTab = true, IsVisible = false });
            ComponentManager.Ribbon = ribbon;

            var menu = new ApplicationMenu();
            menu.MenuContent.Items.Add(new NWApplicationMenuItem { Id = "RoamerGUI_FILE_OPENMENU", Text = "Open" });
            menu.MenuContent.Items.Add(new NWApplicationMenuItem { Id = "RoamerGUI_ExportMenu", Text = "Export" });
            ComponentManager.ApplicationMenu = menu;

            LoadPluginAssembly(typeof(NavisworksHost).Assembly);
            Application.SetMainDocument(new Document());
        }

        /// <summary>
        /// Makes records for the assembly's plug-ins, lists its dock panes in View > Windows, and loads the kinds Navisworks
        /// creates at start-up (event watchers, render, input and file-protocol plug-ins). Returns the plug-ins loaded.
        /// </summary>
        public static IReadOnlyList<PluginRecord> LoadPluginAssembly(Assembly assembly)
        {
            var records = Application.Plugins.AddPluginAssembly(assembly);
            if (ComponentManager.Ribbon != null)
                ListDockPanes(records);

            var started = records.Where(r => r is EventWatcherPluginRecord || r is RenderPluginRecord || r is InputPluginRecord || r is FileProtocolPluginRecord).ToList();
            foreach (var record in started)
            {
                // Navisworks reports a plug-in that fails to load and carries on with the others.
                try
                {
                    record.LoadPlugin();
                }
                catch (Exception ex)
                {
                    LoadFailures[record.Id] = ex;
                }
            }
            return started.Where(r => r.IsLoaded && !LoadFailures.ContainsKey(r.Id)).ToList();
        }

        // Apart from the rest so that loading plug-ins does not need the (WPF) ribbon types when there is no ribbon.
        private static void ListDockPanes(IEnumerable<PluginRecord> records)
        {
            var windows = ComponentManager.Ribbon.FindItem("RoamerGUI_VIEW_WORKSPACE_WINDOWS", false) as NWRibbonChecklistButton;
            foreach (var pane in records.OfType<DockPanePluginRecord>())
                windows?.Items.Add(new NWRibbonDockWindowCommandItem { AutomationName = pane.Name, Text = pane.DisplayName });
        }

        /// <summary>The plug-ins that failed to load at start-up, by id, with what they threw.</summary>
        public static Dictionary<string, Exception> LoadFailures { get; } = new Dictionary<string, Exception>();

        public static void SetMainDocument(Document document) => Application.SetMainDocument(document);

        public static void RaiseIdle() => Application.RaiseIdle();

        /// <summary>Opens a file (path or URL) in the main document as File > Open does, and adds it to the recent files.</summary>
        public static bool OpenDocument(string fileName)
        {
            if (!Application.MainDocument.TryOpenFile(fileName))
                return false;
            Gui.Command.MRUList.Instance.Add(fileName);
            return true;
        }

        /// <summary>Sends a mouse click to the loaded input plug-ins, as a click in the view does; true when one handled it.</summary>
        public static bool Click(int x, int y, KeyModifiers modifiers = KeyModifiers.None)
        {
            var view = Application.ActiveDocument.ActiveView;
            var handled = false;
            foreach (var input in Application.Plugins.LoadedPlugins.OfType<InputPlugin>())
                handled |= input.MouseDown(view, modifiers, 1, x, y, 0) | input.MouseUp(view, modifiers, 1, x, y, 0);
            return handled;
        }

        /// <summary>A local path for a file name: the file itself, or a copy fetched by the file-protocol plug-in of its URI scheme.</summary>
        internal static bool TryGetLocalFile(string fileName, out string localPath)
        {
            localPath = null;
            if (File.Exists(fileName))
            {
                localPath = fileName;
                return true;
            }
            if (!Uri.TryCreate(fileName, UriKind.Absolute, out var uri) || uri.IsFile)
                return false;
            var protocol = Application.Plugins.LoadedPlugins.OfType<FileProtocolPlugin>()
                .FirstOrDefault(p => p.SupportedSchemes.Contains(uri.Scheme, StringComparer.OrdinalIgnoreCase));
            if (protocol == null || !protocol.GetFileInfo(uri, new FileMetadata()))
                return false;
            if (protocol.TryGetPhysicalPath(uri, out var physical) && File.Exists(physical))
            {
                localPath = physical;
                return true;
            }
            var folder = Path.Combine(Path.GetTempPath(), "navisworks-stand-in", "protocol");
            Directory.CreateDirectory(folder);
            var target = Path.Combine(folder, Guid.NewGuid().ToString("N") + Path.GetExtension(uri.AbsolutePath));
            using (var progress = Application.BeginProgress("Downloading", fileName))
            {
                try
                {
                    if (protocol.SupportsGetPut ? protocol.GetFile(uri, target, progress) : protocol.GetFileToCache(uri, progress, out target))
                        localPath = target;
                }
                finally
                {
                    Application.EndProgress();
                }
            }
            return localPath != null;
        }
    }
}
