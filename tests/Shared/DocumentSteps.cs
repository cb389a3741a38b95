using System.Reflection;
using System.Threading.Tasks;
using Veldalin.Plugins;

namespace Veldalin.Tests;

/// <summary>
/// DocumentController's private step below the UIManager call its public job method starts with: Mono can't load
/// UIManager, whose dialog field is a WPF window.
/// </summary>
public static class DocumentSteps
{
    public static async Task<T> Below<T>(string method, params object[] args)
    {
        var task = (Task)typeof(DocumentController).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(PluginHost.Document, args);
        await task;
        return task is Task<T> result ? result.Result : default;
    }

    public static Task Below(string method, params object[] args) => Below<object>(method, args);
}
