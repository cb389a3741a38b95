/*
 * Holds error-reporting settings read from JSON under each attribute's property name. Any key
 * absent from the JSON keeps its initializer value, so even an empty object yields warning-level
 * reporting, session capture and automatic notification switched on, release stage "development",
 * and notification limited to "staging" and "production".
 */
using Newtonsoft.Json;
using Serilog.Events;

namespace Veldalin.Plugins
{
  internal class BugsnagConfig
  {
    [JsonProperty("apiKey")]
    public string ApiKey { get; set; } = "YOUR_BUGSNAG_API_KEY";

    /// <summary>Where reports are sent; empty keeps Bugsnag's own service.</summary>
    [JsonProperty("endpoint")]
    public string Endpoint { get; set; }

    [JsonProperty("autoCaptureSessions")]
    public bool AutoCaptureSessions { get; set; } = true;

    [JsonProperty("autoNotify")]
    public bool AutoNotify { get; set; } = true;

    [JsonProperty("minimumLogLevel")]
    public LogEventLevel MinimumLogLevel { get; set; } = LogEventLevel.Warning;

    [JsonProperty("notifyReleaseStages")]
    public string[] NotifyReleaseStages { get; set; } = { "staging", "production" };

    [JsonProperty("projectNamespaces")]
    public string[] ProjectNamespaces { get; set; } = { "Veldalin.Plugins" };

    [JsonProperty("releaseStage")]
    public string ReleaseStage { get; set; } = "development";
  }
}
