/*
 * Hooks the plugin into AutoCAD's load and unload. The constructor registers the assembly loader,
 * and Initialize records the product and waits on Idle for the ribbon. Terminate undoes each step
 * in turn and logs any exception instead of throwing it.
 */
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

[assembly: ExtensionApplication(typeof(Veldalin.Plugins.AutoCAD.App))]

namespace Veldalin.Plugins.AutoCAD;

/// <summary>
/// The Idle handler finishes setup once the ribbon exists, because the ribbon is not ready yet
/// when AutoCAD loads the plugin.
/// </summary>
public class App : IExtensionApplication
{
    public App()
    {
        AssemblyLoader.Register();
    }

    public void Initialize()
    {
        PluginHost.SetProduct();
        Application.Idle += HandleApplicationIdle;
    }

    public void Terminate()
    {
        try
        {
            // Unhooked here too, in case AutoCAD unloads before the ribbon appeared and the
            // handler could remove itself.
            Application.Idle -= HandleApplicationIdle;
            UIManager.Uninitialize();
            PluginHost.FeatureFlags.Dispose();
            PluginHost.Api.Dispose();

            AssemblyLoader.Unregister();
        }
        catch (System.Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private async void HandleApplicationIdle(object sender, EventArgs e)
    {
        // Idle fires repeatedly, so the handler stays attached and tries again until both the
        // application menu and the ribbon exist.
        if (ComponentManager.ApplicationMenu == null || ComponentManager.Ribbon == null)
        {
            return;
        }

        // Run only once
        Application.Idle -= HandleApplicationIdle;

        try
        {
            UIManager.Initialize();

            await PluginHost.FeatureFlags.Initialize();
        }
        catch (System.Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }
}
