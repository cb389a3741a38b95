/*
 * Extension methods on Revit UIDocument and Document that the plugin uses for model edits, element
 * lookups, IFC and NWC export, saving and linking. Every model change goes through
 * WithTransaction, which starts a named transaction, runs the delegate, commits, and rolls back if
 * the delegate throws before the commit ends the transaction. Export settings and the file URL are
 * stored as extensible storage entities on the project information element, so the getters read
 * back what SetExportIFCSettings, SetExportNWCSettings and SetFileUrl wrote. Export and save
 * methods report outcomes as SaveResult values and log unexpected exceptions instead of throwing
 * them.
 */
using Autodesk.Revit.Exceptions;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB.Collaborate;
using System.Reflection;

namespace Veldalin.Plugins.Revit;

internal static class DocumentExtensions
{
    /// <summary>
    /// Creation and naming share one transaction, so if any step throws, WithTransaction rolls the
    /// new view back and the exception reaches the caller; if the transaction cannot start, the
    /// result is null.
    /// </summary>
    public static View3D CreateIsometricView(this UIDocument document, string name, ViewDiscipline viewDiscipline, ViewFamilyType viewFamilyType)
    {
        return document.WithTransaction(Resources.Strings.TransactionCreateIsometricView, () =>
        {
            var view = View3D.CreateIsometric(document.Document, viewFamilyType.Id);
            view.Name = name;
            view.Discipline = viewDiscipline;
            return view;
        });
    }

    /// <summary>
    /// The checks run in order: NotImplemented when the IFC exporter is unavailable, then
    /// InvalidView when the active view is not 3D, before anything is written to the document.
    /// </summary>
    public static SaveResult ExportIFC(this UIDocument document, string exportPath, SaveSettings settings)
    {
        if (!OptionalFunctionalityUtils.IsIFCAvailable())
            return SaveResult.NotImplemented;

        if (document.ActiveView is not View3D)
            return SaveResult.InvalidView;

        var exportSettings = new ExportIfcSettings(settings);
        // The parsed settings are stored in their own transaction, which commits before the export
        // transaction below starts, so the two never nest.
        document.SetExportIFCSettings(exportSettings);

        // If the transaction cannot start, WithTransaction returns the default SaveResult value
        // and the export never runs.
        return document.WithTransaction(Resources.Strings.TransactionExportIfc, () =>
        {
            try
            {
                using var options = new IFCExportOptions
                {
                    ExportBaseQuantities = exportSettings.ExportBaseQuantities,
                    FilterViewId = document.ActiveView.Id,
                    FileVersion = IFCVersion.IFC4RV,
                    SpaceBoundaryLevel = exportSettings.SpaceBoundaryLevel,
                    WallAndColumnSplitting = exportSettings.WallAndColumnSplitting
                };

                // The flag travels as a named string option holding the bool's text form, e.g.
                // "True".
                options.AddOption("ExportIFCCommonPropertySets", $"{exportSettings.ExportIFCCommonPropertySets}");
            
                // Success needs both a true return from Export and the file actually present at
                // exportPath; the path is split because Export takes a folder and a file name
                // separately.
                if(document.Document.Export(Path.GetDirectoryName(exportPath), Path.GetFileName(exportPath), options) && File.Exists(exportPath))
                    return SaveResult.Success;
            }
            catch (WrongUserException)
            {
                // A WrongUserException maps to WrongUser without logging; any other exception is
                // logged and falls through to Error.
                return SaveResult.WrongUser;
            }
            catch (Exception exception)
            {
                PluginHost.Log.Error(exception);
            }

            return SaveResult.Error;
        });
    }

    /// <summary>
    /// Same availability and 3D-view checks as ExportIFC, but the export itself runs outside a
    /// transaction, and success is judged only by whether the file exists afterwards.
    /// </summary>
    public static SaveResult ExportNWC(this UIDocument document, string exportPath, SaveSettings settings)
    {
        if (!OptionalFunctionalityUtils.IsNavisworksExporterAvailable())
            return SaveResult.NotImplemented;

        if (document.ActiveView is not View3D)
            return SaveResult.InvalidView;

        var exportSettings = new ExportNwcSettings(settings);
        document.SetExportNWCSettings(exportSettings);

        try
        {
            using var options = new NavisworksExportOptions
            {
                ConvertElementProperties = exportSettings.ConvertElementProperties,
                ConvertLights = exportSettings.ConvertLights,
                ConvertLinkedCADFormats = exportSettings.ConvertLinkedCADFormats,
                Coordinates = exportSettings.Coordinates == "shared" ? NavisworksCoordinates.Shared : NavisworksCoordinates.Internal,
                DivideFileIntoLevels = exportSettings.DivideFileIntoLevels,
                ExportLinks = exportSettings.ExportLinks,
                ExportParts = exportSettings.ExportParts,
                ExportRoomAsAttribute = exportSettings.ExportRoomAsAttribute,
                ExportRoomGeometry = exportSettings.ExportRoomGeometry,
                ExportScope = NavisworksExportScope.View,
                ExportUrls = exportSettings.ExportUrls,
                FindMissingMaterials = exportSettings.FindMissingMaterials,
                ViewId = document.ActiveView.Id,
            };
            
            document.Document.Export(Path.GetDirectoryName(exportPath), Path.GetFileName(exportPath), options);

            if (File.Exists(exportPath))
                return SaveResult.Success;
        }
        catch (WrongUserException)
        {
            return SaveResult.WrongUser;
        }
        catch (Exception exception)
        {
            PluginHost.Log.Error(exception);
        }

        return SaveResult.Error;
    }

    public static T? FindElement<T>(this UIDocument document, Func<T, bool> predicate) where T : Element
    {
        return document.Document.FindElement(predicate);
    }

    /// <summary>
    /// Returns the first element of type T, in collector order, that matches the predicate; any
    /// exception is logged and the result is null.
    /// </summary>
    public static T? FindElement<T>(this Document document, Func<T, bool> predicate) where T : Element
    {
        try
        {
            using var filteredElementCollector = new FilteredElementCollector(document);
            return filteredElementCollector.OfType<T>().FirstOrDefault(predicate);
        }
        catch (Exception exception)
        {
            PluginHost.Log.Error(exception);
        }

        return default;
    }

    public static IEnumerable<T> FindElements<T>(this UIDocument document, Func<T, bool>? predicate = null, ICollection<ElementId>? idsToExclude = null) where T : Element
    {
        return document.Document.FindElements(predicate, idsToExclude);
    }

    /// <summary>
    /// A null predicate returns every element of type T; failures are logged and yield an empty
    /// sequence, never null.
    /// </summary>
    public static IEnumerable<T> FindElements<T>(this Document document, Func<T, bool>? predicate = null, ICollection<ElementId>? idsToExclude = null) where T : Element
    {
        try
        {
            using var filteredElementCollector = new FilteredElementCollector(document);

            // Exclusion is applied only when there are ids to exclude, so a null or empty
            // collection leaves the collector unchanged.
            if (idsToExclude is { Count: > 0 })
                filteredElementCollector.Excluding(idsToExclude);
            
            // ToList runs the query now, while the collector is still alive; a lazy sequence would
            // be enumerated after the using statement has disposed it.
            return predicate is null
                ? filteredElementCollector.OfType<T>().ToList()
                : filteredElementCollector.OfType<T>().Where(predicate).ToList();
        }
        catch (Exception exception)
        {
            PluginHost.Log.Error(exception);
        }

        return Array.Empty<T>();
    }

    /// <summary>
    /// Reads the stored IFC settings entity from the project information; a null Document or any
    /// exception (logged at Debug level) yields a new settings object with its default values.
    /// </summary>
    public static ExportIfcSettings GetExportIFCSettings(this UIDocument document)
    {
        try
        {
            if(document.Document is not null)
                using (var exportSettingsEntity = new ExportIfcEntity(document.Document.ProjectInformation))
                    return exportSettingsEntity.Entity;
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }

        return new ExportIfcSettings();
    }

    public static ExportNwcSettings GetExportNWCSettings(this UIDocument document)
    {
        try
        {
            if(document.Document is not null)
                using (var exportSettingsEntity = new ExportNwcEntity(document.Document.ProjectInformation))
                    return exportSettingsEntity.Entity;
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }

        return new ExportNwcSettings();
    }

    /// <summary>
    /// Reuses the view named "Veldalin Issues" if present. Otherwise it creates one from the first
    /// 3D view family type, which opens a transaction. Returns null if no such type exists or on
    /// error.
    /// </summary>
    public static View3D? GetIssuesView(this UIDocument document)
    {
        try
        {
            // The name match is exact and case-sensitive, and the first match is reused.
            if (document.FindElement<View3D>(x => x.Name == "Veldalin Issues") is View3D existingView)
                return existingView;

            if (document.FindElement<ViewFamilyType>(x => x.ViewFamily == ViewFamily.ThreeDimensional) is { } viewFamilyType)
                return document.CreateIsometricView("Veldalin Issues", ViewDiscipline.Coordination, viewFamilyType);
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }

        return null;
    }

    /// <summary>
    /// Shared zero position that GetProjectBasePoint returns when the document is null or the
    /// lookup throws.
    /// </summary>
    private static readonly ProjectPosition EmptyProjectPosition = new(0, 0, 0, 0);

    /// <summary>
    /// Merges the model-space bounding boxes (the view argument is null) of every categorized,
    /// non-type, view-independent element, pairwise with Merge.
    /// </summary>
    public static BoundingBoxXYZ GetModelExtents(this Document document)
    {
        using var fec = new FilteredElementCollector(document).WhereElementIsNotElementType().WhereElementIsViewIndependent();
        return fec
            .Where(e => e.Category != null)
            .Select(e => e.get_BoundingBox(null))
            .Aggregate((a, b) => a.Merge(b))
            ?? new BoundingBoxXYZ(); // Don't want downstream consumer to get NPE
    }        
    
    public static VeldalinFileUrl? GetVeldalinFileUrl(this UIDocument document)
    {
        return document.Document.GetVeldalinFileUrl();
    }
    
    /// <summary>
    /// Returns null when the document is null, the stored string does not parse with
    /// VeldalinFileUrl.TryCreate, or reading throws (logged at Debug level).
    /// </summary>
    public static VeldalinFileUrl? GetVeldalinFileUrl(this Document document)
    {
        try
        {
            if(document is not null)
                using (var fileUrlEntity = new FileUrlEntity(document.ProjectInformation))
                    return VeldalinFileUrl.TryCreate(fileUrlEntity.FileUrl, out var url) ? url : null;
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }
        
        return null;
    }

    /// <summary>
    /// Gives the active project location's position measured at the internal origin, XYZ.Zero.
    /// </summary>
    public static ProjectPosition GetProjectBasePoint(this Document document)
    {
        try
        {
            if (document is not null)
                return document.ActiveProjectLocation.GetProjectPosition(XYZ.Zero);
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }

        return EmptyProjectPosition;
    }

    public static UIView GetUIViewForViewId(this UIDocument document, ElementId viewId)
    {
        // Returns null when no open UI view shows the given view.
        return document.GetOpenUIViews().FirstOrDefault(x => x.ViewId == viewId);
    }

    public static void LinkDWG(this UIDocument document, ExternalResourceReference resourceReference)
    {
        document.WithTransaction(Resources.Strings.TransactionLinkDwg, () =>
        {
            // The DWG is linked from the local copy named by the reference's "cachePath" entry.
            var filepath = resourceReference.GetReferenceInformation()["cachePath"];

            var options = new DWGImportOptions();
            document.Document.Link(filepath, options, document.Document.ActiveView, out var id);

            var link = document.Document.GetElement(id) as ImportInstance;
            // The new import instance leads to its CADLinkType, and LoadFrom then ties that type
            // to the external resource reference rather than to the cached file.
            var type = document.Document.GetElement(link!.GetTypeId()) as CADLinkType;

            type!.LoadFrom(resourceReference);
        });
    }

    public static void LinkIFC(this UIDocument document, ExternalResourceReference resourceReference)
    {
        document.WithTransaction(Resources.Strings.TransactionLinkIfc, () =>
        {
            var linkOptions = new RevitLinkOptions(false);
            // Creates the link type from the IFC resource, then places one instance of it; both
            // steps roll back together if either throws.
            var result = RevitLinkType.CreateFromIFC(document.Document, resourceReference, string.Empty, false, linkOptions);
            RevitLinkInstance.Create(document.Document, result.ElementId);
        });
    }
    
    public static void LinkRVT(this UIDocument document, ExternalResourceReference resourceReference)
    {
        document.WithTransaction(Resources.Strings.TransactionLinkRvt, () =>
        {
            var linkOptions = new RevitLinkOptions(false);
            var result = RevitLinkType.Create(document.Document, resourceReference, linkOptions);
            RevitLinkInstance.Create(document.Document, result.ElementId);
        });
    }

    /// <summary>
    /// Cloud models are saved through the cloud APIs and their locally cached copy is copied out;
    /// other models are saved in place when writable and their file is copied. Both paths overwrite
    /// any existing file at savePath.
    /// </summary>
    public static SaveResult SaveRVT(this UIDocument document, string savePath)
    {
        try
        {
            // If this is a cloud document, save with cloud APIs and copy out to save path
            if (document.Document.IsModelInCloud)
            {
                // Only non-workshared cloud models are saved first; workshared ones are copied as
                // they stand in the local cache.
                if (!document.Document.IsWorkshared)
                    document.Document.SaveCloudModel();

                var type = typeof(Document);
                // The two GUIDs that LocalCloudCache.getModel needs are read from non-public
                // Document properties through reflection.
                var projectGuid = (Guid?)type.GetProperty("WorksharingProjectGUID", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(document.Document)!;
                var csGuid = (Guid?)type.GetProperty("CloudModelGUID", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(document.Document)!;

                File.Copy(LocalCloudCache.getModel(projectGuid.Value, csGuid.Value), savePath, true);
                return SaveResult.Success;
            }

            // A read-only document is not saved, but its file is still copied in its last-saved
            // state.
            if (!document.Document.IsReadOnly && !document.Document.IsReadOnlyFile)
            {
                using var saveOptions = new SaveOptions();
                document.Document.Save(saveOptions);
            }
        
            File.Copy(document.Document.PathName, savePath, true);
            return SaveResult.Success;
        }
        catch (WrongUserException)
        {
            return SaveResult.WrongUser;
        }
        catch (Exception exception)
        {
            PluginHost.Log.Error(exception);
        }

        return SaveResult.Error;
    }

    /// <summary>
    /// Writes the settings as an entity on the project information in its own transaction;
    /// SetEntity replaces any earlier entity of the same schema.
    /// </summary>
    public static void SetExportIFCSettings(this UIDocument document, ExportIfcSettings exportSettings)
    {
        document.WithTransaction(Resources.Strings.TransactionUpdateProjectInformation, () =>
        {
            using var exportSettingsEntity = new ExportIfcEntity { Entity = exportSettings };
            document.Document.ProjectInformation.SetEntity(exportSettingsEntity);
        });
    }
    
    public static void SetExportNWCSettings(this UIDocument document, ExportNwcSettings exportSettings)
    {
        document.WithTransaction(Resources.Strings.TransactionUpdateProjectInformation, () =>
        {
            using var exportSettingsEntity = new ExportNwcEntity { Entity = exportSettings };
            document.Document.ProjectInformation.SetEntity(exportSettingsEntity);
        });
    }

    public static void SetFileUrl(this UIDocument document, string fileUrl)
    {
        document.WithTransaction(Resources.Strings.TransactionUpdateProjectInformation, () =>
        {
            using var fileUrlEntity = new FileUrlEntity { FileUrl = fileUrl };
            document.Document.ProjectInformation.SetEntity(fileUrlEntity);
        });
    }

    /// <summary>
    /// A cached cloud document found through the stored URL takes precedence; otherwise a path that
    /// exists on disk becomes a FileInfo, and any other path is passed as a plain string.
    /// </summary>
    public static BimDocument ToBimDocument(this UIDocument document)
    {
        var url = document.GetVeldalinFileUrl();
        
        if (url is not null && CloudDocumentCache.TryGetValue(url, out var result))
            return new BimDocument(result);

        return File.Exists(document.Document.PathName)
            ? new BimDocument(new FileInfo(document.Document.PathName))
            : new BimDocument(document.Document.PathName);
    }

    public static TransactionStatus WithTransaction(this UIDocument document, string transactionName, Action action)
    {
        return document.Document.WithTransaction(transactionName, action);
    }

    /// <summary>
    /// When Start does not return Started, the action never runs and the returned status reflects
    /// that. If the action throws, the finally block rolls back and the exception propagates.
    /// </summary>
    public static TransactionStatus WithTransaction(this Document document, string transactionName, Action action)
    {
        using var transaction = new Transaction(document);

        if (transaction.Start(transactionName) == TransactionStatus.Started)
        {
            try
            {
                action.Invoke();
                transaction.Commit();
            }
            finally
            {
                // Commit ends the transaction, so the rollback happens only when the action or
                // Commit threw first.
                if (!transaction.HasEnded())
                    transaction.RollBack();
            }
        }
        
        return transaction.GetStatus();   
    }
    
    public static T? WithTransaction<T>(this UIDocument document, string transactionName, Func<T> func)
    {
        return document.Document.WithTransaction(transactionName, func);
    }

    /// <summary>
    /// Same flow as the non-generic overload, but the delegate's value is returned instead of the
    /// status, and default(T) is returned when the transaction cannot start.
    /// </summary>
    public static T? WithTransaction<T>(this Document document, string transactionName, Func<T> func)
    {
        using var transaction = new Transaction(document);

        if (transaction.Start(transactionName) == TransactionStatus.Started)
        {
            try
            {
                var result = func.Invoke();
                transaction.Commit();
                return result;
            }
            finally
            {
                if (!transaction.HasEnded())
                    transaction.RollBack();
            }
        }
        
        return default;
    }
}
