/*
 * Adds a Veldalin icon column to the Clash Detective results tree. On load, a throttled Idle
 * handler tries at most once every five seconds to find the results tab. Once the tab is found,
 * the plugin loads the linked clashes, watches for file-name changes, reads the tab's tree grid by
 * reflection and hooks grid events that rebuild the column; it then stops listening to Idle. Link
 * changes raised by the two issue view models also reread the links and rebuild the column, and
 * OnUnloading removes these subscriptions.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.Plugins;
using Autodesk.Navisworks.Clash;
using Autodesk.Navisworks.Gui;
using Veldalin.Plugins.Navisworks.ClashManager.ClashManager.IssueOptions;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;
using Serilog;
using Syncfusion.UI.Xaml.Grid;
using Syncfusion.UI.Xaml.TreeGrid;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    [Plugin("Veldalin.Plugins.Navisworks.Connections", "PRCR")]
    internal class ConnectionsPlugin : EventWatcherPlugin
    {
        /// <summary>
        /// Shared with every VeldalinIconConverter the column template creates, so clearing and
        /// refilling it in place updates what the icons read.
        /// </summary>
        private readonly ObservableCollection<LinkedClash> _linkedVeldalinClashes = new ObservableCollection<LinkedClash>();
        /// <summary>
        /// Built in the constructor; gives a node the Veldalin icon only when its clash GUID
        /// matches a linked clash.
        /// </summary>
        private readonly Syncfusion.Windows.Controls.Grid.GridTreeRequestNodeImageHandler _clashDetectiveLinkIconHandler;
        /// <summary>
        /// Set by GetClashTree through reflection and kept so OnUnloading can detach the grid event
        /// handlers.
        /// </summary>
        private SfTreeGrid _clashTree;
        /// <summary>
        /// Kept in a field so GetClashTree can remove it from Application.Idle after setup
        /// succeeds.
        /// </summary>
        private EventHandler<EventArgs> _throttledSetupEvent;

        public ConnectionsPlugin()
        {
            // The icon path is built from the row kind and the status name, so a matching image
            // resource must exist for each pair.
            _clashDetectiveLinkIconHandler = (sender, args) =>
            {
                var clash = args.Item as ClashIssueVM;
                // if this isn't provided, then there is no point in checking if we are connected via Veldalin
                if (clash is null || _linkedVeldalinClashes.FirstOrDefault(x => x.NavisGUID == clash.ApiItem.Guid.ToString()) == null) return;
                Uri absUri = null;

                if (clash is not null)
                {
                    var status = Enum.GetName(typeof(ClashResultStatus), clash.Status.Value);
                    // Example: an Active result whose parent is a ClashResultGroup gives type
                    // "result_grouped" and resolves to clash_result_grouped_Active_veldalin.png.
                    var type = clash.IsGroup? "group" : clash.ApiItem.Parent is ClashResultGroup? "result_grouped": "result";
                    absUri = new Uri($"pack://application:,,,/Veldalin.Plugins.Navisworks;component/ClashManager/Images/clash/clash_{type}_{status}_veldalin.png");
                    var bitmapImg = new BitmapImage();
                    bitmapImg.BeginInit();
                    bitmapImg.UriSource = absUri;
                    bitmapImg.EndInit();
                    // Freezing makes the bitmap immutable, so WPF can share it across threads and
                    // rows.
                    bitmapImg.Freeze();
                    args.NodeImage = bitmapImg;
                }
            };
        }
        
        public override void OnLoaded()
        {
            // Idle fires often, so the throttle keeps the lookup to at most one attempt per five
            // seconds until the results tab exists.
            _throttledSetupEvent = CreateThrottledEventHandler(GetClashTree, TimeSpan.FromSeconds(5));
            Application.Idle += _throttledSetupEvent;
            SyncIssuesViewModel.LinkedClashesChanged += RequeryLinkedClashes;
            IssueOptionsViewModel.LinkedClashesChanged += RequeryLinkedClashes;
        }

        private EventHandler<EventArgs> CreateThrottledEventHandler(EventHandler<EventArgs> handler, TimeSpan throttle)
        {
            // Each returned handler captures its own flag; the delayed continuation clears it on a
            // pool thread once the interval has passed.
            bool throttling = false;
            return (s, e) =>
            {
                if (throttling)
                {
                    return;
                }

                handler(s, e);
                throttling = true;
                Task.Delay(throttle).ContinueWith(a => throttling = false);
            };
        }

        private void RequeryLinkedClashes(object sender, EventArgs e)
        {
            // Unsaved documents have an empty file name; in that case the links are not read and
            // the column is left as it is.
            if (Application.ActiveDocument.FileName != string.Empty)
            {
                var db = new LinkedClashDb();
                // Cleared and refilled in place rather than replaced, because every converter
                // holds a reference to this same collection.
                _linkedVeldalinClashes.Clear();
                _linkedVeldalinClashes.AddRange(db.ReadAll().Select(x => x.Value));
                ReplaceVeldalinColumnWithTemplate();
            }
        }

        /// <summary>
        /// Rebuilds the column by removing the first column titled "Veldalin CI" and inserting a
        /// templated one at the same index. Example: if the old column sat at index 3, the new one
        /// goes to 3; if there was none, it goes to 1.
        /// </summary>
        private void ReplaceVeldalinColumnWithTemplate()
        {
            var tab = ClashDetective.GetResultsTabInstance();
            if (tab is null) return;
            // Takes the first SfTreeGrid in the tab's visual tree; if there is none, nothing
            // changes.
            var treegrid = tab.GetVisualChild<SfTreeGrid>().FirstOrDefault();
            if (treegrid is null) return;

            // get the column index that Navis has used for the Veldalin column
            var veldalinCol = treegrid.Columns.FirstOrDefault(col => col.HeaderText == "Veldalin CI");
            var index = 1; // mirrors Navis behavior
            if (veldalinCol is not null)
            {
                index = treegrid.Columns.IndexOf(veldalinCol);
                treegrid.Columns.Remove(veldalinCol);
            }

            //Set the template to the Issue Guid in Cell
            var template = new DataTemplate();
            FrameworkElementFactory gridControl = new FrameworkElementFactory(typeof(System.Windows.Controls.Image));
            var multiData = new MultiBinding();
            // Binding "." passes the whole row item to the converter, which checks it against the
            // shared linked-clash list.
            var b = new Binding(".");
            multiData.Bindings.Add(b);
            multiData.Converter = new VeldalinIconConverter() { LinkedClashes = _linkedVeldalinClashes };
            gridControl.SetBinding(System.Windows.Controls.Image.SourceProperty, multiData);
            template.VisualTree = gridControl;
            
            var col = new TreeGridTextColumn()
            {
                MappingName = "Veldalin",
                HeaderText = "Veldalin CI",
                AllowFiltering = false,
                AllowSorting = false,
                CellTemplate = template
            };
            treegrid.Columns.Insert(index, col);
        }

        private void GetClashTree(object sender, EventArgs nullEvent)
        {
            try
            {
                var tab = ClashDetective.GetResultsTabInstance();
                if (tab is null) return;

                //Subsribe listeners to update styling and fields
                RequeryLinkedClashes(null, null);
                // Removing before adding keeps a repeat call from subscribing the handler twice.
                Application.ActiveDocument.FileNameChanged -= RequeryLinkedClashes;
                Application.ActiveDocument.FileNameChanged += RequeryLinkedClashes;

                //Get a reference to the (private) SfTreeGrid 
                _clashTree = typeof(ResultsTab).GetField("DataGrid_Results", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tab) as SfTreeGrid;
                // The handlers are attached on Loaded and removed on Unloaded, so they don't pile
                // up as the grid is loaded again.
                _clashTree.Loaded += (s, e) =>
                {
                    ReplaceVeldalinColumnWithTemplate();
                    _clashTree.NodeCollapsed += ClashTree_RefreshVeldalinColumn;
                    _clashTree.NodeExpanded += ClashTree_RefreshVeldalinColumn;
                    _clashTree.SortColumnsChanged += ClashTree_RefreshVeldalinColumn;
                    _clashTree.FilterChanged += ClashTree_RefreshVeldalinColumn;
                };
                _clashTree.Unloaded += (s, e) =>
                {
                    _clashTree.NodeCollapsed -= ClashTree_RefreshVeldalinColumn;
                    _clashTree.NodeExpanded -= ClashTree_RefreshVeldalinColumn;
                    _clashTree.SortColumnsChanged -= ClashTree_RefreshVeldalinColumn;
                    _clashTree.FilterChanged -= ClashTree_RefreshVeldalinColumn;
                };
                // Reached only after a full setup, so polling stops from here on.
                Application.Idle -= _throttledSetupEvent;
            }
            catch (Exception error)
            {
                PluginHost.Log.Error(error, "Failed to apply RequestNodeImage handler");
                return;
            }
        }

        // NodeCollapsed and NodeExpanded event handlers sometimes remove column - use the sender or event to recreate the column as needed
        private void ClashTree_RefreshVeldalinColumn<T>(object sender, T e)
        {
            // The sender and arguments are ignored; every subscribed grid event leads to a full
            // rebuild of the column.
            ReplaceVeldalinColumnWithTemplate();
        }

        public override void OnUnloading()
        {
            SyncIssuesViewModel.LinkedClashesChanged -= RequeryLinkedClashes;
            IssueOptionsViewModel.LinkedClashesChanged -= RequeryLinkedClashes;
            
            // The file-name handler is removed only when a document is open, and the grid handlers
            // only when the grid was found.
            if (Application.ActiveDocument is not null) Application.ActiveDocument.FileNameChanged -= RequeryLinkedClashes;
            if (_clashDetectiveLinkIconHandler is not null && _clashTree is not null)
            {
                _clashTree.NodeCollapsed -= ClashTree_RefreshVeldalinColumn;
                _clashTree.NodeExpanded -= ClashTree_RefreshVeldalinColumn;
                _clashTree.SortColumnsChanged -= ClashTree_RefreshVeldalinColumn;
                _clashTree.FilterChanged -= ClashTree_RefreshVeldalinColumn;
            }
        }
    }
}
