// Stand-in for Autodesk.Revit.DB export options, links and external resources, and Autodesk.Revit.DB.ExternalService
// (RevitAPI.dll ships with Revit; not served): only the members the plug-in calls. Links made from an external resource
// reference are loaded, as in Revit, by the registered external resource server that owns the reference.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExternalService;

namespace Autodesk.Revit.DB
{
    public enum IFCVersion { Default, IFC2x2, IFC2x3, IFC2x3CV2, IFC4, IFC4RV, IFC4DTV }

    public class IFCExportOptions : IDisposable
    {
        internal Dictionary<string, string> Options { get; } = new();
        public bool ExportBaseQuantities { get; set; }
        public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId;
        public IFCVersion FileVersion { get; set; }
        public int SpaceBoundaryLevel { get; set; }
        public bool WallAndColumnSplitting { get; set; }
        /// <summary>
        /// In this stub the values are only stored and no export reads them, while Revit's IFC
        /// exporter takes them as export settings.
        /// </summary>
        public void AddOption(string name, string value) => Options[name] = value;
        /// <summary>
        /// Dispose does nothing in this stub; in Revit, disposing the options releases the native
        /// object behind them.
        /// </summary>
        public void Dispose() { }
    }

    public enum NavisworksCoordinates { Internal, Shared }
    public enum NavisworksExportScope { Model, View, SelectedElements }

    public class NavisworksExportOptions : IDisposable
    {
        public bool ConvertElementProperties { get; set; }
        public bool ConvertLights { get; set; }
        public bool ConvertLinkedCADFormats { get; set; }
        public NavisworksCoordinates Coordinates { get; set; }
        public bool DivideFileIntoLevels { get; set; }
        public bool ExportLinks { get; set; }
        public bool ExportParts { get; set; }
        public bool ExportRoomAsAttribute { get; set; }
        public bool ExportRoomGeometry { get; set; }
        public NavisworksExportScope ExportScope { get; set; }
        public bool ExportUrls { get; set; }
        public bool FindMissingMaterials { get; set; }
        public ElementId ViewId { get; set; } = ElementId.InvalidElementId;
        public void Dispose() { }
    }

    public class DWGImportOptions { }

    public class RevitLinkOptions
    {
        public RevitLinkOptions(bool relative) => IsRelative = relative;
        public bool IsRelative { get; }
    }

    public enum LinkLoadResultType { LinkLoaded, LinkNotFound, LinkNotLoaded }
    public enum LinkedFileStatus { Loaded, NotFound, Unloaded }

    public class LinkLoadResult
    {
        internal LinkLoadResult(ElementId elementId, bool loaded) { ElementId = elementId; LoadResult = loaded ? LinkLoadResultType.LinkLoaded : LinkLoadResultType.LinkNotFound; }
        public ElementId ElementId { get; }
        public LinkLoadResultType LoadResult { get; }
    }

    /// <summary>Common to CAD and Revit link types: the linked local file and the reference it came from.</summary>
    public abstract class LinkType : ElementType
    {
        protected LinkType(Document document, string familyName, string name) : base(document, familyName, name) { }

        internal string Path { get; set; }
        internal ExternalResourceReference Reference { get; set; }

        /// <summary>
        /// Here the status only shows whether the stored local file exists, so a deleted file reads
        /// NotFound even while the link is loaded. Revit reports the link's own load state, which
        /// also includes Unloaded.
        /// </summary>
        public LinkedFileStatus GetLinkedFileStatus() => System.IO.File.Exists(Path) ? LinkedFileStatus.Loaded : LinkedFileStatus.NotFound;

        internal bool LoadFrom(ExternalResourceReference reference, ExternalResourceType type)
        {
            var (oldPath, oldReference) = (Path, Reference);
            Document.Modifying(this, () => (Path, Reference) = (oldPath, oldReference));
            Reference = reference;
            Path = ExternalResourceLoader.Load(reference, type) ?? Path;
            return GetLinkedFileStatus() == LinkedFileStatus.Loaded;
        }
    }

    public class CADLinkType : LinkType
    {
        internal CADLinkType(Document document, string name) : base(document, "Linked DWG", name) { }

        public LinkLoadResult LoadFrom(ExternalResourceReference resourceReference) =>
            new LinkLoadResult(Id, LoadFrom(resourceReference, ExternalResourceTypes.BuiltInExternalResourceTypes.CADLink));
    }

    public class ImportInstance : Element
    {
        internal ImportInstance(Document document, CADLinkType type) : base(document, BuiltInCategory.OST_ImportObjectStyles)
        {
            TypeId = type.Id;
            InitializeName(type.Name);
        }
    }

    public class RevitLinkType : LinkType
    {
        private RevitLinkType(Document document, string name) : base(document, "Linked Revit Model", name) { }

        /// <summary>
        /// The options are ignored here, so asking for a relative path changes nothing; in Revit,
        /// RevitLinkOptions.IsRelative decides whether the link path is kept as relative.
        /// </summary>
        public static LinkLoadResult Create(Document document, ExternalResourceReference resourceReference, RevitLinkOptions options) =>
            Create(document, resourceReference, ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink);

        /// <summary>
        /// revitLinkedFilePath, recreateLink and options are all ignored, and the link loads
        /// through the IFC resource server alone. Revit takes revitLinkedFilePath as the Revit file
        /// that holds the converted IFC data.
        /// </summary>
        public static LinkLoadResult CreateFromIFC(Document document, ExternalResourceReference resourceReference, string revitLinkedFilePath, bool recreateLink, RevitLinkOptions options) =>
            Create(document, resourceReference, ExternalResourceTypes.BuiltInExternalResourceTypes.IFCLink);

        private static LinkLoadResult Create(Document document, ExternalResourceReference reference, ExternalResourceType type)
        {
            document.RequireTransaction();
            var linkType = new RevitLinkType(document, System.IO.Path.GetFileName(reference.InSessionPath ?? string.Empty));
            return new LinkLoadResult(linkType.Id, linkType.LoadFrom(reference, type));
        }
    }

    public class RevitLinkInstance : Element
    {
        private RevitLinkInstance(Document document, RevitLinkType type) : base(document, BuiltInCategory.OST_RvtLinks)
        {
            TypeId = type.Id;
            InitializeName(type.Name);
        }

        public static RevitLinkInstance Create(Document document, ElementId revitLinkTypeId)
        {
            document.RequireTransaction();
            var type = document.GetElement(revitLinkTypeId) as RevitLinkType ?? throw new ArgumentException("Not a Revit link type.", nameof(revitLinkTypeId));
            return new RevitLinkInstance(document, type);
        }
    }

    public class ModelPath
    {
        internal ModelPath(string path) => Path = path;
        internal string Path { get; }
    }

    public static class ModelPathUtils
    {
        public static ModelPath ConvertUserVisiblePathToModelPath(string strPath) => new ModelPath(strPath);
        public static string ConvertModelPathToUserVisiblePath(ModelPath path) => path.Path;
    }

    /// <summary>Revit's GuidEnum: a value compared by its Guid.</summary>
    public class GuidEnum : IEquatable<GuidEnum>
    {
        protected GuidEnum(Guid guid) => Guid = guid;
        public Guid Guid { get; }
        public bool Equals(GuidEnum other) => other is not null && Guid == other.Guid;
        public override bool Equals(object obj) => Equals(obj as GuidEnum);
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(GuidEnum a, GuidEnum b) => a?.Equals(b) ?? b is null;
        public static bool operator !=(GuidEnum a, GuidEnum b) => !(a == b);
    }

    public class ExternalResourceType : GuidEnum
    {
        public ExternalResourceType(Guid guid) : base(guid) { }
    }

    public class ExternalResourceTypes
    {
        public class BuiltInExternalResourceTypes
        {
            public static ExternalResourceType CADLink { get; } = new(new Guid("a5b7dcb3-b6e6-4b56-9a7b-b1a4b4c00001"));
            public static ExternalResourceType IFCLink { get; } = new(new Guid("a5b7dcb3-b6e6-4b56-9a7b-b1a4b4c00002"));
            public static ExternalResourceType RevitLink { get; } = new(new Guid("a5b7dcb3-b6e6-4b56-9a7b-b1a4b4c00003"));
        }
    }

    public class ExternalResourceReference
    {
        private readonly Dictionary<string, string> _referenceMap;

        public ExternalResourceReference(Guid serverId, IDictionary<string, string> referenceMap, string versionInfo, string inSessionPath)
        {
            ServerId = serverId;
            _referenceMap = new Dictionary<string, string>(referenceMap);
            Version = versionInfo;
            InSessionPath = inSessionPath;
        }

        public Guid ServerId { get; }
        public string Version { get; }
        public string InSessionPath { get; }
        public IDictionary<string, string> GetReferenceInformation() => new Dictionary<string, string>(_referenceMap);
    }

    public enum ExternalResourceLoadStatus { Uninitialized, Failure, Success, ResourceAlreadyCurrent }
    public enum ResourceVersionStatus { Current, OutOfDate, Unknown }

    public class ExternalResourceLoadContent
    {
        public ExternalResourceLoadStatus LoadStatus { get; set; }
        public string Version { get; set; }
    }

    public class LinkLoadContent : ExternalResourceLoadContent
    {
        private ModelPath _path;
        public void SetLinkDataPath(ModelPath path) => _path = path;
        public ModelPath GetLinkDataPath() => _path;
    }

    public class ExternalResourceLoadContext { }
    public class ExternalResourceBrowserData { }
    public class ExternalResourceServerExtensions { }

    public interface IExternalResourceServer : IExternalServer
    {
        bool AreSameResources(IDictionary<string, string> reference1, IDictionary<string, string> reference2);
        string GetIconPath();
        string GetInSessionPath(ExternalResourceReference reference, string originalDisplayPath);
        string GetShortName();
        ResourceVersionStatus GetResourceVersionStatus(ExternalResourceReference reference);
        void GetTypeSpecificServerOperations(ExternalResourceServerExtensions extensions);
        bool IsResourceWellFormed(ExternalResourceReference extRef);
        void LoadResource(Guid loadRequestId, ExternalResourceType resourceType, ExternalResourceReference desiredResource, ExternalResourceLoadContext loadContext, ExternalResourceLoadContent loadResults);
        void SetupBrowserData(ExternalResourceBrowserData browseData);
        bool SupportsExternalResourceType(ExternalResourceType type);
    }

    internal static class ExternalResourceLoader
    {
        /// <summary>The local path the owning server loads the reference to, or null when no server loads it.</summary>
        public static string Load(ExternalResourceReference reference, ExternalResourceType type)
        {
            var service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
            if (service.GetServer(reference.ServerId) is not IExternalResourceServer server
                || !server.SupportsExternalResourceType(type) || !server.IsResourceWellFormed(reference))
                return null;

            var content = new LinkLoadContent();
            server.LoadResource(Guid.NewGuid(), type, reference, new ExternalResourceLoadContext(), content);
            return content.LoadStatus == ExternalResourceLoadStatus.Success && content.GetLinkDataPath() is { } path
                ? ModelPathUtils.ConvertModelPathToUserVisiblePath(path)
                : null;
        }
    }
}

namespace Autodesk.Revit.DB.ExternalService
{
    public class ExternalServiceId : GuidEnum
    {
        public ExternalServiceId(Guid guid) : base(guid) { }
    }

    public class ExternalServices
    {
        public class BuiltInExternalServices
        {
            public static ExternalServiceId ExternalResourceService { get; } = new(new Guid("a5b7dcb3-b6e6-4b56-9a7b-b1a4b4c10001"));
        }
    }

    public interface IExternalServer
    {
        string GetDescription();
        string GetInformationLink();
        string GetName();
        Guid GetServerId();
        ExternalServiceId GetServiceId();
        string GetVendorId();
    }

    public class ExternalService
    {
        private readonly List<IExternalServer> _servers = new();

        internal ExternalService(ExternalServiceId serviceId) => ServiceId = serviceId;

        public ExternalServiceId ServiceId { get; }

        public void AddServer(IExternalServer server)
        {
            if (server.GetServiceId() != ServiceId) throw new ArgumentException("The server belongs to another service.", nameof(server));
            if (GetServer(server.GetServerId()) is not null) throw new ArgumentException("A server with this id is already registered.", nameof(server));
            _servers.Add(server);
        }

        public void RemoveServer(Guid serverId) => _servers.RemoveAll(x => x.GetServerId() == serverId);
        public IExternalServer GetServer(Guid serverId) => _servers.FirstOrDefault(x => x.GetServerId() == serverId);
        public IList<Guid> GetRegisteredServerIds() => _servers.Select(x => x.GetServerId()).ToList();
    }

    public static class ExternalServiceRegistry
    {
        private static readonly ExternalService ResourceService = new(ExternalServices.BuiltInExternalServices.ExternalResourceService);

        /// <summary>
        /// Only the external resource service exists in this stub, so any other id gives null;
        /// Revit has several built-in external services.
        /// </summary>
        public static ExternalService GetService(ExternalServiceId serviceId) => serviceId == ResourceService.ServiceId ? ResourceService : null;
    }
}
