/*
 * Carries one flag and its new boolean value; FeatureFlagManager sends it on the messenger.
 */
namespace Veldalin.Plugins;

public sealed record class FeatureFlagChangedMessage
{
    public FeatureFlag Flag { get; set; }

    public bool Value { get; set; }
}
