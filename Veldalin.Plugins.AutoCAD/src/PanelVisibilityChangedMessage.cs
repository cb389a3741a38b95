/*
 * Record with value equality carrying the PanelType of a visibility message.
 */
namespace Veldalin.Plugins;

public sealed record PanelVisibilityChangedMessage
{
    public PanelType PanelType { get; set; }
}
