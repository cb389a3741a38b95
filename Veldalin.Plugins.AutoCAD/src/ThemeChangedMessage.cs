/*
 * Record carrying the AppTheme that UpdateTheme broadcasts after each theme read.
 */
namespace Veldalin.Plugins;

public sealed record ThemeChangedMessage
{
    public AppTheme Theme { get; set; }
}
