// Stand-in for UIFramework (Revit's internal UI assembly, ships with Revit; not served): only the pieces the plug-in
// reaches. The ribbon control holds Revit's built-in Insert tab with its Link panel ("link_shr") and the add-in tabs.
// Host side: MainWindow.Content, which the host sets to the window's layout.
using System.Collections.Generic;
using System.Windows.Threading;

namespace UIFramework
{
    public class MainWindow
    {
        private static MainWindow _mainWindow;

        private MainWindow() { }

        public Dispatcher Dispatcher { get; } = Dispatcher.CurrentDispatcher;
        public object Content { get; set; }

        public static MainWindow getMainWnd() => _mainWindow ??= new MainWindow();
    }

    public class RvtRibbonTab
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public List<RvtRibbonPanel> Panels { get; } = new();
    }

    public class RvtRibbonPanel
    {
        public RvtRibbonPanelSource Source { get; set; }
    }

    public class RvtRibbonPanelSource
    {
        public string Id { get; set; }
        public string Title { get; set; }
    }

    public class RevitRibbonControl
    {
        private static RevitRibbonControl _ribbonControl;

        public static RevitRibbonControl RibbonControl => _ribbonControl ??= Create();

        private static RevitRibbonControl Create()
        {
            var insert = new RvtRibbonTab { Id = "Insert", Name = "Insert", Title = "Insert" };
            insert.Panels.Add(new RvtRibbonPanel { Source = new RvtRibbonPanelSource { Id = "link_shr", Title = "Link" } });
            var control = new RevitRibbonControl();
            control.Tabs.Add(insert);
            return control;
        }

        public List<RvtRibbonTab> Tabs { get; } = new();
    }
}
