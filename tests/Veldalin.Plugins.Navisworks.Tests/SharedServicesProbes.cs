using System.Collections.Concurrent;
using System.Net.Http;
using System.Text;
using CommunityToolkit.Mvvm.Messaging;
using Xunit;

namespace Veldalin.Plugins.Navisworks.Tests;

/// <summary>Collects the plug-in's messages of one kind, as a recipient on PluginHost.Messenger.</summary>
internal sealed class MessageInbox<T> : IDisposable where T : class
{
    private readonly ConcurrentQueue<T> _messages = new();

    public MessageInbox() => PluginHost.Messenger.Register<MessageInbox<T>, T>(this, (inbox, message) => inbox._messages.Enqueue(message));

    /// <summary>The next message that matches, waiting up to 10 s; null when none came.</summary>
    public async Task<T> Next(Func<T, bool> match = null)
    {
        for (var waited = 0; waited < 10000; waited += 20)
        {
            while (_messages.TryDequeue(out var message))
            {
                if (match?.Invoke(message) ?? true)
                {
                    return message;
                }
            }
            await Task.Delay(20);
        }
        return null;
    }

    public void Dispose() => PluginHost.Messenger.UnregisterAll(this);
}

internal static class Probe
{
    /// <summary>Waits up to 10 s for the condition.</summary>
    public static async Task<bool> Eventually(Func<bool> condition)
    {
        for (var waited = 0; waited < 10000 && !condition(); waited += 20)
        {
            await Task.Delay(20);
        }
        return condition();
    }

    /// <summary>Posts to a control endpoint of the API stand-in (/_stub/fail, /_stub/config).</summary>
    public static async Task<HttpResponseMessage> Stub(this NavisworksFixture navisworks, string path, string json)
    {
        using var http = new HttpClient();
        var answer = await http.PostAsync(new Uri(navisworks.Server.Uri, path), new StringContent(json, Encoding.UTF8, "application/json"));
        return answer.EnsureSuccessStatusCode();
    }

    /// <summary>Signs in through the plug-in and waits until SessionManager holds the user, so no sign-in call is still running.</summary>
    public static async Task SignInQuietlyAsync(this NavisworksFixture navisworks)
    {
        await navisworks.SignInAsync();
        Assert.True(await Eventually(() => PluginHost.Session.User != null));
    }
}

/// <summary>
/// The flag file of the LaunchDarkly stand-in: the Development configuration's mobile key, a path the stand-in takes
/// relative to the working directory. FeatureFlagManager follows it once initialized, as App does on the first Idle.
/// </summary>
internal static class FlagFile
{
    private static readonly Lazy<Task> Initialized = new(() => PluginHost.FeatureFlags.Initialize());

    public static string Path => System.IO.Path.GetFullPath(PluginConfig.Load(PluginEnvironment.Development).LaunchDarkly.MobileKey);

    /// <summary>Writes the flag file and waits for the plug-in's message about the flag named.</summary>
    public static async Task WriteAsync(string json, FeatureFlag flag, bool value)
    {
        await Initialized.Value;
        using var changes = new MessageInbox<FeatureFlagChangedMessage>();
        File.WriteAllText(Path, json);
        Assert.NotNull(await changes.Next(m => m.Flag == flag && m.Value == value));
    }

    /// <summary>Puts every flag back to its default and removes the file.</summary>
    public static async Task ResetAsync()
    {
        File.WriteAllText(Path, "{\"auto-refresh-token\":false,\"coordination-issues\":false,\"export-models\":true}");
        await Probe.Eventually(() => !PluginHost.FeatureFlags.IsAutoRefreshTokenEnabled && !PluginHost.FeatureFlags.IsCoordinationIssuesEnabled
            && PluginHost.FeatureFlags.IsExportModelsEnabled);
        File.Delete(Path);
    }
}
