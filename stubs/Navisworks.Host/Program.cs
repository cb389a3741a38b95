// Stand-in for the Navisworks application (not served): does what Navisworks does at start-up around the Veldalin
// plug-in, with the host stand-in (stubs/Navisworks, stubs/AdWindows), and prints what the plug-in did.
// Usage: Navisworks.Host.exe [path of Veldalin.Plugins.Navisworks.dll] [document to open]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Autodesk.Windows;
using Newtonsoft.Json.Linq;

namespace Navisworks.Host
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            var exeFolder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            // The plug-in comes from the first argument or this project's build folder, unlike
            // Navisworks, which finds plug-ins in its Plugins folders.
            var pluginPath = Path.GetFullPath(args.Length > 0 ? args[0] : Path.Combine(exeFolder, "..", "..", "..", "..", "..", "Veldalin.Plugins.Navisworks", "bin", "Debug", "net48", "Veldalin.Plugins.Navisworks.dll"));
            var documentPath = args.Length > 1 ? Path.GetFullPath(args[1]) : WriteSampleDocument();

            if (!Step("Start Navisworks (ribbon, application menu, empty main document)", NavisworksHost.Start))
            {
                // The ribbon is WPF (AdWindows); without WPF (Mono) the rest of the start runs without it.
                Step("Start below the ribbon: the Clash Detective plug-in and an empty main document", () =>
                {
                    NavisworksHost.LoadPluginAssembly(typeof(NavisworksHost).Assembly);
                    NavisworksHost.SetMainDocument(new Document());
                });
            }

            Assembly plugin = null;
            Step($"Load plug-in assembly {pluginPath}", () => plugin = Assembly.LoadFrom(pluginPath));
            if (plugin == null)
            {
                return 1;
            }

            // The plug-in's messenger registrations go through WPF types, which Mono lacks.
            Veldalin.Tests.MessengerWithoutWpf.Use(plugin);

            Step("Create the plug-ins Navisworks creates at start-up and call OnLoaded", () =>
            {
                var started = NavisworksHost.LoadPluginAssembly(plugin);
                var records = Application.Plugins.PluginRecords.Where(r => r.PluginType.Assembly == plugin).ToList();
                Console.WriteLine($"  plug-in records: {records.Count}");
                foreach (var record in records)
                {
                    var state = started.Contains(record) ? "loaded" : NavisworksHost.LoadFailures.TryGetValue(record.Id, out var ex) ? "FAILED: " + Describe(ex) : "not loaded (on demand)";
                    Console.WriteLine($"    {record.GetType().Name,-26} {record.Id,-70} {state}");
                }

                foreach (var skipped in Application.Plugins.TypesNotLoaded.Where(x => x.Key.Assembly == plugin))
                {
                    Console.WriteLine($"    {"no record",-26} {skipped.Key.FullName,-70} NOT LOADED: {Describe(skipped.Value)}");
                }
            });

            Step("Create the main document (MainDocumentChanging/MainDocumentChanged)", () => NavisworksHost.SetMainDocument(new Document()));
            // Idle is raised by hand only at these points, where Navisworks raises it itself
            // whenever its message loop goes idle.
            Step("Raise Idle (App: UIManager.Initialize, messenger registration, FeatureFlags.Initialize)", NavisworksHost.RaiseIdle);
            Step("Raise Idle again (plug-ins that wait for the ribbon)", NavisworksHost.RaiseIdle);
            Step("Ribbon", PrintRibbon);

            Step($"Open document {documentPath}", () =>
            {
                Console.WriteLine($"  opened: {NavisworksHost.OpenDocument(documentPath)}");
                NavisworksHost.RaiseIdle();
                System.Threading.Thread.Sleep(500);
                NavisworksHost.RaiseIdle();
            });
            Step("Main document", PrintDocument);
            PrintPluginHost(plugin);
            return 0;
        }

        private static bool Step(string title, Action action)
        {
            Console.WriteLine($"== {title}");
            try
            {
                action();
                Console.WriteLine("  ok");
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"  stopped: {Describe(ex)}");
                return false;
            }
        }

        private static string Describe(Exception ex)
        {
            while (ex is TargetInvocationException || ex is TypeInitializationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            var inner = ex.InnerException != null ? $" <- {ex.InnerException.GetType().Name}: {ex.InnerException.Message}" : string.Empty;
            var at = ex.StackTrace?.Split('\n').FirstOrDefault(l => l.Contains("Veldalin"))?.Trim();
            return $"{ex.GetType().Name}: {ex.Message}{inner}{(at != null ? " (" + at + ")" : string.Empty)}";
        }

        private static void PrintRibbon()
        {
            if (ComponentManager.Ribbon == null)
            {
                Console.WriteLine("  no ribbon");
                return;
            }

            foreach (var tab in ComponentManager.Ribbon.Tabs)
            {
                Console.WriteLine($"  tab {tab.Id} \"{tab.Title}\"{(tab.IsVisible ? string.Empty : " (hidden)")}{(tab.IsEnabled ? string.Empty : " (disabled)")}");
                foreach (var panel in tab.Panels)
                {
                    Console.WriteLine($"    panel \"{panel.Source.Title}\": {string.Join(", ", Flatten(panel.Source.Items).Select(i => $"{i.GetType().Name} \"{i.Text}\""))}");
                }
            }

            Console.WriteLine($"  application menu: {string.Join(", ", Flatten(ComponentManager.ApplicationMenu.MenuContent.Items).Select(i => $"\"{i.Text}\""))}");
        }

        private static IEnumerable<RibbonItem> Flatten(IEnumerable<RibbonItem> items)
        {
            foreach (var item in items)
            {
                yield return item;
                var children = item is RibbonListButton list ? list.Items : item is RibbonRowPanel row ? row.Items : item is RibbonMenuItem menu ? menu.Items : null;
                foreach (var child in Flatten(children ?? Enumerable.Empty<RibbonItem>()))
                {
                    yield return child;
                }
            }
        }

        private static void PrintDocument()
        {
            var document = Application.MainDocument;
            Console.WriteLine($"  file: {document.FileName}, source GUID {document.DocumentInfo.Value.SourceGuid}");
            Console.WriteLine($"  models: {string.Join(", ", document.Models.Select(m => $"{m.FileName} ({m.RootItem.DescendantsAndSelf.Count()} items)"))}");
            Console.WriteLine($"  clash tests: {string.Join(", ", document.GetClash().TestsData.Tests.Select(t => $"{t.DisplayName} ({((GroupItem)t).Children.Count} results)"))}");
            Console.WriteLine($"  transactions: {string.Join(", ", document.TransactionLog)}");
        }

        private static void PrintPluginHost(Assembly plugin)
        {
            Console.WriteLine("== Plug-in state (Veldalin.Plugins.PluginHost)");
            try
            {
                var host = plugin.GetType("Veldalin.Plugins.PluginHost", true);
                foreach (var name in new[] { "PluginVersion", "ProductName", "ProductVersion", "CurrentModelCompany", "CurrentModelProject", "CurrentModelBIMFileId", "SherlockCommonAppData" })
                {
                    Console.WriteLine($"  {name} = {host.GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null)}");
                }

                foreach (var name in new[] { "Log", "Messenger", "FeatureFlags", "UpdateManager", "Api", "RecentProject", "Session", "Camera", "Document" })
                {
                    var module = host.GetProperty(name, BindingFlags.Public | BindingFlags.Static)?.GetValue(null);
                    Console.WriteLine($"  {name}: {(module == null ? "not created" : module.GetType().FullName)}");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"  stopped: {Describe(ex)}");
            }
        }

        /// <summary>A small document in the stand-in's file format: two models whose items clash in one test.</summary>
        private static string WriteSampleDocument()
        {
            JObject Item(string name, string guid, params double[] box) => new JObject { ["name"] = name, ["class"] = "Solid", ["guid"] = guid, ["box"] = new JArray(box) };
            const string duct = "8d2b4c4e-0000-4000-8000-000000000001", beam = "8d2b4c4e-0000-4000-8000-000000000002", pipe = "8d2b4c4e-0000-4000-8000-000000000003";

            // The sample is JSON in this host's own format, though it takes the .nwd extension
            // that Navisworks uses for its binary documents.
            var json = new JObject
            {
                ["units"] = "Meters",
                ["sourceGuid"] = "5f0c1a2b-3c4d-4e5f-8a9b-0c1d2e3f4a5b",
                ["models"] = new JArray(
                    new JObject { ["fileName"] = "Mechanical.nwc", ["root"] = new JObject { ["name"] = "Mechanical.nwc", ["class"] = "File", ["children"] = new JArray(Item("Duct 1", duct, 0, 0, 3, 10, 1, 3.5), Item("Pipe 1", pipe, 4, -1, 2.8, 5, 2, 3.2)) } },
                    new JObject { ["fileName"] = "Structure.nwc", ["root"] = new JObject { ["name"] = "Structure.nwc", ["class"] = "File", ["children"] = new JArray(Item("Beam 1", beam, 2, -2, 3.2, 3, 3, 3.6)) } }),
                ["grids"] = new JArray(new JObject { ["name"] = "Grid", ["origin"] = new JArray(0, 0, 0), ["levels"] = new JArray(new JObject { ["name"] = "Level 1", ["elevation"] = 0 }, new JObject { ["name"] = "Level 2", ["elevation"] = 3 }) }),
                ["clashTests"] = new JArray(new JObject
                {
                    ["name"] = "Mechanical vs Structure",
                    ["guid"] = "1b0e6d4a-0000-4000-8000-0000000000a1",
                    ["selectionA"] = new JArray(duct, pipe),
                    ["selectionB"] = new JArray(beam),
                    ["results"] = new JArray(
                        new JObject { ["name"] = "Clash1", ["guid"] = "1b0e6d4a-0000-4000-8000-0000000000b1", ["status"] = "New", ["item1"] = duct, ["item2"] = beam, ["center"] = new JArray(2.5, 0.5, 3.3) },
                        new JObject { ["name"] = "Clash2", ["guid"] = "1b0e6d4a-0000-4000-8000-0000000000b2", ["status"] = "Active", ["item1"] = pipe, ["item2"] = beam, ["center"] = new JArray(2.8, 1, 3.1) }),
                }),
            };

            var path = Path.Combine(Path.GetTempPath(), "navisworks-host-sample.nwd");
            File.WriteAllText(path, json.ToString());
            return path;
        }
    }
}
