using System.IO;
using System.Reflection;

namespace Veldalin.Plugins;

/// <summary>Resolves the plug-in's dependent assemblies from the plug-in's own folder, which the host does not probe.</summary>
internal static class AssemblyLoader
{
    public static string AssemblyPath { get; } = Path.GetDirectoryName(typeof(AssemblyLoader).Assembly.Location) ?? string.Empty;

    public static void Register() => AppDomain.CurrentDomain.AssemblyResolve += HandleAssemblyResolve;

    public static void Unregister() => AppDomain.CurrentDomain.AssemblyResolve -= HandleAssemblyResolve;

    private static Assembly HandleAssemblyResolve(object sender, ResolveEventArgs args)
    {
        var path = Path.Combine(AssemblyPath, new AssemblyName(args.Name).Name + ".dll");
        return File.Exists(path) ? Assembly.LoadFrom(path) : null;
    }
}
