namespace Veldalin.Plugins
{
    /// <summary>
    /// Message sent when a plugin needs to be updated.
    /// </summary>
    public sealed record PluginUpdateAvailableChangedMessage
    {
    }
}
