/*
 * Holds error-reporting settings mapped from JSON by the listed property names; any key the JSON
 * omits keeps the default assigned here.
 */
using Newtonsoft.Json;
using Serilog.Events;

namespace Veldalin.Plugins;

internal class BugsnagConfig
{
    [JsonProperty("apiKey")]
    public string ApiKey { get; set; } = "YOUR_BUGSNAG_API_KEY";

    [JsonProperty("autoCaptureSessions")]
    public bool AutoCaptureSessions { get; set; } = true;

    [JsonProperty("autoNotify")]
    public bool AutoNotify { get; set; } = true;

    [JsonProperty("minimumLogLevel")]
    public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Warning;

    /// <summary>
    /// With all defaults, ReleaseStage is not one of these stages.
    /// </summary>
    [JsonProperty("notifyReleaseStages")]
    public string[] NotifyReleaseStages { get; set; } =
        { "staging", "production" };

    [JsonProperty("projectNamespaces")]
    public string[] ProjectNamespaces { get; set; } = { "Veldalin.Plugins" };

    /// <summary>
    /// Not serialized as a list; a single stage name matched against NotifyReleaseStages.
    /// </summary>
    [JsonProperty("releaseStage")]
    public string ReleaseStage { get; set; } = "development";
}
