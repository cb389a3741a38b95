/*
 * Deserializes plugin settings from JSON into three sections, each created with defaults so a
 * section absent from the JSON still exists. Load with an environment picks the matching embedded
 * Configuration resource and parses it.
 */
using Newtonsoft.Json;
using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins;

internal class PluginConfig
{
    [JsonProperty("bugsnag")]
    public BugsnagConfig Bugsnag { get; set; } = new();

    [JsonProperty("launchDarkly")]
    public LaunchDarklyConfig LaunchDarkly { get; set; } = new();

    [JsonProperty("veldalin")]
    public VeldalinConfig Veldalin { get; set; } = new();

    public static PluginConfig Load(PluginEnvironment environment)
    {
        return Load(GetConfigurationResource(environment));
    }

    internal static PluginConfig Load(string json)
    {
        return JsonConvert.DeserializeObject<PluginConfig>(json);
    }

    /// <summary>
    /// Only Development, Production and Staging map to a resource; any other value throws
    /// InvalidOperationException.
    /// </summary>
    private static string GetConfigurationResource(PluginEnvironment environment) =>
        environment switch
        {
            PluginEnvironment.Development => Configuration.Development,
            PluginEnvironment.Production  => Configuration.Production,
            PluginEnvironment.Staging     => Configuration.Staging,
            _                       => throw new InvalidOperationException(),
        };
}
