/*
 * Holds the LaunchDarkly mobile key read from the "mobileKey" JSON property.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins
{
  internal class LaunchDarklyConfig
  {
    [JsonProperty("mobileKey")]
    public string MobileKey { get; set; } = "YOUR_LAUNCHDARKLY_MOBILE_KEY";
  }
}
