/*
 * Holds the mobile key FeatureFlagManager builds its client with.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins;

internal class LaunchDarklyConfig
{
    [JsonProperty("mobileKey")]
    public string MobileKey { get; set; } = "YOUR_LAUNCHDARKLY_MOBILE_KEY";
}
