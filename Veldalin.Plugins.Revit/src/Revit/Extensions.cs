/*
 * Geometry helpers and an external resource server for Revit links. The XYZ, bounding box and
 * collector extensions convert units, clip or combine boxes, and filter elements by class. Revit
 * asks VeldalinResourceServer whether references are well formed and equal. For each link load,
 * the server reads fileName and downloadUrl from the reference and downloads the file into the
 * temp folder, sending progress messages through PluginHost.Messenger. It then hands the local
 * model path back to Revit.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExternalService;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Resources;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Revit
{
  public static class XyzExtensions
  {
    /// <summary>
    /// Converts each coordinate separately with the double ToMeters extension.
    /// </summary>
    public static XYZ ToMeters(this XYZ xyz)
    {
      return new XYZ(xyz.X.ToMeters(), xyz.Y.ToMeters(), xyz.Z.ToMeters());
    }
  }

  internal static class BoundingBoxExtensions
  {
    /// <summary>
    /// Clips the box to axis-aligned section planes. A plane facing the negative direction of an
    /// axis moves Max on that axis to the plane; one facing positive moves Min. For a box spanning
    /// X 0 to 10 and a plane at X 4 with direction (-1,0,0), Max.X becomes 4, leaving 0 to 4. Only
    /// exact ±1 components match, and they are tested X before Y before Z, so a tilted plane
    /// changes nothing.
    /// </summary>
    public static void AdjustToSectionPlanes(this BoundingBoxXYZ boundingBox, IEnumerable<BcfClippingPlane> sections)
    {
      foreach (var section in sections)
      {
        // The plane location is converted using the section's own unit before it replaces a box
        // coordinate.
        var sectionLocation = section.Location.ToXYZ(section.Unit);

        if (section.Direction.X == -1)
        {
          boundingBox.Max = new XYZ(sectionLocation.X, boundingBox.Max.Y, boundingBox.Max.Z);
        }
        else if (section.Direction.X == 1)
        {
          boundingBox.Min = new XYZ(sectionLocation.X, boundingBox.Min.Y, boundingBox.Min.Z);
        }
        else if (section.Direction.Y == -1)
        {
          boundingBox.Max = new XYZ(boundingBox.Max.X, sectionLocation.Y, boundingBox.Max.Z);
        }
        else if (section.Direction.Y == 1)
        {
          boundingBox.Min = new XYZ(boundingBox.Min.X, sectionLocation.Y, boundingBox.Min.Z);
        }
        else if (section.Direction.Z == -1)
        {
          boundingBox.Max = new XYZ(boundingBox.Max.X, boundingBox.Max.Y, sectionLocation.Z);
        }
        else if (section.Direction.Z == 1)
        {
          boundingBox.Min = new XYZ(boundingBox.Min.X, boundingBox.Min.Y, sectionLocation.Z);
        }
      }
    }

    /// <summary>
    /// Returns the other box when one is null, and null when both are. Otherwise it builds a new
    /// box from the componentwise minimum and maximum. For example, Min (0,0,0) Max (1,1,1) merged
    /// with Min (-1,2,0) Max (3,3,3) gives Min (-1,0,0) Max (3,3,3).
    /// </summary>
    public static BoundingBoxXYZ Merge(this BoundingBoxXYZ a, BoundingBoxXYZ b)
    {
      if (b == null)
      {
        return a;
      }
      else if (a == null)
      {
        return b;
      }

      return new BoundingBoxXYZ
      {
        Min = new XYZ(
          Math.Min(a.Min.X, b.Min.X),
          Math.Min(a.Min.Y, b.Min.Y),
          Math.Min(a.Min.Z, b.Min.Z)),

        Max = new XYZ(
          Math.Max(a.Max.X, b.Max.X),
          Math.Max(a.Max.Y, b.Max.Y),
          Math.Max(a.Max.Z, b.Max.Z))
      };
    }
  }

  internal static class FilteredElementCollectorExtensions
  {
    /// <summary>
    /// A null collector yields null through the null-conditional call.
    /// </summary>
    public static FilteredElementCollector OfClass<T>(this FilteredElementCollector collector) where T : Element
    {
      return collector?.OfClass(typeof(T));
    }

    public static IEnumerable<T> OfType<T>(this FilteredElementCollector collector) where T : Element
    {
      return OfClass<T>(collector).Cast<T>();
    }
  }

  internal class VeldalinResourceServer : IExternalResourceServer, IExternalServer
  {
    /// <summary>
    /// Fixed id that ties references to this server; IsResourceWellFormed rejects references
    /// carrying any other id.
    /// </summary>
    public static Guid ServerId { get; } = new Guid("f2088bea-4d66-45d2-a506-378354ed0e24");

    /// <summary>
    /// Returns false when either reference lacks one of the five required keys; file name and
    /// download URL are not compared.
    /// </summary>
    public bool AreSameResources(IDictionary<string, string> reference1, IDictionary<string, string> reference2)
    {
      if (!ValidateReferenceData(reference1) || !ValidateReferenceData(reference2))
      {
        return false;
      }

      // Two references count as the same resource when company, project and document all match.
      if (reference1["companyId"] != reference2["companyId"])
      {
        return false;
      }

      if (reference1["projectId"] != reference2["projectId"])
      {
        return false;
      }

      if (reference1["documentId"] != reference2["documentId"])
      {
        return false;
      }

      return true;
    }

    public string GetDescription()
    {
      return "Veldalin Documents server.";
    }

    public string GetIconPath()
    {
      return Resources.Icons.GetIconPath("Veldalin.ico");
    }

    public string GetInformationLink()
    {
      return string.Empty;
    }

    public string GetInSessionPath(ExternalResourceReference reference, string originalDisplayPath)
    {
      return originalDisplayPath;
    }

    public string GetName()
    {
      return "Veldalin Documents";
    }

    public ResourceVersionStatus GetResourceVersionStatus(ExternalResourceReference reference)
    {
      return ResourceVersionStatus.Current;
    }

    public Guid GetServerId()
    {
      return ServerId;
    }

    public ExternalServiceId GetServiceId()
    {
      return ExternalServices.BuiltInExternalServices.ExternalResourceService;
    }

    public string GetShortName()
    {
      return "veldalin";
    }

    public void GetTypeSpecificServerOperations(ExternalResourceServerExtensions extensions)
    {
    }

    public string GetVendorId()
    {
      return "PRCR";
    }

    /// <summary>
    /// The server id is checked first, so references belonging to other servers are rejected before
    /// their data is read.
    /// </summary>
    public bool IsResourceWellFormed(ExternalResourceReference extRef)
    {
      if (extRef.ServerId != ServerId)
      {
        return false;
      }

      var reference = extRef.GetReferenceInformation();
      return ValidateReferenceData(reference);
    }

    public void LoadResource(Guid loadRequestId, ExternalResourceType resourceType, ExternalResourceReference desiredResource, ExternalResourceLoadContext loadContext, ExternalResourceLoadContent loadResults)
    {
      // Failure is set up front, so every early return, and any content other than link content,
      // reports a failed load.
      loadResults.LoadStatus = ExternalResourceLoadStatus.Failure;
      if ((loadResults as LinkLoadContent) is LinkLoadContent result)
      {
        var reference = desiredResource.GetReferenceInformation();
        var fileName = reference["fileName"];
        var downloadUrl = reference["downloadUrl"];

        var tempFolder = Path.GetFullPath(Path.GetTempPath());
        // GetFullPath resolves segments such as .. inside fileName, so the containment check below
        // sees the real target; a name that resolves outside the temp folder ends the load.
        var localPath = Path.GetFullPath(Path.Combine(tempFolder, fileName));
        if (!IsInsideFolder(tempFolder, localPath))
        {
          return;
        }

        // Creates any subfolders named in fileName before the download writes to localPath.
        Directory.CreateDirectory(Path.GetDirectoryName(localPath));

        if (!GetCloudFile(fileName, downloadUrl, localPath))
        {
          return;
        }

        var modelPath = ModelPathUtils.ConvertUserVisiblePathToModelPath(localPath);
        result.SetLinkDataPath(modelPath);

        // Success is reported, with the requested version, only after the file is on disk and the
        // model path is set.
        result.Version = desiredResource.Version;
        result.LoadStatus = ExternalResourceLoadStatus.Success;
      }
    }

    public void SetupBrowserData(ExternalResourceBrowserData browseData)
    {
    }

    public bool SupportsExternalResourceType(ExternalResourceType type)
    {
      // Only CAD, IFC and Revit links are offered to this server.
      return type == ExternalResourceTypes.BuiltInExternalResourceTypes.CADLink
        || type == ExternalResourceTypes.BuiltInExternalResourceTypes.IFCLink
        || type == ExternalResourceTypes.BuiltInExternalResourceTypes.RevitLink;
    }

    /// <summary>
    /// Requires all five keys to be present; values are not checked, so empty strings pass.
    /// </summary>
    private bool ValidateReferenceData(IDictionary<string, string> data)
    {
      if (!data.ContainsKey("companyId"))
      {
        return false;
      }

      if (!data.ContainsKey("projectId"))
      {
        return false;
      }

      if (!data.ContainsKey("documentId"))
      {
        return false;
      }

      if (!data.ContainsKey("fileName"))
      {
        return false;
      }

      if (!data.ContainsKey("downloadUrl"))
      {
        return false;
      }

      return true;
    }

    private static bool IsInsideFolder(string folder, string path)
    {
      // Appending a separator stops a folder whose name merely starts with the temp folder's name
      // from counting as inside it; case is ignored.
      var root = folder.EndsWith(Path.DirectorySeparatorChar) ? folder : folder + Path.DirectorySeparatorChar;
      return path.StartsWith(root, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Wraps the download in start and stop progress messages. The finally block sends the stop
    /// message even when the download throws, and the exception then reaches LoadResource.
    /// </summary>
    private static bool GetCloudFile(string fileName, string downloadUrl, string localPath)
    {
      try
      {
        PluginHost.Messenger.Send(new ProgressStartedMessage
        {
          FileName = fileName,
          Message = string.Format(CultureInfo.CurrentCulture, Strings.DownloadingFile, fileName)
        });
        // LoadResource is synchronous, so the calling thread blocks until the download task
        // finishes; GetResult rethrows the task's exception directly.
        Task.Run(async () => await PluginHost.Api.Storage.GetFileAsync(downloadUrl, localPath).ConfigureAwait(false)).GetAwaiter().GetResult();
      }
      finally
      {
        PluginHost.Messenger.Send<ProgressStoppedMessage>();
      }

      return true;
    }
  }
}
