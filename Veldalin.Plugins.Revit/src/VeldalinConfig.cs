/*
 * Holds OAuth client settings and the UI service base URL read from JSON.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins;

internal class VeldalinConfig
{
    /// <summary>
    /// Not serialized; appends /callback to UIServiceUrl, so a trailing slash there gives a double
    /// slash.
    /// </summary>
    public string AuthCallbackUrl => UIServiceUrl + "/callback";

    [JsonProperty("clientId")]
    public string ClientId { get; set; } = "YOUR_CLIENT_ID";

    [JsonProperty("clientSecret")]
    public string ClientSecret { get; set; } = "YOUR_CLIENT_SECRET";

    [JsonProperty("uiServiceUrl")]
    public string UIServiceUrl { get; set; } = "http://localdev:5001";
}
