using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.PlottingServices;
using AcadApplication = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Veldalin.Plugins.AutoCAD;

/// <summary>
/// Saves and exports a drawing, and keeps its cloud file URL in the drawing's custom properties.
/// </summary>
internal static class DocumentExtensions
{
    /// <summary>
    /// The custom drawing property (DWGPROPS) that holds the veldalin:// URL of the cloud file.
    /// </summary>
    private const string FileUrlProperty = "VeldalinFileUrl";

    public static SaveResult ExportDWF(this Document document, string path) =>
        document.Publish(path, SheetType.SingleDwf, "DWF6 ePlot.pc3");

    public static SaveResult ExportDWFx(this Document document, string path) =>
        document.Publish(path, SheetType.SingleDwfx, "DWFx ePlot (XPS Compatible).pc3");

    public static SaveResult ExportPDF(this Document document, string path) =>
        document.Publish(path, SheetType.SinglePdf, "DWG To PDF.pc3");

    /// <summary>
    /// The export runs in the Navisworks exporter's command; a missing output file means it failed.
    /// </summary>
    public static SaveResult ExportNWC(this Document document, string path)
    {
        document.Editor.Command("-NWCOUT", path);
        return File.Exists(path) ? SaveResult.Success : SaveResult.Error;
    }

    /// <summary>
    /// Writes a copy of the drawing, so the open drawing keeps its own file name.
    /// </summary>
    public static SaveResult SaveDWG(this Document document, string path)
    {
        using var database = document.Database.Wblock();
        database.SaveAs(path, DwgVersion.Current);
        return SaveResult.Success;
    }

    /// <summary>
    /// Queued as typed at the command line; it runs once AutoCAD is idle.
    /// </summary>
    public static void PostCommand(this Document document, string command) =>
        document.SendStringToExecute(command, true, false, false);

    /// <summary>
    /// Null when there is no drawing, the property is missing or it holds no valid URL.
    /// </summary>
    public static VeldalinFileUrl? GetVeldalinFileUrl(this Document document)
    {
        try
        {
            var properties = document?.Database.SummaryInfo.CustomProperties;

            while (properties?.MoveNext() == true)
            {
                if (properties.Key as string == FileUrlProperty)
                    return VeldalinFileUrl.TryCreate(properties.Value as string, out var url) ? url : null;
            }
        }
        catch (Exception exception)
        {
            PluginHost.Log.Debug(exception);
        }

        return null;
    }

    /// <summary>
    /// Stored in the drawing's summary information; it is written to the file on the next save.
    /// </summary>
    public static void SetVeldalinFileUrl(this Document document, string fileUrl)
    {
        using (document.LockDocument())
        {
            var builder = new DatabaseSummaryInfoBuilder(document.Database.SummaryInfo);
            builder.CustomPropertyTable[FileUrlProperty] = fileUrl;
            document.Database.SummaryInfo = builder.ToDatabaseSummaryInfo();
        }
    }

    public static BimDocument ToBimDocument(this Document document)
    {
        var url = document.GetVeldalinFileUrl();

        if (url is not null && CloudDocumentCache.TryGetValue(url, out var result))
            return new BimDocument(result);

        return File.Exists(document.Name)
            ? new BimDocument(new FileInfo(document.Name))
            : new BimDocument(document.Name);
    }

    /// <summary>
    /// Publishes the model space as one sheet to the path. Background plotting is switched off for
    /// the call, so the file is complete when it returns.
    /// </summary>
    private static SaveResult Publish(this Document document, string path, SheetType sheetType, string device)
    {
        var backgroundPlot = AcadApplication.GetSystemVariable("BACKGROUNDPLOT");
        AcadApplication.SetSystemVariable("BACKGROUNDPLOT", (short)0);

        try
        {
            using var dsd = new DsdData
            {
                DestinationName = path,
                ProjectPath = Path.GetDirectoryName(path),
                SheetType = sheetType,
                NoOfCopies = 1,
            };
            var entries = new DsdEntryCollection
            {
                new DsdEntry { DwgName = document.Name, Layout = "Model", Title = Path.GetFileNameWithoutExtension(path) },
            };
            dsd.SetDsdEntryCollection(entries);

            AcadApplication.Publisher.PublishExecute(dsd, PlotConfigManager.SetCurrentConfig(device));
        }
        finally
        {
            AcadApplication.SetSystemVariable("BACKGROUNDPLOT", backgroundPlot);
        }

        return File.Exists(path) ? SaveResult.Success : SaveResult.Error;
    }
}
