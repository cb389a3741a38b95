// Stand-in for the Syncfusion WPF grid and tree grid (Syncfusion.SfGrid.WPF, paid licence; not served): only the members
// the plug-ins call. The tree grid is a plain WPF Control holding its columns; it raises its events when told to.
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Syncfusion.UI.Xaml.Grid;

namespace Syncfusion.UI.Xaml.Grid
{
    public abstract class GridColumnBase
    {
        public string MappingName { get; set; }
        public string HeaderText { get; set; }
        public bool AllowFiltering { get; set; }
        public bool AllowSorting { get; set; }
        public DataTemplate CellTemplate { get; set; }
        public double Width { get; set; } = double.NaN;
    }
}

namespace Syncfusion.UI.Xaml.TreeGrid
{
    public abstract class TreeGridColumn : GridColumnBase { }

    public class TreeGridTextColumn : TreeGridColumn { }

    public class TreeGridColumns : ObservableCollection<TreeGridColumn> { }

    /// <summary>
    /// These event arguments carry nothing; Syncfusion's node expand and collapse arguments also
    /// give the node that changed.
    /// </summary>
    public class NodeCollapsedEventArgs : EventArgs { }

    public class NodeExpandedEventArgs : EventArgs { }

    public class GridSortColumnsChangedEventArgs : EventArgs { }

    public class TreeGridFilterChangedEventArgs : EventArgs { }

    public class SfTreeGrid : Control
    {
        public TreeGridColumns Columns { get; } = new TreeGridColumns();

        public event EventHandler<NodeCollapsedEventArgs> NodeCollapsed;
        public event EventHandler<NodeExpandedEventArgs> NodeExpanded;
        public event EventHandler<GridSortColumnsChangedEventArgs> SortColumnsChanged;
        public event EventHandler<TreeGridFilterChangedEventArgs> FilterChanged;

        public void RaiseNodeCollapsed() => NodeCollapsed?.Invoke(this, new NodeCollapsedEventArgs());
        public void RaiseNodeExpanded() => NodeExpanded?.Invoke(this, new NodeExpandedEventArgs());
        public void RaiseSortColumnsChanged() => SortColumnsChanged?.Invoke(this, new GridSortColumnsChangedEventArgs());
        public void RaiseFilterChanged() => FilterChanged?.Invoke(this, new TreeGridFilterChangedEventArgs());
    }
}

namespace Syncfusion.Windows.Controls.Grid
{
    public delegate void GridTreeRequestNodeImageHandler(object sender, GridTreeRequestNodeImageEventArgs args);

    public class GridTreeRequestNodeImageEventArgs : EventArgs
    {
        public GridTreeRequestNodeImageEventArgs(object item) => Item = item;

        public object Item { get; }
        public ImageSource NodeImage { get; set; }
    }
}
