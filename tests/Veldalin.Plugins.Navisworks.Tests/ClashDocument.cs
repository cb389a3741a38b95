using System.Net.Http;
using System.Text;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Newtonsoft.Json.Linq;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>
/// A stand-in document for the Clash Manager: models "Structure.nwc" (beams) and "MEP.nwc" (ducts), grid "Grid A" with
/// levels L1 (0), L2 (4), L3 (8) and lines 1, 2, 3 (x 0, 20, 40) across A (y 0), and the clash test "Ducts vs Beams": clashes 1 and 2 a metre apart at x 0, clash 3 and
/// the active clash 4 (assigned to Ann) at x 20, the resolved clash 5 at x 40. Each document has a new source GUID, so
/// its tables and their backups are its own.
/// </summary>
public static class ClashDocument
{
    public static Document Open(Action<JObject> change = null)
    {
        // Each item is a 0.4 by 0.4 box, 0.5 high, centred on x at y 0 and starting at height z;
        // for example, Beam 2 at x 1 spans 0.8 to 1.2.
        JObject Item(string name, double x, double z = 2) => new()
        {
            ["name"] = name, ["class"] = "Solid", ["guid"] = Guid.NewGuid().ToString(),
            ["box"] = new JArray(x - 0.2, -0.2, z, x + 0.2, 0.2, z + 0.5),
        };
        JObject Model(string file, params JObject[] items) => new() { ["fileName"] = file, ["root"] = new JObject { ["name"] = file, ["class"] = "File", ["children"] = new JArray(items) } };
        var beams = new[] { Item("Beam 1", 0), Item("Beam 2", 1), Item("Beam 3", 20), Item("Beam 4", 40) };
        // Ducts sit at z 2.3, so each duct's box (2.3 to 2.8) overlaps the beams' boxes (2 to 2.5)
        // vertically by 0.2.
        var ducts = new[] { Item("Duct 1", 0, 2.3), Item("Duct 2", 20, 2.3), Item("Duct 3", 40, 2.3) };
        // Results refer to items by their GUIDs, and each clash centre sits at height 2.4, inside
        // that vertical overlap.
        JObject Clash(string name, JObject a, JObject b, double x, string status = "New", string assignedTo = "") => new()
        {
            ["name"] = name, ["guid"] = Guid.NewGuid().ToString(), ["status"] = status, ["assignedTo"] = assignedTo,
            ["item1"] = a["guid"], ["item2"] = b["guid"], ["center"] = new JArray(x, 0, 2.4),
        };
        var json = new JObject
        {
            ["units"] = "Meters",
            ["sourceGuid"] = Guid.NewGuid().ToString(),
            ["models"] = new JArray(Model("Structure.nwc", beams), Model("MEP.nwc", ducts)),
            ["grids"] = new JArray(new JObject
            {
                ["name"] = "Grid A", ["origin"] = new JArray(0, 0, 0),
                ["levels"] = new JArray(new JObject { ["name"] = "L1", ["elevation"] = 0 }, new JObject { ["name"] = "L2", ["elevation"] = 4 }, new JObject { ["name"] = "L3", ["elevation"] = 8 }),
                ["lines"] = new JArray(new[] { ("1", 0), ("2", 20), ("3", 40) }.Select(l => new JObject { ["name"] = l.Item1, ["start"] = new JArray(l.Item2, -10), ["end"] = new JArray(l.Item2, 10) })
                    .Append(new JObject { ["name"] = "A", ["start"] = new JArray(-10, 0), ["end"] = new JArray(50, 0) })),
            }),
            ["selectionSets"] = new JArray(new JObject { ["name"] = "Ducts", ["items"] = new JArray(ducts.Select(d => d["guid"])) }),
            ["clashTests"] = new JArray(new JObject
            {
                ["name"] = "Ducts vs Beams", ["guid"] = Guid.NewGuid().ToString(),
                ["selectionA"] = new JArray(ducts.Select(d => d["guid"])), ["selectionB"] = new JArray(beams.Select(b => b["guid"])),
                ["results"] = new JArray(
                    Clash("Clash1", ducts[0], beams[0], 0), Clash("Clash2", ducts[0], beams[1], 1),
                    Clash("Clash3", ducts[1], beams[2], 20), Clash("Clash4", ducts[1], beams[2], 20.4, "Active", "Ann"),
                    Clash("Clash5", ducts[2], beams[3], 40, "Resolved")),
            }),
        };
        // The change runs on the finished JSON before it is written, so a test can add, remove or
        // alter entries.
        change?.Invoke(json);
        var path = Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName, "Site.nwd");
        File.WriteAllText(path, json.ToString());
        if (!NavisworksHost.OpenDocument(path))
            throw new InvalidOperationException("The stand-in did not open " + path);
        // The opened file is read back as Application.ActiveDocument.
        return Application.ActiveDocument;
    }

    /// <summary>
    /// Takes the first test, and the document built above has only one.
    /// </summary>
    public static ClashTest Test(this Document document) => (ClashTest)document.GetClash().TestsData.Tests[0];

    public static ClashResult Result(this Document document, string name) =>
        Flatten(document.GetClash().TestsData.Tests).OfType<ClashResult>().First(r => r.DisplayName == name);

    /// <summary>
    /// Walks depth-first, each item before its children, so results nested in groups are found as
    /// well.
    /// </summary>
    private static IEnumerable<SavedItem> Flatten(IEnumerable<SavedItem> items) =>
        items.SelectMany(i => new[] { i }.Concat(i is GroupItem g ? Flatten(g.Children) : Enumerable.Empty<SavedItem>()));

    public static ModelItem Item(this Document document, string name) =>
        document.Models.SelectMany(m => m.RootItem.DescendantsAndSelf).First(i => i.DisplayName == name);

    /// <summary>A call to the API stand-in with the signed-in user's token.</summary>
    public static async Task<JToken> ApiAsync(HttpMethod method, string path, object body = null)
    {
        using var http = new HttpClient();
        var request = new HttpRequestMessage(method, "http://127.0.0.1:5000/rest/v1.0/" + path);
        // The token comes from the plug-in's own session, so a test must have signed in first.
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", await PluginHost.Api.GetAccessTokenAsync());
        if (body != null)
            request.Content = new StringContent(JToken.FromObject(body).ToString(), Encoding.UTF8, "application/json");
        var response = await http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        var text = await response.Content.ReadAsStringAsync();
        // An empty body, such as a delete's, yields null instead of a parse error.
        return string.IsNullOrEmpty(text) ? null : JToken.Parse(text);
    }

    /// <summary>Waits (up to 10 s) for a condition that an async-void part of the plug-in makes true.</summary>
    public static async Task Until(Func<bool> condition)
    {
        // 200 checks 50 ms apart give the 10 s bound; the condition is checked once more after the
        // loop, so a success at the last moment still counts.
        for (var i = 0; i < 200 && !condition(); i++)
            await Task.Delay(50);
        if (!condition())
            throw new TimeoutException();
    }
}
