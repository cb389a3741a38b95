/*
 * Hooks the plugin into Revit's application lifecycle. The constructor registers the assembly
 * loader before Revit calls OnStartup. OnStartup sets the product on PluginHost, initializes
 * Revit.Async and the UI manager, and subscribes an Idling handler that initializes feature flags
 * on the first idle. When the link flag is on, it also registers the resource server with Revit's
 * external resource service. OnShutdown undoes the UI and loader setup in the reverse order.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB.ExternalService;
using Autodesk.Revit.UI.Events;
using System;

namespace Veldalin.Plugins.Revit
{
  [Transaction(TransactionMode.Manual)]
  public class App : Autodesk.Revit.UI.IExternalApplication
  {
    public App()
    {
      AssemblyLoader.Register();
    }

    /// <summary>
    /// Any exception is logged and reported to Revit as Failed rather than propagated.
    /// </summary>
    public Autodesk.Revit.UI.Result OnShutdown(Autodesk.Revit.UI.UIControlledApplication application)
    {
      try
      {
        UIManager.Uninitialize();
        AssemblyLoader.Unregister();

        return Autodesk.Revit.UI.Result.Succeeded;
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex);
      }

      return Autodesk.Revit.UI.Result.Failed;
    }

    public Autodesk.Revit.UI.Result OnStartup(Autodesk.Revit.UI.UIControlledApplication application)
    {
      try
      {
        PluginHost.SetProduct(application);
        global::Revit.Async.RevitTask.Initialize(application);
        // The UIApplication comes from the reflection helper, which returns null if the lookup
        // fails.
        UIManager.Initialize(application.GetUIApplication());

        application.Idling += HandleApplicationIdle;

        if (PluginHost.FeatureFlags.IsRevitLinkEnabled)
        {
          var service = ExternalServiceRegistry.GetService(ExternalServices.BuiltInExternalServices.ExternalResourceService);
          if (service != null)
          {
            var server = new VeldalinResourceServer();
            service.AddServer(server);
          }
        }

        return Autodesk.Revit.UI.Result.Succeeded;
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex);
      }

      return Autodesk.Revit.UI.Result.Failed;
    }

    private async void HandleApplicationIdle(object sender, IdlingEventArgs e)
    {
      var application = sender as Autodesk.Revit.UI.UIApplication;

      // Unsubscribes before awaiting, so feature flags are initialized only on the first idle
      // event.
      application.Idling -= HandleApplicationIdle;

      try
      {
        await PluginHost.FeatureFlags.Initialize().ConfigureAwait(false);
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex);
      }
    }
  }
}
