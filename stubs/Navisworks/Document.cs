// Stand-in for Autodesk.Navisworks.Api (Navisworks ships it; not served): the document and its model tree, selection,
// saved items, viewpoints and views, only the members the plug-in calls. A document is kept in memory; it is read from and
// written to the stand-in's plain JSON file (see DocumentFile.cs).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Navisworks.Api.DocumentParts;

namespace Autodesk.Navisworks.Api
{
    public enum DocumentFileVersion
    {
        Current,
    }

    public class Document : IDisposable
    {
        private string _fileName = string.Empty;
        private int _disableUndo;

        public Document()
        {
            Models = new DocumentModels(this);
            CurrentSelection = new DocumentCurrentSelection();
            CurrentViewpoint = new DocumentCurrentViewpoint(this);
            SelectionSets = new DocumentSelectionSets();
            SavedViewpoints = new DocumentSavedViewpoints();
            Grids = new DocumentGrids();
            Database = new DocumentDatabase();
            DocumentInfo = new DocumentDocumentInfo();
            State = new DocumentState(this);
            ActiveView = new View(this);
            Clash = new DocumentClash(this);
        }

        public string FileName
        {
            get => _fileName;
            internal set
            {
                if (_fileName == value)
                    return;
                _fileName = value ?? string.Empty;
                FileNameChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public string Title => Path.GetFileName(FileName);
        public string SuggestedFileName => string.IsNullOrEmpty(FileName) ? "Untitled.nwf" : Path.GetFileName(FileName);
        public DocumentFileVersion FileVersion => DocumentFileVersion.Current;
        public Units Units { get; set; } = Units.Meters;
        public Color Background { get; private set; }

        public void SetPlainBackground(Color color) => Background = color;
        public bool IsClear => Models.Count == 0 && string.IsNullOrEmpty(FileName);
        public DocumentModels Models { get; }
        public DocumentCurrentSelection CurrentSelection { get; }
        public DocumentCurrentViewpoint CurrentViewpoint { get; }
        public DocumentSelectionSets SelectionSets { get; }
        public DocumentSavedViewpoints SavedViewpoints { get; }
        public DocumentGrids Grids { get; }
        public DocumentDatabase Database { get; }
        public DocumentDocumentInfo DocumentInfo { get; }
        public DocumentState State { get; }
        public View ActiveView { get; }
        public Viewpoint HomeView { get; set; } = new Viewpoint();
        public bool IsUndoDisabled => _disableUndo > 0;
        public List<string> TransactionLog { get; } = new List<string>();
        internal DocumentClash Clash { get; }

        public event EventHandler<EventArgs> FileNameChanged;

        public void Clear()
        {
            Models.Clear();
            CurrentSelection.Clear();
            SelectionSets.RootItem.Children.Clear();
            SavedViewpoints.RootItem.Children.Clear();
            Clash.TestsData.Clear();
            Grids.Systems.Clear();
            Database.Reset(null);
            DocumentInfo.Value = new DocumentInfo();
            FileName = string.Empty;
        }

        /// <summary>Opens a local file, or a URI whose scheme a file-protocol plug-in handles, replacing what was loaded.</summary>
        public bool TryOpenFile(string fileName)
        {
            if (!NavisworksHost.TryGetLocalFile(fileName, out var localPath) && (localPath = Application.ResolveFile(fileName, true)) == null)
                return false;
            Clear();
            // The new file name is set before the models arrive, so a models change tells an open from an append.
            FileName = fileName;
            DocumentFile.Load(this, localPath, fileName);
            return true;
        }

        public bool TryAppendFile(string fileName) => TryAppendFiles(new[] { fileName });

        public bool TryAppendFiles(IEnumerable<string> fileNames)
        {
            var appended = false;
            foreach (var fileName in fileNames)
            {
                if (!NavisworksHost.TryGetLocalFile(fileName, out var localPath) && (localPath = Application.ResolveFile(fileName, false)) == null)
                    continue;
                DocumentFile.Append(this, localPath, fileName);
                if (string.IsNullOrEmpty(FileName))
                    FileName = string.Empty;
                appended = true;
            }
            return appended;
        }

        public bool TrySaveFile(string fileName, DocumentFileVersion version)
        {
            // The version argument is ignored here, and DocumentFileVersion has a single member,
            // so there is one output format; Navisworks writes the file in the format of the
            // release it is asked for.
            DocumentFile.Save(this, fileName);
            FileName = fileName;
            return true;
        }

        public bool TryPublishFile(string fileName, NwdExportOptions options, PublishProperties properties)
        {
            // The export options and publish properties are ignored here, and the document is
            // written as TrySaveFile writes it, but FileName stays unchanged. Navisworks applies
            // these settings to the published NWD, for example its title and author.
            DocumentFile.Save(this, fileName);
            return true;
        }

        /// <summary>Writes the model tree as text; the stand-in has no DWF writer.</summary>
        public void ExportAsDwf(string fileName) => DocumentFile.Save(this, fileName);

        public Transaction BeginTransaction(string name)
        {
            TransactionLog.Add(name);
            return new Transaction(name);
        }

        public void StartDisableUndo() => _disableUndo++;

        public void EndDisableUndo() => _disableUndo = Math.Max(0, _disableUndo - 1);

        public void Dispose() => Database.Reset(null);
    }

    public class Transaction : IDisposable
    {
        internal Transaction(string name) => Name = name;

        public string Name { get; }
        public bool IsCommitted { get; private set; }

        /// <summary>
        /// Commit only sets IsCommitted, and Dispose does nothing, so nothing is grouped or
        /// recorded for undo here. In Navisworks, a transaction gathers the document changes into
        /// one named undo step.
        /// </summary>
        public void Commit() => IsCommitted = true;

        public void Dispose() { }
    }

    public class DocumentInfo
    {
        public Guid SourceGuid { get; set; } = Guid.Empty;
    }

    public class NwdExportOptions : IDisposable
    {
        public bool PreventObjectPropertyExport { get; set; }
        public bool EmbedXrefs { get; set; }

        public void Dispose() { }
    }

    public class PublishProperties : IDisposable
    {
        public bool AllowResave { get; set; }
        public bool EmbedDatabaseProperties { get; set; }
        public DateTime PublishDate { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }

        public void Dispose() { }
    }

    public class Model
    {
        public Model(string fileName, ModelItem rootItem)
        {
            FileName = fileName;
            SourceFileName = fileName;
            RootItem = rootItem;
            rootItem.Model = this;
        }

        public string FileName { get; }
        public string SourceFileName { get; }
        public ModelItem RootItem { get; }
        public Guid Guid { get; } = Guid.NewGuid();
        public Units Units { get; set; } = Units.Meters;
    }

    public class DataProperty
    {
        public DataProperty(string name, object value)
        {
            Name = name;
            DisplayName = name;
            Value = new VariantData(value);
        }

        public string Name { get; }
        public string DisplayName { get; }
        public VariantData Value { get; }
    }

    public class VariantData
    {
        private readonly object _value;

        public VariantData(object value) => _value = value;

        public bool IsDisplayString => _value is string;
        public string ToDisplayString() => _value?.ToString() ?? string.Empty;
        public double ToDouble() => Convert.ToDouble(_value);
        public override string ToString() => ToDisplayString();
    }

    public class PropertyCategory
    {
        public PropertyCategory(string name, IEnumerable<DataProperty> properties)
        {
            Name = name;
            DisplayName = name;
            Properties = new ReadOnlyCollection<DataProperty>(properties.ToList());
        }

        public string Name { get; }
        public string DisplayName { get; }
        public ReadOnlyCollection<DataProperty> Properties { get; }

        public DataProperty FindPropertyByDisplayName(string name) => Properties.FirstOrDefault(x => x.DisplayName == name);
    }

    public class ModelItem
    {
        private readonly List<ModelItem> _children = new List<ModelItem>();
        private Model _model;

        public ModelItem(string displayName, string classDisplayName = "", BoundingBox3D boundingBox = null, IEnumerable<PropertyCategory> properties = null)
        {
            DisplayName = displayName;
            ClassDisplayName = classDisplayName;
            OwnBoundingBox = boundingBox;
            PropertyCategories = new ReadOnlyCollection<PropertyCategory>((properties ?? Enumerable.Empty<PropertyCategory>()).ToList());
        }

        public string DisplayName { get; }
        public string ClassDisplayName { get; }
        public Guid InstanceGuid { get; set; } = Guid.NewGuid();
        public ModelItem Parent { get; private set; }
        public IEnumerable<ModelItem> Children => _children;
        public bool HasGeometry => OwnBoundingBox != null;
        public bool IsHidden { get; internal set; }
        public ReadOnlyCollection<PropertyCategory> PropertyCategories { get; }
        internal BoundingBox3D OwnBoundingBox { get; }

        public Model Model
        {
            get => _model ?? Parent?.Model;
            internal set => _model = value;
        }

        public IEnumerable<ModelItem> AncestorsAndSelf
        {
            get
            {
                for (var item = this; item != null; item = item.Parent)
                    yield return item;
            }
        }

        public IEnumerable<ModelItem> Ancestors => AncestorsAndSelf.Skip(1);
        public IEnumerable<ModelItem> DescendantsAndSelf => new[] { this }.Concat(Descendants);
        public IEnumerable<ModelItem> Descendants => _children.SelectMany(c => c.DescendantsAndSelf);

        public void AddChild(ModelItem child)
        {
            child.Parent = this;
            _children.Add(child);
        }

        /// <summary>The box around this item's geometry and all its descendants'.</summary>
        public BoundingBox3D BoundingBox() => DescendantsAndSelf.Where(x => x.OwnBoundingBox != null)
            .Aggregate(new BoundingBox3D(), (box, x) => box.Extend(x.OwnBoundingBox));

        public override string ToString() => DisplayName;
    }

    public class ModelItemCollection : Collection<ModelItem>
    {
        public ModelItemCollection() { }
        public ModelItemCollection(IEnumerable<ModelItem> items) => AddRange(items);

        public bool IsEmpty => Count == 0;

        public void AddRange(IEnumerable<ModelItem> items)
        {
            foreach (var item in items)
                Add(item);
        }

        public void CopyFrom(IEnumerable<ModelItem> items)
        {
            var copy = items.ToList();
            Clear();
            AddRange(copy);
        }

        public void CopyTo(ModelItemCollection other) => other.CopyFrom(this);

        public bool IsAnyContained(IEnumerable<ModelItem> items) => items.Any(Contains);

        public BoundingBox3D BoundingBox() => this.Aggregate(new BoundingBox3D(), (box, x) => box.Extend(x.BoundingBox()));

        public ModelItemCollection DescendantsAndSelf => new ModelItemCollection(this.SelectMany(x => x.DescendantsAndSelf).Distinct());
    }

    public class ModelItemEnumerableCollection : IEnumerable<ModelItem>
    {
        private readonly IEnumerable<ModelItem> _items;

        public ModelItemEnumerableCollection(IEnumerable<ModelItem> items) => _items = items;

        public void CopyTo(ModelItemCollection other) => other.CopyFrom(_items);

        public IEnumerator<ModelItem> GetEnumerator() => _items.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public enum CommentStatus
    {
        New,
        Active,
        Approved,
        Resolved,
    }

    public class Comment
    {
        public Comment(string body, CommentStatus status) : this(body, status, Environment.UserName) { }

        public Comment(string body, CommentStatus status, string author)
        {
            Body = body;
            Status = status;
            Author = author;
            CreationDate = DateTime.Now;
        }

        public string Body { get; }
        public CommentStatus Status { get; }
        public string Author { get; }
        public DateTime? CreationDate { get; }
        public int Id { get; internal set; }
    }

    public class CommentCollection : Collection<Comment>
    {
        public CommentCollection() { }
        public CommentCollection(IEnumerable<Comment> comments) { foreach (var c in comments) Add(c); }

        public void AddRange(IEnumerable<Comment> comments) { foreach (var c in comments.ToList()) Add(c); }
    }

    public abstract class SavedItem
    {
        public string DisplayName { get; set; }
        public Guid Guid { get; set; } = Guid.NewGuid();
        public GroupItem Parent { get; internal set; }
        public CommentCollection Comments { get; internal set; } = new CommentCollection();
        public virtual bool IsGroup => false;
        /// <summary>A clash result's or group's own viewpoint, kept with it in the document.</summary>
        internal Viewpoint StoredViewpoint { get; set; }

        /// <summary>A deep copy with the same Guids.</summary>
        public SavedItem CreateCopy() => Copy(true, keepGuids: true);

        /// <summary>A deep copy with new Guids.</summary>
        public SavedItem CreateUniqueCopy() => Copy(true, keepGuids: false);

        internal SavedItem Copy(bool withChildren, bool keepGuids)
        {
            var copy = (SavedItem)MemberwiseClone();
            copy.Parent = null;
            copy.Guid = keepGuids ? Guid : Guid.NewGuid();
            copy.Comments = new CommentCollection(Comments);
            copy.CopyParts(this, withChildren, keepGuids);
            return copy;
        }

        internal virtual void CopyParts(SavedItem source, bool withChildren, bool keepGuids) { }

        public override string ToString() => DisplayName;
    }

    public class GroupItem : SavedItem
    {
        public GroupItem() => Children = new SavedItemCollection(this);

        public SavedItemCollection Children { get; private set; }
        public override bool IsGroup => true;

        public GroupItem CreateCopyWithoutChildren() => (GroupItem)Copy(false, keepGuids: true);

        internal override void CopyParts(SavedItem source, bool withChildren, bool keepGuids)
        {
            Children = new SavedItemCollection(this);
            if (withChildren)
            {
                foreach (var child in ((GroupItem)source).Children)
                    Children.Add(child.Copy(true, keepGuids));
            }
        }
    }

    public class FolderItem : GroupItem
    {
        public FolderItem() { }
        public FolderItem(string displayName) => DisplayName = displayName;
    }

    public class SavedItemCollection : Collection<SavedItem>
    {
        private readonly GroupItem _owner;

        public SavedItemCollection() { }
        internal SavedItemCollection(GroupItem owner) => _owner = owner;

        public bool IsReadOnly => false;

        public void AddRange(IEnumerable<SavedItem> items)
        {
            foreach (var item in items.ToList())
                Add(item);
        }

        protected override void InsertItem(int index, SavedItem item)
        {
            if (_owner != null)
                item.Parent = _owner;
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, SavedItem item)
        {
            if (_owner != null)
                item.Parent = _owner;
            base.SetItem(index, item);
        }
    }

    public class SelectionSet : SavedItem
    {
        public SelectionSet() { }
        public SelectionSet(IEnumerable<ModelItem> items) => ExplicitModelItems.AddRange(items);

        public ModelItemCollection ExplicitModelItems { get; private set; } = new ModelItemCollection();
        public bool HasExplicitModelItems => ExplicitModelItems.Count > 0;

        /// <summary>
        /// Only sets of explicit items exist here. A Navisworks selection set can hold a search
        /// instead, and GetSelectedItems then returns the items that search finds.
        /// </summary>
        public ModelItemCollection GetSelectedItems() => new ModelItemCollection(ExplicitModelItems);

        internal override void CopyParts(SavedItem source, bool withChildren, bool keepGuids) =>
            ExplicitModelItems = new ModelItemCollection(((SelectionSet)source).ExplicitModelItems);
    }

    public class SavedItemReference
    {
        public SavedItemReference(string savedItemId) => SavedItemId = savedItemId;

        public string SavedItemId { get; }
    }

    public enum SavedItemChangedAction
    {
        Appended,
        Modified,
        Removed,
        Moved,
        Replaced,
        Reset,
    }

    public class SavedItemChangedEventArgs : EventArgs
    {
        public SavedItemChangedEventArgs(SavedItemChangedAction action, SavedItem oldItem, SavedItem newItem)
        {
            Action = action;
            OldItem = oldItem;
            NewItem = newItem;
        }

        public SavedItemChangedAction Action { get; }
        public SavedItem OldItem { get; }
        public SavedItem NewItem { get; }
    }

    public class GridSystem
    {
        public GridSystem(string displayName, Point3D origin, IEnumerable<GridLevel> levels, IEnumerable<GridLine> lines = null)
        {
            DisplayName = displayName;
            Origin = origin;
            Levels = new ReadOnlyCollection<GridLevel>(levels.ToList());
            Lines = (lines ?? Enumerable.Empty<GridLine>()).ToList();
        }

        public string DisplayName { get; }
        public Point3D Origin { get; }
        public ReadOnlyCollection<GridLevel> Levels { get; }
        internal IReadOnlyList<GridLine> Lines { get; }

        /// <summary>Where two of the grid's lines cross nearest the point in plan; null when no two lines cross.</summary>
        public GridIntersection ClosestIntersection(Point3D point) => Lines
            .SelectMany((a, i) => Lines.Skip(i + 1).Select(b => (a, b, at: a.Crossing(b))))
            .Where(x => x.at != null)
            .Select(x => new GridIntersection(x.a, x.b, new Point3D(Origin.X + x.at.X, Origin.Y + x.at.Y, Origin.Z)))
            .OrderBy(x => new Point2D(x.Position.X, x.Position.Y).DistanceTo(new Point2D(point.X, point.Y)))
            .FirstOrDefault();
    }

    public class GridIntersection
    {
        internal GridIntersection(GridLine line1, GridLine line2, Point3D position)
        {
            Line1 = line1;
            Line2 = line2;
            Position = position;
        }

        public GridLine Line1 { get; }
        public GridLine Line2 { get; }
        public Point3D Position { get; }
    }

    /// <summary>A straight grid line through two points in plan, from the grid's origin.</summary>
    public class GridLine
    {
        internal GridLine(string displayName, Point2D start, Point2D end)
        {
            DisplayName = displayName;
            Start = start;
            End = end;
        }

        public string DisplayName { get; }
        internal Point2D Start { get; }
        internal Point2D End { get; }

        /// <summary>Where the two lines, drawn on without end, cross; null when they are parallel.</summary>
        internal Point2D Crossing(GridLine other)
        {
            Vector2D d = End.Subtract(Start), e = other.End.Subtract(other.Start), s = other.Start.Subtract(Start);
            var cross = d.X * e.Y - d.Y * e.X;
            return Math.Abs(cross) < 1e-9 ? null : Start.Add(d.Multiply((s.X * e.Y - s.Y * e.X) / cross));
        }
    }

    public class GridLevel
    {
        public GridLevel(string displayName, double elevation)
        {
            DisplayName = displayName;
            Elevation = elevation;
        }

        public string DisplayName { get; }
        public double Elevation { get; }
    }

    public class GridSystemCollection : Collection<GridSystem> { }
}

namespace Autodesk.Navisworks.Api.DocumentParts
{
    public class DocumentModels : ReadOnlyCollection<Model>, INotifyCollectionChanged
    {
        private readonly Document _document;

        internal DocumentModels(Document document) : base(new List<Model>()) => _document = document;

        public ModelItemEnumerableCollection RootItems => new ModelItemEnumerableCollection(this.Select(m => m.RootItem).ToList());

        public event NotifyCollectionChangedEventHandler CollectionChanged;

        public void SetHidden(IEnumerable<ModelItem> items, bool hidden)
        {
            // Only the IsHidden flag is set here; Navisworks also hides or shows the items in the
            // view.
            foreach (var item in items)
                item.IsHidden = hidden;
        }

        public void ResetAllHiddenToModelState()
        {
            // Every item is simply unhidden here, not given back whatever hidden state its model
            // file set.
            foreach (var item in this.SelectMany(m => m.RootItem.DescendantsAndSelf))
                item.IsHidden = false;
        }

        internal void Add(Model model)
        {
            // A document takes a source GUID with its first model, saved or not; one read from its file comes first.
            if (_document.DocumentInfo.Value.SourceGuid == Guid.Empty)
                _document.DocumentInfo.Value = new DocumentInfo { SourceGuid = Guid.NewGuid() };
            Items.Add(model);
            CollectionChanged?.Invoke(_document, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, model));
        }

        internal void Clear()
        {
            if (Count == 0)
                return;
            Items.Clear();
            CollectionChanged?.Invoke(_document, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }
    }

    public class DocumentCurrentSelection
    {
        public ModelItemCollection SelectedItems { get; } = new ModelItemCollection();
        public bool IsEmpty => SelectedItems.Count == 0;

        public event EventHandler<EventArgs> Changed;

        public void CopyFrom(IEnumerable<ModelItem> items)
        {
            SelectedItems.CopyFrom(items);
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public void Clear() => CopyFrom(Enumerable.Empty<ModelItem>());
    }

    public class DocumentCurrentViewpoint
    {
        private readonly Document _document;

        internal DocumentCurrentViewpoint(Document document) => _document = document;

        public Viewpoint Value => _document.ActiveView.Viewpoint;

        public Viewpoint CreateCopy() => Value.CreateCopy();

        public void CopyFrom(Viewpoint viewpoint) => _document.ActiveView.CopyViewpointFrom(viewpoint, ViewChange.JumpTo);
    }

    public class DocumentSelectionSets
    {
        public FolderItem RootItem { get; } = new FolderItem("Sets");

        public SavedItemCollection ToSavedItemCollection()
        {
            var all = new SavedItemCollection();
            void Walk(GroupItem group)
            {
                foreach (var child in group.Children)
                {
                    all.Add(child);
                    if (child is GroupItem g)
                        Walk(g);
                }
            }
            Walk(RootItem);
            return all;
        }

        public void AddCopy(SavedItem item) => RootItem.Children.Add(item.CreateCopy());
    }

    public class DocumentSavedViewpoints
    {
        public FolderItem RootItem { get; } = new FolderItem("Viewpoints");

        public void AddCopy(SavedItem item) => AddCopy(RootItem, item);

        public void AddCopy(GroupItem parent, SavedItem item) => (parent ?? RootItem).Children.Add(item.CreateCopy());

        public void Remove(GroupItem parent, SavedItem item) => (parent ?? RootItem).Children.Remove(item);

        public void Remove(SavedItem item) => Remove(item.Parent, item);

        public void Clear() => RootItem.Children.Clear();
    }

    public class DocumentGrids
    {
        public GridSystemCollection Systems { get; } = new GridSystemCollection();
        public GridSystem ActiveSystem { get; set; }
    }

    public class DocumentDocumentInfo
    {
        public DocumentInfo Value { get; internal set; } = new DocumentInfo();
    }

    public class DocumentState : Autodesk.Navisworks.Api.Interop.LcOpState
    {
        private readonly Document _document;

        internal DocumentState(Document document) => _document = document;

        public Dictionary<ModelItem, Color> TemporaryColors { get; } = new Dictionary<ModelItem, Color>();

        public void OverrideTemporaryColor(IEnumerable<ModelItem> items, Color color) => OverrideTempColor(items, color);

        public void OverrideTempColor(IEnumerable<ModelItem> items, Color color)
        {
            // Colours are only recorded in TemporaryColors, and a later colour for the same item
            // replaces the earlier one. Navisworks repaints the items in the view.
            foreach (var item in items)
                TemporaryColors[item] = color;
        }

        public void OverrideTempColorReset() => TemporaryColors.Clear();

        public void OverrideTempColorReset(IEnumerable<ModelItem> items)
        {
            foreach (var item in items)
                TemporaryColors.Remove(item);
        }

        /// <summary>Converts a model file into a cache file beside it (same name, .nwc) holding the stand-in's document format.</summary>
        public bool CreateCache(string fileName, IProgress<double> progress)
        {
            if (!File.Exists(fileName))
                return false;
            var scratch = new Document();
            DocumentFile.Load(scratch, fileName, fileName);
            DocumentFile.Save(scratch, Path.ChangeExtension(fileName, ".nwc"));
            progress?.Report(1.0);
            return true;
        }
    }
}
