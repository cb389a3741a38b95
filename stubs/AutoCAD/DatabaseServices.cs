// Stand-in for Autodesk.AutoCAD.DatabaseServices, PlottingServices and Publishing (AcDbMgd/AcMgd ship with AutoCAD; not
// served): only the members the plug-in's document extensions call. A drawing file here is JSON holding the drawing's
// summary information (with its custom properties); plotting writes small PDF, DWF or DWFx files naming the sheets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>
    /// Only three versions exist here; AutoCAD's DwgVersion has many more.
    /// </summary>
    public enum DwgVersion { Current, AC1032, Newest }

    public class DatabaseSummaryInfo
    {
        internal DatabaseSummaryInfo(string title, string subject, string author, string keywords, string comments, IDictionary<string, string> custom)
        {
            Title = title; Subject = subject; Author = author; Keywords = keywords; Comments = comments;
            Custom = new Dictionary<string, string>(custom);
        }

        public string Title { get; }
        public string Subject { get; }
        public string Author { get; }
        public string Keywords { get; }
        public string Comments { get; }
        public int NumCustomInfo => Custom.Count;
        public IDictionaryEnumerator CustomProperties => new Hashtable(Custom).GetEnumerator();
        internal Dictionary<string, string> Custom { get; }
    }

    public class DatabaseSummaryInfoBuilder
    {
        public DatabaseSummaryInfoBuilder() : this(null) { }

        public DatabaseSummaryInfoBuilder(DatabaseSummaryInfo info)
        {
            Title = info?.Title; Subject = info?.Subject; Author = info?.Author; Keywords = info?.Keywords; Comments = info?.Comments;
            foreach (var (key, value) in info?.Custom ?? new()) CustomPropertyTable[key] = value;
        }

        public string Title { get; set; }
        public string Subject { get; set; }
        public string Author { get; set; }
        public string Keywords { get; set; }
        public string Comments { get; set; }
        public IDictionary CustomPropertyTable { get; } = new Hashtable();

        public DatabaseSummaryInfo ToDatabaseSummaryInfo() => new(Title, Subject, Author, Keywords, Comments,
            CustomPropertyTable.Cast<DictionaryEntry>().ToDictionary(x => Convert.ToString(x.Key), x => Convert.ToString(x.Value)));
    }

    public class Database : IDisposable
    {
        private sealed record Stored(string Title, string Subject, string Author, string Keywords, string Comments, Dictionary<string, string> Custom);

        internal Database(string filename)
        {
            Filename = filename;
            SummaryInfo = new DatabaseSummaryInfoBuilder().ToDatabaseSummaryInfo();
        }

        /// <summary>The drawing's full path once saved or opened, else its untitled name.</summary>
        public string Filename { get; private set; }
        public DatabaseSummaryInfo SummaryInfo { get; set; }

        /// <summary>Writes the drawing to the file, which becomes the drawing's file.</summary>
        public void SaveAs(string fileName, DwgVersion version)
        {
            var info = SummaryInfo;
            // The version argument is ignored and the file written is JSON of the summary
            // information, not a DWG as AutoCAD writes.
            File.WriteAllText(fileName, JsonConvert.SerializeObject(new Stored(info.Title, info.Subject, info.Author, info.Keywords, info.Comments, info.Custom)));
            Filename = Path.GetFullPath(fileName);
        }

        /// <summary>A copy of the whole drawing in a new database that belongs to no document.</summary>
        public Database Wblock() => new Database(Filename) { SummaryInfo = SummaryInfo };

        /// <summary>
        /// Empty here, while AutoCAD's Database frees its native drawing on Dispose.
        /// </summary>
        public void Dispose() { }

        internal static Database Read(string fileName)
        {
            // An empty file reads as a drawing with no summary information, where AutoCAD fails to
            // read a file that is not a drawing.
            var stored = new FileInfo(fileName).Length == 0 ? null : JsonConvert.DeserializeObject<Stored>(File.ReadAllText(fileName));
            return new Database(fileName)
            {
                SummaryInfo = new DatabaseSummaryInfo(stored?.Title, stored?.Subject, stored?.Author, stored?.Keywords, stored?.Comments, stored?.Custom ?? new()),
            };
        }

        /// <summary>The Navisworks exporter's output: the drawing name and its summary information.</summary>
        internal void WriteNwc(string fileName) =>
            File.WriteAllText(fileName, $"NWC {Path.GetFileName(Filename)}\n{string.Join("\n", SummaryInfo.Custom.Select(x => $"{x.Key}={x.Value}"))}\n");
    }
}

namespace Autodesk.AutoCAD.PlottingServices
{
    public enum SheetType { SingleDwf, MultiDwf, OriginalDevice, SingleDwfx, MultiDwfx, SinglePdf, MultiPdf }

    public class DsdEntry
    {
        public string DwgName { get; set; }
        public string Layout { get; set; }
        public string Title { get; set; }
    }

    public class DsdEntryCollection : List<DsdEntry> { }

    public class DsdData : IDisposable
    {
        private DsdEntryCollection _entries = new();

        public string DestinationName { get; set; }
        public string ProjectPath { get; set; }
        public string SheetSetName { get; set; }
        public SheetType SheetType { get; set; }
        /// <summary>
        /// NoOfCopies, ProjectPath, SheetSetName, IsHomogeneous and PromptForDwfName are kept but
        /// never read by this stub's Publisher.
        /// </summary>
        public int NoOfCopies { get; set; } = 1;
        public bool IsHomogeneous { get; set; }
        public bool PromptForDwfName { get; set; }

        public void SetDsdEntryCollection(DsdEntryCollection collection) => _entries = collection;
        public DsdEntryCollection GetDsdEntryCollection() => _entries;
        public void Dispose() { }
    }

    public class PlotConfig
    {
        internal PlotConfig(string deviceName) => DeviceName = deviceName;
        public string DeviceName { get; }
        /// <summary>
        /// Always true here, whereas in AutoCAD it depends on the device, which may be a printer.
        /// </summary>
        public bool IsPlotToFile => true;
    }

    public static class PlotConfigManager
    {
        /// <summary>Any device name is accepted; every device plots to a file.</summary>
        public static PlotConfig SetCurrentConfig(string deviceName) => CurrentConfig = new PlotConfig(deviceName);
        public static PlotConfig CurrentConfig { get; private set; }
    }
}

namespace Autodesk.AutoCAD.Publishing
{
    using Autodesk.AutoCAD.PlottingServices;

    public class Publisher
    {
        internal Publisher() { }

        /// <summary>
        /// Plots every sheet to DestinationName, in the format its SheetType names. Each sheet's drawing must be open or
        /// exist on disk.
        /// </summary>
        public void PublishExecute(DsdData dsdData, PlotConfig plotConfig)
        {
            // plotConfig is ignored here, unlike AutoCAD, which plots through the device it names.
            var sheets = dsdData.GetDsdEntryCollection();
            if (sheets.Count == 0) throw new InvalidOperationException("Nothing to publish.");
            var open = ApplicationServices.Core.Application.DocumentManager.Cast<ApplicationServices.Document>().Select(d => d.Name).ToList();
            if (sheets.FirstOrDefault(s => !open.Contains(s.DwgName) && !File.Exists(s.DwgName)) is { } missing)
                throw new FileNotFoundException("The drawing to publish does not exist.", missing.DwgName);

            var lines = sheets.Select(s => $"{s.Title}: {Path.GetFileName(s.DwgName)} [{s.Layout}]").ToList();
            switch (dsdData.SheetType)
            {
                case SheetType.SinglePdf or SheetType.MultiPdf: File.WriteAllBytes(dsdData.DestinationName, Pdf(lines)); break;
                case SheetType.SingleDwfx or SheetType.MultiDwfx: WriteDwfx(dsdData.DestinationName, lines); break;
                // OriginalDevice also gets this text file, where AutoCAD would send the sheets to
                // the configured device.
                default: File.WriteAllText(dsdData.DestinationName, "(DWF V06.00)\n" + string.Join("\n", lines) + "\n"); break;
            }
        }

        /// <summary>A one-page PDF listing the sheets.</summary>
        private static byte[] Pdf(IEnumerable<string> lines)
        {
            var text = string.Join(" T* ", lines.Select(l => $"({l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")}) Tj"));
            var stream = $"BT /F1 12 Tf 14 TL 72 720 Td {text} ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {Encoding.ASCII.GetByteCount(stream)} >>\nstream\n{stream}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (var i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.ASCII.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            var xref = Encoding.ASCII.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            offsets.ForEach(o => pdf.Append($"{o:D10} 00000 n \n"));
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        /// <summary>A DWFx is a zip (XPS) package; here it holds one part listing the sheets.</summary>
        private static void WriteDwfx(string path, IEnumerable<string> lines)
        {
            File.Delete(path);
            using var zip = ZipFile.Open(path, ZipArchiveMode.Create);
            using (var types = new StreamWriter(zip.CreateEntry("[Content_Types].xml").Open()))
                types.Write("<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"txt\" ContentType=\"text/plain\"/></Types>");
            using var sheets = new StreamWriter(zip.CreateEntry("dwf/sheets.txt").Open());
            sheets.Write(string.Join("\n", lines));
        }
    }
}
