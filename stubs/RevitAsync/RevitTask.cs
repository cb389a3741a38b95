// Stand-in for Revit.Async (the RevitTask class of the Revit.Async package; not served): only the members the plug-in
// calls. The delegate runs at once on the caller, in the Revit stand-in's API context (its UIApplication); a thrown
// exception faults the returned task.
using System;
using System.Threading.Tasks;
using Autodesk.Revit.UI;

namespace Revit.Async
{
    public class RevitTask
    {
        private static UIApplication _application;

        public static void Initialize(UIControlledApplication application) => _application = application.getUIApplication();

        public static Task RunAsync(Action<UIApplication> action) => RunAsync<object>(app =>
        {
            action(app);
            return null;
        });

        public static Task<TResult> RunAsync<TResult>(Func<UIApplication, TResult> function)
        {
            if (_application is null) return Task.FromException<TResult>(new InvalidOperationException("RevitTask has not been initialized."));
            try
            {
                return Task.FromResult(function(_application));
            }
            catch (Exception exception)
            {
                return Task.FromException<TResult>(exception);
            }
        }

        public static Task RunAsync(Func<UIApplication, Task> function) => RunAsync<Task>(function).Unwrap();
    }
}
