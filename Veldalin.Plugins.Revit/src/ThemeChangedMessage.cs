/*
 * Messenger message carrying the theme that UIManager derived from Revit.
 */
namespace Veldalin.Plugins;

public sealed record ThemeChangedMessage
{
    public AppTheme Theme { get; set; }
}
