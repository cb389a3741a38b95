/*
 * Deserializes plugin settings, chosen per environment from the Resources.Configuration strings,
 * into one object with error-reporting, feature-flag and service sections. Load(environment) looks
 * up the resource text and hands it to Load(json). An environment other than the three handled
 * values throws InvalidOperationException. Any section missing from the JSON keeps its freshly
 * constructed default.
 */
using System;
using Newtonsoft.Json;
using Plugin = Veldalin.Plugins.Resources.Configuration;

namespace Veldalin.Plugins
{
  internal class PluginConfig
  {
    public static PluginConfig Load(PluginEnvironment environment)
    {
      var json = GetConfigurationResource(environment);
      return Load(json);
    }
   
    internal static PluginConfig Load(string json)
    {
      return JsonConvert.DeserializeObject<PluginConfig>(json);
    }

    private static string GetConfigurationResource(PluginEnvironment environment)
    {
      return environment switch
      {
        PluginEnvironment.Development => Plugin.Development,
        PluginEnvironment.Production  => Plugin.Production,
        PluginEnvironment.Staging     => Plugin.Staging,
        _ => throw new InvalidOperationException()
      };
    }

    [JsonProperty("bugsnag")]
    public BugsnagConfig Bugsnag { get; set; } = new();

    [JsonProperty("launchDarkly")]
    public LaunchDarklyConfig LaunchDarkly { get; set; } = new();

    [JsonProperty("veldalin")]
    public VeldalinConfig Veldalin { get; set; } = new();
  }
}
