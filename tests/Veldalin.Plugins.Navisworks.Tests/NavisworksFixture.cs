using Autodesk.Navisworks.Api;
using Veldalin.Tests;
using Xunit;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>
/// The plug-in as Navisworks (its stand-in) loads it, with the API stand-in on the port the plug-in's Development
/// configuration names, and the Credential Manager stand-in's store in a folder of its own.
/// </summary>
public sealed class NavisworksFixture : IDisposable
{
    public NavisworksFixture()
    {
        Environment.SetEnvironmentVariable("VELDALIN_CREDENTIALS", Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName);
        Server = new VeldalinServerProcess(5000);
        MessengerWithoutWpf.Use(typeof(PluginHost).Assembly);
        NavisworksHost.LoadPluginAssembly(typeof(NavisworksHost).Assembly);
        NavisworksHost.SetMainDocument(new Document());
        NavisworksHost.LoadPluginAssembly(typeof(PluginHost).Assembly);
    }

    public VeldalinServerProcess Server { get; }

    /// <summary>Signs in through the plug-in: its authorize URL, the code the sign-in stand-in grants, then the token.</summary>
    public Task SignInAsync() => PluginCloud.SignInAsync();

    public void Dispose() => Server.Dispose();
}

[CollectionDefinition("navisworks")]
public class NavisworksCollection : ICollectionFixture<NavisworksFixture>
{
}
