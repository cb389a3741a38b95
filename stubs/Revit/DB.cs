// Stand-in for Autodesk.Revit.DB (RevitAPI.dll ships with Revit; not served): only the members the plug-in calls.
// A document is a plain in-memory list of elements. Changes need an open transaction (as in Revit); commit runs the
// registered updaters and raises DocumentChanged, roll-back undoes the changes. Saving writes a small JSON file holding
// the extensible-storage entities, which opening such a file restores.
// Host side (not in Revit's API): the public element constructors, Element.BoundingBox, Element.LevelId's setter.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.Exceptions;

namespace Autodesk.Revit.DB
{
    public class ElementId : IEquatable<ElementId>, IComparable<ElementId>
    {
        public ElementId(long id) => Value = id;
        public ElementId(BuiltInCategory category) => Value = (long)category;

        public static ElementId InvalidElementId { get; } = new ElementId(-1);

        public long Value { get; }
        public int IntegerValue => (int)Value;

        public bool Equals(ElementId other) => other is not null && Value == other.Value;
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public static bool operator ==(ElementId a, ElementId b) => a?.Equals(b) ?? b is null;
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public override string ToString() => Value.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }

    public enum BuiltInCategory : long
    {
        INVALID = -1,
        OST_Walls = -2000011,
        OST_Windows = -2000014,
        OST_Doors = -2000023,
        OST_Floors = -2000032,
        OST_Ceilings = -2000038,
        OST_Rooms = -2000160,
        OST_Grids = -2000220,
        OST_Levels = -2000240,
        OST_Views = -2000279,
        OST_SectionBox = -2000301,
        OST_RvtLinks = -2001352,
        OST_ImportObjectStyles = -2000055,
        OST_ProjectInformation = -2003101,
    }

    /// <summary>Only INVALID is named; the plug-in passes raw values.</summary>
    public enum BuiltInParameter : long
    {
        INVALID = -1,
    }

    public class Category
    {
        internal Category(BuiltInCategory category)
        {
            Id = new ElementId(category);
            // Names come from the enum name less "OST_", so OST_RvtLinks gives "RvtLinks"; Revit
            // gives each category its localized display name.
            Name = category.ToString().Replace("OST_", string.Empty);
        }

        public ElementId Id { get; }
        public string Name { get; }
    }

    /// <summary>A parameter holds no value until one is set.</summary>
    public class Parameter
    {
        private readonly Element _element;
        private object _value;

        internal Parameter(Element element) => _element = element;

        public bool HasValue => _value is not null;

        /// <summary>
        /// This stub always stores the value and returns true; Revit throws for a read-only
        /// parameter and returns false when the parameter does not take integers.
        /// </summary>
        public bool Set(int value)
        {
            var old = _value;
            _element.Document.Modifying(_element, () => _value = old);
            _value = value;
            return true;
        }

        public int AsInteger() => _value is int i ? i : 0;
    }

    public abstract class ChangeType
    {
        internal abstract bool Matches(bool added, bool deleted);

        private sealed class Kind : ChangeType
        {
            private readonly Func<bool, bool, bool> _matches;
            public Kind(Func<bool, bool, bool> matches) => _matches = matches;
            internal override bool Matches(bool added, bool deleted) => _matches(added, deleted);
        }

        internal static readonly ChangeType Any = new Kind((added, deleted) => !deleted);
        internal static readonly ChangeType Addition = new Kind((added, deleted) => added);
        internal static readonly ChangeType Deletion = new Kind((added, deleted) => deleted);
        internal static readonly ChangeType Geometry = new Kind((added, deleted) => !added && !deleted);
    }

    public class Element
    {
        private readonly Dictionary<Guid, Entity> _entities = new();
        private readonly Dictionary<BuiltInParameter, Parameter> _parameters = new();
        private string _name;
        private BoundingBoxXYZ _boundingBox;

        protected Element(Document document, BuiltInCategory category)
        {
            Document = document;
            Category = category == BuiltInCategory.INVALID ? null : new Category(category);
            _name = GetType().Name;
            document.Add(this);
        }

        public ElementId Id { get; internal set; }
        public Document Document { get; }
        public Category Category { get; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        /// <summary>
        /// This is fixed to InvalidElementId, so every element counts as view-independent here and
        /// WhereElementIsViewIndependent filters nothing out. In Revit, view-specific elements such
        /// as annotations report their owner view.
        /// </summary>
        public ElementId OwnerViewId => ElementId.InvalidElementId;
        internal ElementId TypeId { get; set; } = ElementId.InvalidElementId;

        /// <summary>Host side: the element's extent; get_BoundingBox hands out copies.</summary>
        public BoundingBoxXYZ BoundingBox
        {
            get => _boundingBox?.Copy();
            set => _boundingBox = value?.Copy();
        }

        public virtual string Name
        {
            get => _name;
            set
            {
                var old = _name;
                Document.Modifying(this, () => _name = old);
                _name = value;
            }
        }

        public ElementId GetTypeId() => TypeId;

        /// <summary>Names an element as it is made, before any transaction.</summary>
        protected void InitializeName(string name) => _name = name;

        /// <summary>
        /// The view is ignored and the model extent is returned; Revit returns the box as the
        /// element appears in that view, and gives the model box only when the view is null.
        /// </summary>
        public BoundingBoxXYZ get_BoundingBox(View view) => BoundingBox;

        /// <summary>The geometry is the box solid of the bounding box, if the element has one.</summary>
        public GeometryElement get_Geometry(Options options) =>
            new GeometryElement(_boundingBox is { } box ? new GeometryObject[] { new Solid(box.Min, box.Max) } : Array.Empty<GeometryObject>());

        /// <summary>
        /// Any parameter id not seen before gets a new, empty parameter, so this never returns
        /// null; Revit returns null for a parameter the element does not have.
        /// </summary>
        public Parameter get_Parameter(BuiltInParameter parameterId)
        {
            if (!_parameters.TryGetValue(parameterId, out var parameter))
                _parameters[parameterId] = parameter = new Parameter(this);
            return parameter;
        }

        public bool IsHidden(View view) => view.HiddenElementIds.Contains(Id);

        /// <summary>Returns a copy of the stored entity, or an invalid entity when none is stored for the schema.</summary>
        public Entity GetEntity(Schema schema) =>
            schema is not null && _entities.TryGetValue(schema.GUID, out var entity) ? entity.Copy() : new Entity();

        public void SetEntity(Entity entity)
        {
            if (entity?.IsValid() != true) throw new ArgumentException("The entity is not valid.", nameof(entity));
            var guid = entity.Schema.GUID;
            var had = _entities.TryGetValue(guid, out var old);
            Document.Modifying(this, () => { if (had) _entities[guid] = old; else _entities.Remove(guid); });
            _entities[guid] = entity.Copy();
        }

        internal IEnumerable<Entity> Entities => _entities.Values;
        internal void RestoreEntity(Entity entity) => _entities[entity.Schema.GUID] = entity;

        public static ChangeType GetChangeTypeAny() => ChangeType.Any;
        public static ChangeType GetChangeTypeElementAddition() => ChangeType.Addition;
        public static ChangeType GetChangeTypeElementDeletion() => ChangeType.Deletion;
        public static ChangeType GetChangeTypeGeometry() => ChangeType.Geometry;
    }

    public class ElementType : Element
    {
        protected ElementType(Document document, string familyName, string name) : base(document, BuiltInCategory.INVALID)
        {
            FamilyName = familyName;
            InitializeName(name);
        }

        public string FamilyName { get; }
    }

    public class WallType : ElementType { public WallType(Document document, string name) : base(document, "Basic Wall", name) { } }
    public class FloorType : ElementType { public FloorType(Document document, string name) : base(document, "Floor", name) { } }
    public class CeilingType : ElementType { public CeilingType(Document document, string name) : base(document, "Compound Ceiling", name) { } }
    public class FamilySymbol : ElementType { public FamilySymbol(Document document, string familyName, string name) : base(document, familyName, name) { } }

    public class Wall : Element
    {
        public Wall(Document document, WallType type) : base(document, BuiltInCategory.OST_Walls) => TypeId = type.Id;
        public WallType WallType => Document.GetElement(TypeId) as WallType;
    }

    public class Floor : Element
    {
        public Floor(Document document, FloorType type) : base(document, BuiltInCategory.OST_Floors) => TypeId = type.Id;
        public FloorType FloorType => Document.GetElement(TypeId) as FloorType;
    }

    public class Ceiling : Element
    {
        public Ceiling(Document document, CeilingType type) : base(document, BuiltInCategory.OST_Ceilings) => TypeId = type.Id;
    }

    /// <summary>Doors and windows; the category tells them apart.</summary>
    public class FamilyInstance : Element
    {
        public FamilyInstance(Document document, BuiltInCategory category, FamilySymbol symbol) : base(document, category) => TypeId = symbol.Id;
        public FamilySymbol Symbol => Document.GetElement(TypeId) as FamilySymbol;
    }

    public class Level : Element
    {
        public Level(Document document, double elevation) : base(document, BuiltInCategory.OST_Levels) => Elevation = elevation;

        public double Elevation { get; }

        /// <summary>Elevation above the internal origin; the stand-in has no project base point offset.</summary>
        public double ProjectElevation => Elevation;
    }

    public class Grid : Element
    {
        public Grid(Document document, Line curve) : base(document, BuiltInCategory.OST_Grids) => Curve = curve;

        public Curve Curve { get; }

        public Outline GetExtents()
        {
            XYZ a = Curve.GetEndPoint(0), b = Curve.GetEndPoint(1);
            return new Outline(new XYZ(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z)), new XYZ(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z)));
        }
    }

    public class SpatialElement : Element
    {
        protected SpatialElement(Document document, BuiltInCategory category) : base(document, category) { }
    }

    public class ProjectInfo : Element
    {
        internal ProjectInfo(Document document) : base(document, BuiltInCategory.OST_ProjectInformation) { }
    }

    public class SiteLocation : Element
    {
        private string _placeName = string.Empty;
        internal SiteLocation(Document document) : base(document, BuiltInCategory.INVALID) { }

        public string PlaceName
        {
            get => _placeName;
            set
            {
                var old = _placeName;
                Document.Modifying(this, () => _placeName = old);
                _placeName = value;
            }
        }
    }

    public class ProjectPosition
    {
        public ProjectPosition(double eastWest, double northSouth, double elevation, double angle)
        {
            EastWest = eastWest; NorthSouth = northSouth; Elevation = elevation; Angle = angle;
        }

        public double EastWest { get; }
        public double NorthSouth { get; }
        public double Elevation { get; }
        public double Angle { get; }
    }

    /// <summary>
    /// Shared coordinates of an internal point p: the rotation by Angle about Z, then the offset (EastWest, NorthSouth,
    /// Elevation) of the internal origin.
    /// </summary>
    public class ProjectLocation : Element
    {
        private ProjectPosition _origin = new ProjectPosition(0, 0, 0, 0);

        internal ProjectLocation(Document document) : base(document, BuiltInCategory.INVALID) => InitializeName("Internal");

        private Transform InternalToShared =>
            Transform.CreateTranslation(new XYZ(_origin.EastWest, _origin.NorthSouth, _origin.Elevation)).Multiply(Transform.CreateRotation(XYZ.BasisZ, _origin.Angle));

        public ProjectPosition GetProjectPosition(XYZ point)
        {
            var shared = InternalToShared.OfPoint(point);
            return new ProjectPosition(shared.X, shared.Y, shared.Z, _origin.Angle);
        }

        public void SetProjectPosition(XYZ point, ProjectPosition position)
        {
            var old = _origin;
            Document.Modifying(this, () => _origin = old);
            var rotated = Transform.CreateRotation(XYZ.BasisZ, position.Angle).OfPoint(point);
            _origin = new ProjectPosition(position.EastWest - rotated.X, position.NorthSouth - rotated.Y, position.Elevation - rotated.Z, position.Angle);
        }

        /// <summary>Maps shared coordinates to internal ones; its inverse maps internal to shared.</summary>
        public Transform GetTotalTransform() => InternalToShared.Inverse;
    }

    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        private readonly List<Action> _undo = new();
        private TransactionStatus _status = TransactionStatus.Uninitialized;

        public Transaction(Document document) => Document = document;
        public Transaction(Document document, string name) : this(document) => Name = name;

        internal Document Document { get; }
        public string Name { get; private set; }
        internal HashSet<Element> Added { get; } = new();
        internal HashSet<Element> Modified { get; } = new();
        internal HashSet<Element> Deleted { get; } = new();

        public TransactionStatus Start() => Start(Name);

        public TransactionStatus Start(string name)
        {
            if (_status != TransactionStatus.Uninitialized) throw new InvalidOperationException("The transaction has already been started.");
            if (Document.ActiveTransaction is not null) throw new InvalidOperationException("Another transaction is already open in the document.");
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("The transaction has no name.");
            Name = name;
            Document.ActiveTransaction = this;
            return _status = TransactionStatus.Started;
        }

        internal void Record(Element element, Action undo, bool added = false, bool deleted = false)
        {
            _undo.Add(undo);
            if (added) Added.Add(element);
            else if (deleted) { if (!Added.Remove(element)) Deleted.Add(element); Modified.Remove(element); }
            else if (!Added.Contains(element)) Modified.Add(element);
        }

        public TransactionStatus Commit()
        {
            EnsureStarted();
            UpdaterRegistry.Run(this);
            Document.ActiveTransaction = null;
            _status = TransactionStatus.Committed;
            Document.Application?.RaiseDocumentChanged(new DocumentChangedEventArgs(this));
            return _status;
        }

        public TransactionStatus RollBack()
        {
            EnsureStarted();
            for (var i = _undo.Count - 1; i >= 0; i--) _undo[i]();
            Document.ActiveTransaction = null;
            return _status = TransactionStatus.RolledBack;
        }

        public bool HasStarted() => _status != TransactionStatus.Uninitialized;
        public bool HasEnded() => _status is TransactionStatus.Committed or TransactionStatus.RolledBack;
        public TransactionStatus GetStatus() => _status;

        /// <summary>An open transaction is rolled back on dispose, as Revit does.</summary>
        public void Dispose()
        {
            if (_status == TransactionStatus.Started) RollBack();
        }

        private void EnsureStarted()
        {
            if (_status != TransactionStatus.Started) throw new InvalidOperationException("The transaction has not been started.");
        }
    }

    public class Document
    {
        private const string CloudPrefix = "Autodesk Docs://";
        private readonly List<Element> _elements = new();
        private long _nextId = 1;

        internal Document(ApplicationServices.Application application, string pathName)
        {
            Application = application;
            PathName = pathName ?? string.Empty;
            IsModelInCloud = PathName.StartsWith(CloudPrefix, StringComparison.OrdinalIgnoreCase);

            // What a new project holds: its information, location, a 3D view type and the default 3D view.
            ProjectInformation = new ProjectInfo(this);
            SiteLocation = new SiteLocation(this);
            ActiveProjectLocation = new ProjectLocation(this);
            var viewFamilyType = new ViewFamilyType(this, ViewFamily.ThreeDimensional, "3D View");
            DefaultView = View3D.Create(this, viewFamilyType.Id, "{3D}");

            if (IsModelInCloud)
                PathName = CloudCachePath;
            if (File.Exists(PathName))
                Load(PathName);
            if (IsModelInCloud)
                PathName = pathName;
        }

        public event EventHandler<DocumentClosingEventArgs> DocumentClosing;

        public ApplicationServices.Application Application { get; }
        public string PathName { get; private set; }
        public string Title => Path.GetFileNameWithoutExtension(PathName) is { Length: > 0 } title ? title : UntitledName;
        internal string UntitledName { get; set; } = "Project1";
        public bool IsModelInCloud { get; }
        /// <summary>
        /// IsWorkshared and IsReadOnly are fixed to false, including for cloud models; Revit
        /// reports the document's real worksharing and read-only states.
        /// </summary>
        public bool IsWorkshared => false;
        public bool IsReadOnly => false;
        public bool IsReadOnlyFile => !IsModelInCloud && File.Exists(PathName) && new FileInfo(PathName).IsReadOnly;
        public ProjectInfo ProjectInformation { get; }
        public SiteLocation SiteLocation { get; }
        public ProjectLocation ActiveProjectLocation { get; }
        internal View3D DefaultView { get; }

        /// <summary>The view active in the document's window, null until one is activated.</summary>
        public View ActiveView { get; internal set; }
        internal Transaction ActiveTransaction { get; set; }
        internal IEnumerable<Element> Elements => _elements;

        /// <summary>Non-public in Revit; read by the plug-in through reflection for cloud models.</summary>
        private Guid WorksharingProjectGUID => GuidFrom("project:" + Path.GetDirectoryName(PathName));
        private Guid CloudModelGUID => GuidFrom("model:" + PathName);

        /// <summary>Where the local copy of a cloud model lives (see <see cref="Collaborate.LocalCloudCache"/>).</summary>
        private string CloudCachePath => Collaborate.LocalCloudCache.getModel(WorksharingProjectGUID, CloudModelGUID);

        public Element GetElement(ElementId id) => id is null ? null : _elements.FirstOrDefault(x => x.Id == id);

        /// <summary>
        /// Only the given element is removed and only its id is returned; Revit also deletes the
        /// elements that depend on it and returns every deleted id.
        /// </summary>
        public ICollection<ElementId> Delete(ElementId elementId)
        {
            var element = GetElement(elementId) ?? throw new ArgumentException("The element does not exist in the document.");
            var index = _elements.IndexOf(element);
            RequireTransaction().Record(element, () => _elements.Insert(index, element), deleted: true);
            _elements.Remove(element);
            return new List<ElementId> { elementId };
        }

        /// <summary>Writes an IFC (STEP) file listing the model elements; the name gets ".ifc" when it has no extension.</summary>
        public bool Export(string folder, string name, IFCExportOptions options)
        {
            // Only FilterViewId and FileVersion are read here; all other options, including values
            // added with AddOption, are ignored, whereas Revit's IFC exporter applies them.
            var lines = ModelElements(options.FilterViewId).Select((e, i) => $"#{i + 1}=IFCBUILDINGELEMENTPROXY('{e.Id}',$,'{e.Name}','{e.Category.Name}',$,$,$,$,$);");
            File.WriteAllText(ExportPath(folder, name, ".ifc"),
                $"ISO-10303-21;\nHEADER;\nFILE_NAME('{name}','{DateTime.UtcNow:s}',(''),(''),'','','');\nFILE_SCHEMA(('{options.FileVersion}'));\nENDSEC;\nDATA;\n{string.Join("\n", lines)}\nENDSEC;\nEND-ISO-10303-21;\n");
            return true;
        }

        /// <summary>Writes an NWC stand-in file listing the model elements; the name gets ".nwc" when it has no extension.</summary>
        public void Export(string folder, string name, NavisworksExportOptions options)
        {
            // Only ExportScope, ViewId and Coordinates are read, and Coordinates appears only in
            // the header text; the other Navisworks options are ignored, while Revit's exporter
            // applies them.
            var lines = ModelElements(options.ExportScope == NavisworksExportScope.View ? options.ViewId : null).Select(e => $"{e.Id}\t{e.Category.Name}\t{e.Name}");
            File.WriteAllText(ExportPath(folder, name, ".nwc"), $"NWC {Title} ({options.Coordinates}, {options.ExportScope})\n{string.Join("\n", lines)}\n");
        }

        /// <summary>Renders the view as a blank PNG, PixelSize wide and three quarters as high.</summary>
        public void ExportImage(ImageExportOptions options)
        {
            // Only FilePath and PixelSize are read; Revit renders the views chosen by ExportRange,
            // using the requested resolution, zoom and file types.
            var path = Path.HasExtension(options.FilePath) ? options.FilePath : options.FilePath + ".png";
            File.WriteAllBytes(path, Png.Blank(options.PixelSize, options.PixelSize * 3 / 4));
        }

        /// <summary>Links a CAD file: adds a link type and an instance of it placed in the given view.</summary>
        public bool Link(string file, DWGImportOptions options, View view, out ElementId elementId)
        {
            // The import options and the view are ignored; in Revit, the options set how the CAD
            // file is placed and scaled, and the view is where it is placed.
            RequireTransaction();
            if (!File.Exists(file)) throw new FileNotFoundException("The file to link does not exist.", file);
            var type = new CADLinkType(this, Path.GetFileName(file)) { Path = file };
            elementId = new ImportInstance(this, type).Id;
            return true;
        }

        public void Save() => Save(new SaveOptions());

        public void Save(SaveOptions options)
        {
            if (IsModelInCloud) throw new InvalidOperationException("Cloud models are saved with SaveCloudModel.");
            if (string.IsNullOrEmpty(PathName)) throw new InvalidOperationException("The document has never been saved.");
            Write(PathName);
        }

        public void SaveAs(string filepath)
        {
            // Any file already at filepath is overwritten; Revit's SaveAs with only a path refuses
            // a file that already exists.
            Write(filepath);
            PathName = filepath;
        }

        public void SaveCloudModel()
        {
            if (!IsModelInCloud) throw new InvalidOperationException("The document is not a cloud model.");
            Directory.CreateDirectory(Path.GetDirectoryName(CloudCachePath));
            Write(CloudCachePath);
        }

        /// <summary>
        /// Any document can be closed here, including the active one, which Revit refuses to close
        /// through the API.
        /// </summary>
        public bool Close(bool saveModified)
        {
            DocumentClosing?.Invoke(this, new DocumentClosingEventArgs(this));
            if (saveModified && !string.IsNullOrEmpty(PathName)) { if (IsModelInCloud) SaveCloudModel(); else Save(); }
            Application?.Remove(this);
            return true;
        }

        internal void Add(Element element)
        {
            element.Id = new ElementId(_nextId++);
            _elements.Add(element);
            ActiveTransaction?.Record(element, () => _elements.Remove(element), added: true);
        }

        /// <summary>Called before a change to an element; fails outside a transaction, as Revit does.</summary>
        internal void Modifying(Element element, Action undo) => RequireTransaction().Record(element, undo);

        internal Transaction RequireTransaction() =>
            ActiveTransaction ?? throw new ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");

        /// <summary>Elements with a category, less those hidden in the given view.</summary>
        private IEnumerable<Element> ModelElements(ElementId viewId) =>
            _elements.Where(e => e is not ElementType && e is not View && e.Category is not null && !(GetElement(viewId) is View view && e.IsHidden(view)));

        private static string ExportPath(string folder, string name, string extension) =>
            Path.Combine(folder, Path.HasExtension(name) ? name : name + extension);

        private static Guid GuidFrom(string text) =>
            new Guid(System.Security.Cryptography.MD5.HashData(System.Text.Encoding.UTF8.GetBytes(text)));

        private sealed record StoredField(string Name, string Type);
        private sealed record StoredSchema(Guid Guid, string Name, string VendorId, Guid ApplicationGuid, List<StoredField> Fields);
        private sealed record StoredEntity(long ElementId, Guid Schema, Dictionary<string, string> Values);
        private sealed record StoredDocument(List<StoredSchema> Schemas, List<StoredEntity> Entities);

        private void Write(string path)
        {
            var entities = _elements.SelectMany(e => e.Entities.Select(x => (e, x))).ToList();
            var stored = new StoredDocument(
                entities.Select(x => x.x.Schema).Distinct().Select(s => new StoredSchema(s.GUID, s.SchemaName, s.VendorId, s.ApplicationGUID,
                    s.ListFields().Select(f => new StoredField(f.FieldName, f.ValueType.FullName)).ToList())).ToList(),
                entities.Select(x => new StoredEntity(x.e.Id.Value, x.x.Schema.GUID, x.x.Values.ToDictionary(v => v.Key, v => JsonConvert.SerializeObject(v.Value, x.x.Schema.GetField(v.Key).ValueType, null)))).ToList());
            File.WriteAllText(path, JsonConvert.SerializeObject(stored));
        }

        /// <summary>Schemas stored in the file are registered, as Revit does when it opens a document.</summary>
        private void Load(string path)
        {
            if (new FileInfo(path).Length == 0) return;
            var stored = JsonConvert.DeserializeObject<StoredDocument>(File.ReadAllText(path));
            foreach (var s in stored.Schemas.Where(s => Schema.Lookup(s.Guid) is null))
            {
                using var builder = new SchemaBuilder(s.Guid).SetSchemaName(s.Name).SetVendorId(s.VendorId).SetApplicationGUID(s.ApplicationGuid);
                s.Fields.ForEach(f => builder.AddSimpleField(f.Name, Type.GetType(f.Type)));
                builder.Finish();
            }
            foreach (var e in stored.Entities)
            {
                var schema = Schema.Lookup(e.Schema);
                var entity = new Entity(schema);
                foreach (var (field, json) in e.Values) entity.Values[field] = JsonConvert.DeserializeObject(json, schema.GetField(field).ValueType);
                GetElement(new ElementId(e.ElementId))?.RestoreEntity(entity);
            }
        }
    }

    public class ElementSet : IEnumerable<Element>
    {
        private readonly List<Element> _elements = new();
        public void Insert(Element element) => _elements.Add(element);
        public int Size => _elements.Count;
        public IEnumerator<Element> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CategorySet : IEnumerable<Category>
    {
        private readonly List<Category> _categories = new();
        public IEnumerator<Category> GetEnumerator() => _categories.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class ElementFilter
    {
        public abstract bool PassesElement(Element element);
    }

    public class ElementCategoryFilter : ElementFilter
    {
        private readonly ElementId _categoryId;
        public ElementCategoryFilter(BuiltInCategory category) => _categoryId = new ElementId(category);
        public override bool PassesElement(Element element) => element.Category?.Id == _categoryId;
    }

    /// <summary>Filters narrow the collector in place and return it, as in Revit.</summary>
    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        private readonly List<Func<Element, bool>> _filters = new();
        private readonly Document _document;

        public FilteredElementCollector(Document document) => _document = document;

        public FilteredElementCollector OfClass(Type type) => Where(type.IsInstanceOfType);
        public FilteredElementCollector OfCategory(BuiltInCategory category) => Where(new ElementCategoryFilter(category).PassesElement);
        public FilteredElementCollector WherePasses(ElementFilter filter) => Where(filter.PassesElement);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => e is not ElementType);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => e.OwnerViewId == ElementId.InvalidElementId);

        public FilteredElementCollector Excluding(ICollection<ElementId> idsToExclude)
        {
            var ids = idsToExclude.ToHashSet();
            return Where(e => !ids.Contains(e.Id));
        }

        public IList<Element> ToElements() => this.ToList();
        public ICollection<ElementId> ToElementIds() => this.Select(e => e.Id).ToList();

        public IEnumerator<Element> GetEnumerator() => _document.Elements.Where(e => _filters.All(f => f(e))).ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }

        private FilteredElementCollector Where(Func<Element, bool> filter)
        {
            _filters.Add(filter);
            return this;
        }
    }

    public class SaveOptions : IDisposable
    {
        public void Dispose() { }
    }

    public static class OptionalFunctionalityUtils
    {
        /// <summary>
        /// Both are fixed to true in this stub; Revit reports whether the IFC and Navisworks
        /// exporters are actually installed.
        /// </summary>
        public static bool IsIFCAvailable() => true;
        public static bool IsNavisworksExporterAvailable() => true;
    }

    public enum ChangePriority { Annotations, DetailComponents, FloorsRoofsStructuralWalls, FreeFormElements, GridsLevelsReferencePlanes, InteriorWalls, MEPAccessoriesFittingsSegmentsWires, MEPCalculations, MEPFixtures, MEPSystems, Massing, RoomsSpacesZones, Rebar, Structure, Views }

    public class AddInId
    {
        public AddInId(Guid value) => Value = value;
        public Guid Value { get; }
        public Guid GetGUID() => Value;
    }

    public class UpdaterId : IEquatable<UpdaterId>
    {
        public UpdaterId(AddInId addInId, Guid updaterGuid) { AddInId = addInId; UpdaterGuid = updaterGuid; }
        public AddInId AddInId { get; }
        public Guid UpdaterGuid { get; }
        public Guid GetGUID() => UpdaterGuid;
        public bool Equals(UpdaterId other) => other is not null && other.UpdaterGuid == UpdaterGuid && other.AddInId.Value == AddInId.Value;
        public override bool Equals(object obj) => Equals(obj as UpdaterId);
        public override int GetHashCode() => UpdaterGuid.GetHashCode();
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class UpdaterData
    {
        private readonly Transaction _transaction;
        internal UpdaterData(Transaction transaction) => _transaction = transaction;
        public Document GetDocument() => _transaction.Document;
        public ICollection<ElementId> GetAddedElementIds() => _transaction.Added.Select(e => e.Id).ToList();
        public ICollection<ElementId> GetModifiedElementIds() => _transaction.Modified.Select(e => e.Id).ToList();
        public ICollection<ElementId> GetDeletedElementIds() => _transaction.Deleted.Select(e => e.Id).ToList();
    }

    /// <summary>
    /// Registered updaters run when a transaction commits, if an added, changed or deleted element passes one of their
    /// triggers.
    /// </summary>
    public static class UpdaterRegistry
    {
        private static readonly List<(IUpdater Updater, List<(ElementFilter Filter, ChangeType Change)> Triggers)> Updaters = new();

        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            // isOptional is not kept here; Revit uses it to decide whether to warn when a document
            // that relied on the updater opens without it.
            if (IsUpdaterRegistered(updater.GetUpdaterId())) throw new InvalidOperationException("The updater is already registered.");
            Updaters.Add((updater, new()));
        }

        public static bool IsUpdaterRegistered(UpdaterId id) => Updaters.Any(x => x.Updater.GetUpdaterId().Equals(id));

        public static void UnregisterUpdater(UpdaterId id) => Updaters.RemoveAll(x => x.Updater.GetUpdaterId().Equals(id));

        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change)
        {
            var entry = Updaters.FirstOrDefault(x => x.Updater.GetUpdaterId().Equals(id));
            if (entry.Updater is null) throw new ArgumentException("The updater is not registered.", nameof(id));
            entry.Triggers.Add((filter, change));
        }

        internal static void Run(Transaction transaction)
        {
            bool Fires((ElementFilter Filter, ChangeType Change) trigger) =>
                transaction.Added.Any(e => trigger.Filter.PassesElement(e) && trigger.Change.Matches(true, false))
                || transaction.Modified.Any(e => trigger.Filter.PassesElement(e) && trigger.Change.Matches(false, false))
                || transaction.Deleted.Any(e => trigger.Filter.PassesElement(e) && trigger.Change.Matches(false, true));

            foreach (var (updater, triggers) in Updaters.ToList().OrderBy(x => x.Updater.GetChangePriority()))
            {
                if (triggers.Any(Fires)) updater.Execute(new UpdaterData(transaction));
            }
        }
    }

    internal static class Png
    {
        /// <summary>A white RGB PNG of the given size.</summary>
        public static byte[] Blank(int width, int height)
        {
            var raw = new byte[(width * 3 + 1) * height];
            for (var i = 0; i < raw.Length; i++) raw[i] = i % (width * 3 + 1) == 0 ? (byte)0 : (byte)255;
            using var compressed = new MemoryStream();
            using (var zlib = new System.IO.Compression.ZLibStream(compressed, System.IO.Compression.CompressionLevel.Optimal, true)) zlib.Write(raw);

            using var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var header = new byte[13];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header, width);
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
            header[8] = 8; header[9] = 2;
            Chunk(png, "IHDR", header);
            Chunk(png, "IDAT", compressed.ToArray());
            Chunk(png, "IEND", Array.Empty<byte>());
            return png.ToArray();
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            var typed = System.Text.Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
            var buffer = new byte[4];
            System.Buffers.Binary.BinaryPrimitives.WriteInt32BigEndian(buffer, data.Length);
            stream.Write(buffer);
            stream.Write(typed);
            System.Buffers.Binary.BinaryPrimitives.WriteUInt32BigEndian(buffer, Crc(typed));
            stream.Write(buffer);
        }

        private static uint Crc(byte[] data)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in data)
            {
                crc ^= b;
                for (var k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
            }
            return crc ^ 0xFFFFFFFFu;
        }
    }
}

namespace Autodesk.Revit.DB.Architecture
{
    public class Room : SpatialElement
    {
        public Room(Document document, Level level) : base(document, BuiltInCategory.OST_Rooms) => LevelId = level?.Id ?? ElementId.InvalidElementId;
        public Level Level => Document.GetElement(LevelId) as Level;
    }
}

namespace Autodesk.Revit.DB.Collaborate
{
    /// <summary>Not a public Revit type: the plug-in reaches Revit's local cache of cloud models through it.</summary>
    public static class LocalCloudCache
    {
        public static string getModel(Guid projectGuid, Guid modelGuid) =>
            System.IO.Path.Combine(System.IO.Path.GetTempPath(), "RevitCloudCache", projectGuid.ToString(), modelGuid + ".rvt");
    }
}

namespace Autodesk.Revit.Exceptions
{
    public class ModificationOutsideTransactionException : InvalidOperationException
    {
        public ModificationOutsideTransactionException(string message) : base(message) { }
    }

    public class WrongUserException : InvalidOperationException
    {
        public WrongUserException(string message) : base(message) { }
    }
}

namespace Autodesk.Revit.Attributes
{
    public enum TransactionMode { Manual = 1, ReadOnly = 2 }

    [AttributeUsage(AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public TransactionAttribute(TransactionMode mode) => Mode = mode;
        public TransactionMode Mode { get; }
    }
}
