/*
 * One shared Progress<double> whose reports are sent as ProgressChangedMessage percentages only
 * between Register and Unregister; reports outside that span are dropped. Progress<T> posts each
 * report to the synchronization context captured when it is built.
 */
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

/// <summary>Turns Progress&lt;double&gt; reports (0..1) into the percent the status bar shows.</summary>
internal sealed class ApplicationProgressHandler
{
    private bool _registered;

    private ApplicationProgressHandler() => Progress = new Progress<double>(Report);

    public static ApplicationProgressHandler Instance { get; } = new();

    public Progress<double> Progress { get; }

    public void Register() => _registered = true;

    public void Unregister() => _registered = false;

    private void Report(double value)
    {
        if (_registered)
        {
            // A report of 0.25 is sent as Progress 25.
            PluginHost.Messenger.Send(new ProgressChangedMessage { Progress = value * 100 });
        }
    }
}
