// Stand-in for Autodesk.AutoCAD.Windows (palettes) and Autodesk.AutoCAD.StatusBar (AcMgd/AcWindows ship with AutoCAD;
// not served): only the members the plug-in calls. A palette set keeps its settings and named visuals; the status bar
// keeps its panes. StatusBarService is reached by the plug-in through reflection.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;

namespace Autodesk.AutoCAD.Windows
{
    [Flags]
    public enum DockSides { None = 0, Top = 0x1000, Left = 0x2000, Right = 0x4000, Bottom = 0x8000 }

    [Flags]
    public enum PaletteSetStyles { ShowPropertiesMenu = 0x2, ShowAutoHideButton = 0x4, ShowCloseButton = 0x8, NameEditable = 0x10, Snappable = 0x20, ShowTabForSingle = 0x40, UsePaletteNameAsTitleForSingle = 0x80 }

    public class Palette
    {
        internal Palette(string name, System.Windows.Media.Visual visual) { Name = name; Visual = visual; }
        public string Name { get; }
        internal System.Windows.Media.Visual Visual { get; }
    }

    public class PaletteSet
    {
        private readonly List<Palette> _palettes = new();
        private bool _visible;

        public PaletteSet(string name) => Name = name;

        public event EventHandler StateChanged;

        public string Name { get; set; }
        public Size Size { get; set; }
        public DockSides DockEnabled { get; set; }
        public PaletteSetStyles Style { get; set; }
        public bool KeepFocus { get; set; }
        public int Count => _palettes.Count;
        public Palette this[int index] => _palettes[index];

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                StateChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public Palette AddVisual(string name, System.Windows.Media.Visual control)
        {
            var palette = new Palette(name, control);
            _palettes.Add(palette);
            return palette;
        }
    }
}

namespace Autodesk.AutoCAD.StatusBar
{
    public abstract class Pane
    {
        public bool Visible { get; set; } = true;
    }

    /// <summary>A pane whose content is a DataTemplate the status bar builds its control from.</summary>
    public class CustomPane : Pane
    {
        public object Content { get; set; }
    }

    public class PaneCollection : Collection<Pane> { }

    public class StatusBar
    {
        internal StatusBar() { }
        public PaneCollection Panes { get; } = new PaneCollection();
    }

    public static class StatusBarService
    {
        public static StatusBar StatusBar { get; } = new StatusBar();
    }
}
