/*
 * Gets the UIApplication behind a UIControlledApplication by calling its non-public
 * getUIApplication method through reflection.
 */
using Autodesk.Revit.UI;
using System;
using System.Reflection;

namespace Veldalin.Plugins.Revit
{
  internal static class ApplicationExtensions
  {
    public static UIApplication GetUIApplication(this UIControlledApplication application)
    {
      try
      {
        var methodInfo = typeof(UIControlledApplication).GetMethod("getUIApplication", BindingFlags.NonPublic | BindingFlags.Instance);
        var resultObject = methodInfo.Invoke(application, null);

        // Yields null when the result is not a UIApplication; exceptions are logged and also yield
        // null.
        return resultObject as UIApplication;
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex);
      }

      return null;
    }
  }
}
