// Stand-in for Navisworks' GUI assemblies (Autodesk.Navisworks.Gui.*, Autodesk.Navisworks.OdViewDll; ship with Navisworks;
// not served): only the members the plug-in calls. Ribbon items are the AdWindows stand-in's plain objects.
using System;
using System.Collections.Generic;
using Autodesk.Navisworks.Api;
using Autodesk.Windows;

namespace Autodesk.Navisworks.Gui
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class GuiNamespace { }
}

namespace Autodesk.Navisworks.Gui.Common
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class GuiCommonNamespace { }
}

namespace Autodesk.Navisworks.Gui.Roamer
{
    public class MainWindow
    {
        private static readonly MainWindow Instance = new MainWindow();

        public List<object> StatusControls { get; } = new List<object>();

        public static MainWindow GetInstance() => Instance;

        public void AddWPFStatusControl(object control) => StatusControls.Add(control);
    }
}

namespace Autodesk.Navisworks.Gui.Roamer.AIRLook
{
    public class NWApplicationMenuItem : ApplicationMenuItem { }

    public class NWRibbonChecklistButton : RibbonChecklistButton { }

    public class NWDockWindow
    {
        public string Text { get; set; }
    }

    /// <summary>An entry of the View > Windows checklist for one dock pane; its AutomationName is the pane's plug-in name.</summary>
    public class NWRibbonDockWindowCommandItem : RibbonCommandItem
    {
        public NWDockWindow DockWindow { get; } = new NWDockWindow();
    }

    public class NWAppMenu
    {
        /// <summary>A recent-documents entry; RealFullName is the document's full path or URL.</summary>
        internal class MRUDocumentItem : ApplicationMenuItem
        {
            public string RealFullName { get; set; }
        }

        internal static RibbonItem CreateMRUDocumentItem(string fullName) =>
            new MRUDocumentItem { RealFullName = fullName, Text = System.IO.Path.GetFileName(fullName) };
    }
}

namespace Autodesk.Navisworks.Gui.Command
{
    public class MRUList
    {
        public static MRUList Instance { get; } = new MRUList();

        public List<string> Items { get; } = new List<string>();

        public void Add(string path)
        {
            Items.Remove(path);
            Items.Insert(0, path);
            ComponentManager.ApplicationMenu?.MenuContent.RecentDocuments.Insert(0, Gui.Roamer.AIRLook.NWAppMenu.CreateMRUDocumentItem(path));
        }

        public void Remove(string path) => Items.Remove(path);
    }
}

namespace Autodesk.Navisworks.OdViewDll
{
    public static class Bridge
    {
        public enum ECmdId
        {
            View_Refresh = 43557,
            File_Save = 57604,
        }

        public static bool ProgressVisible { get; private set; } = true;
        public static List<ECmdId> Commands { get; } = new List<ECmdId>();

        /// <summary>Runs a host command: File_Save saves the main document to its file; View_Refresh redraws.</summary>
        public static void DoCmd(ECmdId command)
        {
            Commands.Add(command);
            var document = Application.MainDocument;
            if (command == ECmdId.File_Save && document != null && System.IO.Path.IsPathRooted(document.FileName))
                document.TrySaveFile(document.FileName, document.FileVersion);
            else if (command == ECmdId.View_Refresh)
                document?.ActiveView.RequestDelayedRedraw(ViewRedrawRequests.All);
        }

        public static void HideProgress() => ProgressVisible = false;

        public static void ShowProgress() => ProgressVisible = true;
    }
}

namespace Autodesk.Navisworks.ComApi
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class ComApiNamespace { }
}

namespace Autodesk.Navisworks.Api.ComApi
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class ComApiBridgeNamespace { }
}

namespace Autodesk.Navisworks.Api.Interop.ComApi
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class InteropComApiNamespace { }
}

namespace Autodesk.Navisworks.Internal.ComApi
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class InternalComApiNamespace { }
}

namespace Autodesk.Navisworks.Api.Runtime
{
    /// <summary>Holds the namespace the plug-in imports; nothing in it is called.</summary>
    public static class RuntimeNamespace { }
}
