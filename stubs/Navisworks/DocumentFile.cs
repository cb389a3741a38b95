// Stand-in for Navisworks' file readers and writers (ship with Navisworks; not served): the stand-in's own plain JSON
// document format, read by TryOpenFile/TryAppendFiles and written by TrySaveFile/TryPublishFile. Shape:
// { "units": "Meters", "sourceGuid": "...", "models": [{ "fileName": "...", "root": ITEM }], "grids": [{ "name", "origin": [x,y,z],
//   "levels": [{ "name", "elevation" }], "lines": [{ "name", "start": [x,y], "end": [x,y] }] }],
//   "selectionSets": [{ "name", "items": [guid] }], "clashTests": [{ "name", "guid",
//   "selectionA": [guid], "selectionB": [guid], "results": [RESULT] }], "database": base64 of the embedded SQLite file }
// ITEM = { "name", "class", "guid", "box": [minX,minY,minZ,maxX,maxY,maxZ], "properties": { category: { name: value } }, "children": [ITEM] }
// RESULT = { "name", "guid", "status", "assignedTo", "item1": guid, "item2": guid, "center": [x,y,z], "comments": [{ "body", "status" }],
//   "viewpoint": the camera as Viewpoint.GetCamera writes it, "group": true, "results": [RESULT] }
// A file that is not JSON becomes one model with a single item named after the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Navisworks.Api.Clash;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Autodesk.Navisworks.Api
{
    /// <summary>
    /// Navisworks' own NWD document files are binary; this stub reads and writes only the JSON
    /// shape described above.
    /// </summary>
    internal static class DocumentFile
    {
        public static void Load(Document document, string localPath, string fileName)
        {
            var json = TryRead(localPath);
            if (json == null)
            {
                AddPlainModel(document, fileName);
                return;
            }
            if (Enum.TryParse<Units>((string)json["units"], out var units))
                document.Units = units;
            if (Guid.TryParse((string)json["sourceGuid"], out var sourceGuid))
                document.DocumentInfo.Value = new DocumentInfo { SourceGuid = sourceGuid };
            var database = (string)json["database"];
            if (database != null)
                document.Database.Reset(Convert.FromBase64String(database));
            Append(document, json, fileName);
        }

        public static void Append(Document document, string localPath, string fileName)
        {
            var json = TryRead(localPath);
            if (json == null)
                AddPlainModel(document, fileName);
            else
                Append(document, json, fileName);
        }

        public static void Save(Document document, string path)
        {
            var json = new JObject
            {
                ["units"] = document.Units.ToString(),
                ["sourceGuid"] = document.DocumentInfo.Value.SourceGuid.ToString(),
                ["models"] = new JArray(document.Models.Select(m => new JObject { ["fileName"] = m.FileName, ["root"] = WriteItem(m.RootItem) })),
                ["grids"] = new JArray(document.Grids.Systems.Select(g => new JObject
                {
                    ["name"] = g.DisplayName,
                    ["origin"] = Point(g.Origin),
                    ["levels"] = new JArray(g.Levels.Select(l => new JObject { ["name"] = l.DisplayName, ["elevation"] = l.Elevation })),
                    ["lines"] = new JArray(g.Lines.Select(l => new JObject
                    {
                        ["name"] = l.DisplayName, ["start"] = new JArray(l.Start.X, l.Start.Y), ["end"] = new JArray(l.End.X, l.End.Y),
                    })),
                })),
                ["selectionSets"] = new JArray(document.SelectionSets.RootItem.Children.OfType<SelectionSet>().Select(s => new JObject
                {
                    ["name"] = s.DisplayName,
                    ["items"] = new JArray(s.ExplicitModelItems.Select(i => i.InstanceGuid.ToString())),
                })),
                ["clashTests"] = new JArray(document.GetClash().TestsData.Tests.OfType<ClashTest>().Select(t => new JObject
                {
                    ["name"] = t.DisplayName,
                    ["guid"] = t.Guid.ToString(),
                    ["selectionA"] = new JArray(t.SelectionA.Selection.Select(i => i.InstanceGuid.ToString())),
                    ["selectionB"] = new JArray(t.SelectionB.Selection.Select(i => i.InstanceGuid.ToString())),
                    ["results"] = new JArray(t.Children.Select(WriteResult)),
                })),
            };
            var database = document.Database.ReadBytes();
            if (database != null)
                json["database"] = Convert.ToBase64String(database);
            File.WriteAllText(path, json.ToString(Formatting.Indented));
        }

        private static JObject TryRead(string path)
        {
            try
            {
                return JObject.Parse(File.ReadAllText(path));
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// Here a file that is not JSON yields a single item of class "File" with no box,
        /// properties or children, whereas Navisworks loads the file's own geometry and properties
        /// through its readers.
        /// </summary>
        private static void AddPlainModel(Document document, string fileName) =>
            document.Models.Add(new Model(fileName, new ModelItem(Path.GetFileName(fileName), "File")));

        private static void Append(Document document, JObject json, string fileName)
        {
            var byGuid = document.Models.SelectMany(m => m.RootItem.DescendantsAndSelf).ToDictionary(i => i.InstanceGuid);
            var models = json["models"] as JArray ?? new JArray();
            var newModels = models.Select(m => new Model((string)m["fileName"] ?? fileName, ReadItem((JObject)m["root"], byGuid))).ToList();

            foreach (var g in json["grids"] ?? new JArray())
            {
                document.Grids.Systems.Add(new GridSystem((string)g["name"], ReadPoint(g["origin"]),
                    (g["levels"] ?? new JArray()).Select(l => new GridLevel((string)l["name"], (double)l["elevation"])),
                    (g["lines"] ?? new JArray()).Select(l => new GridLine((string)l["name"], ReadPoint2D(l["start"]), ReadPoint2D(l["end"])))));
            }
            document.Grids.ActiveSystem ??= document.Grids.Systems.FirstOrDefault();

            foreach (var s in json["selectionSets"] ?? new JArray())
                document.SelectionSets.RootItem.Children.Add(new SelectionSet(Items(s["items"], byGuid)) { DisplayName = (string)s["name"] });

            var tests = document.GetClash().TestsData.Tests;
            foreach (var t in json["clashTests"] ?? new JArray())
            {
                var test = new ClashTest
                {
                    DisplayName = (string)t["name"],
                    Guid = Guid.TryParse((string)t["guid"], out var g) ? g : Guid.NewGuid(),
                    SelectionA = new ClashSelection { Selection = new ModelItemCollection(Items(t["selectionA"], byGuid)) },
                    SelectionB = new ClashSelection { Selection = new ModelItemCollection(Items(t["selectionB"], byGuid)) },
                };
                foreach (var r in t["results"] ?? new JArray())
                    test.Children.Add(ReadResult((JObject)r, byGuid));
                tests.Add(test);
            }

            foreach (var model in newModels)
                document.Models.Add(model);
        }

        private static IEnumerable<ModelItem> Items(JToken guids, Dictionary<Guid, ModelItem> byGuid) =>
            (guids ?? new JArray()).Select(x => byGuid.TryGetValue(Guid.Parse((string)x), out var i) ? i : null).Where(x => x != null).ToList();

        private static ModelItem ReadItem(JObject json, Dictionary<Guid, ModelItem> byGuid)
        {
            var box = json["box"] as JArray;
            var categories = (json["properties"] as JObject)?.Properties()
                .Select(c => new PropertyCategory(c.Name, ((JObject)c.Value).Properties().Select(p => new DataProperty(p.Name, ((JValue)p.Value).Value))));
            var item = new ModelItem((string)json["name"], (string)json["class"] ?? string.Empty,
                box == null ? null : new BoundingBox3D(new Point3D((double)box[0], (double)box[1], (double)box[2]), new Point3D((double)box[3], (double)box[4], (double)box[5])),
                categories);
            if (Guid.TryParse((string)json["guid"], out var guid))
                item.InstanceGuid = guid;
            byGuid[item.InstanceGuid] = item;
            foreach (var child in json["children"] ?? new JArray())
                item.AddChild(ReadItem((JObject)child, byGuid));
            return item;
        }

        private static JObject WriteItem(ModelItem item)
        {
            var json = new JObject { ["name"] = item.DisplayName, ["class"] = item.ClassDisplayName, ["guid"] = item.InstanceGuid.ToString() };
            if (item.OwnBoundingBox is { } b)
                json["box"] = new JArray(b.Min.X, b.Min.Y, b.Min.Z, b.Max.X, b.Max.Y, b.Max.Z);
            // Each property value is saved as its display string, so after a reload every property
            // here holds a string, where the source value may have been a number or another type.
            if (item.PropertyCategories.Count > 0)
                json["properties"] = new JObject(item.PropertyCategories.Select(c =>
                    new JProperty(c.DisplayName, new JObject(c.Properties.Select(p => new JProperty(p.DisplayName, p.Value.ToDisplayString()))))));
            if (item.Children.Any())
                json["children"] = new JArray(item.Children.Select(WriteItem));
            return json;
        }

        private static SavedItem ReadResult(JObject json, Dictionary<Guid, ModelItem> byGuid)
        {
            var status = Enum.TryParse<ClashResultStatus>((string)json["status"], out var s) ? s : ClashResultStatus.New;
            SavedItem item;
            if ((bool?)json["group"] == true)
            {
                var group = new ClashResultGroup { Status = status, AssignedTo = new Assignee((string)json["assignedTo"]) };
                foreach (var r in json["results"] ?? new JArray())
                    group.Children.Add(ReadResult((JObject)r, byGuid));
                item = group;
            }
            else
            {
                item = new ClashResult
                {
                    Status = status,
                    AssignedTo = new Assignee((string)json["assignedTo"]),
                    Item1 = Items(new JArray(json["item1"]), byGuid).FirstOrDefault(),
                    Item2 = Items(new JArray(json["item2"]), byGuid).FirstOrDefault(),
                    Center = ReadPoint(json["center"]),
                };
            }
            item.DisplayName = (string)json["name"];
            if (json["viewpoint"] is JObject camera)
            {
                item.StoredViewpoint = new Viewpoint();
                item.StoredViewpoint.SetCamera(camera.ToString());
            }
            if (Guid.TryParse((string)json["guid"], out var guid))
                item.Guid = guid;
            foreach (var c in json["comments"] ?? new JArray())
                item.Comments.Add(new Comment((string)c["body"], Enum.TryParse<CommentStatus>((string)c["status"], out var cs) ? cs : CommentStatus.New));
            return item;
        }

        private static JObject WriteResult(SavedItem item)
        {
            var json = new JObject { ["name"] = item.DisplayName, ["guid"] = item.Guid.ToString() };
            if (item is IClashResult r)
            {
                json["status"] = r.Status.ToString();
                json["assignedTo"] = r.AssignedTo?.DisplayName;
            }
            if (item is ClashResult result)
            {
                json["item1"] = result.Item1?.InstanceGuid.ToString();
                json["item2"] = result.Item2?.InstanceGuid.ToString();
                json["center"] = Point(result.Center);
            }
            if (item is ClashResultGroup group)
            {
                json["group"] = true;
                json["results"] = new JArray(group.Children.Select(WriteResult));
            }
            if (item.StoredViewpoint != null)
                json["viewpoint"] = JObject.Parse(item.StoredViewpoint.GetCamera());
            if (item.Comments.Count > 0)
                json["comments"] = new JArray(item.Comments.Select(c => new JObject { ["body"] = c.Body, ["status"] = c.Status.ToString() }));
            return json;
        }

        private static JArray Point(Point3D p) => new JArray(p.X, p.Y, p.Z);

        private static Point2D ReadPoint2D(JToken json) => new Point2D((double)json[0], (double)json[1]);

        private static Point3D ReadPoint(JToken json) => json is JArray a ? new Point3D((double)a[0], (double)a[1], (double)a[2]) : new Point3D();
    }
}
