using Newtonsoft.Json;

namespace Veldalin.Plugins
{
  internal class VeldalinConfig
  {
    /// <summary>
    /// Built on each read, so it follows later changes to UIServiceUrl; a trailing slash gives
    /// "//callback".
    /// </summary>
    public string AuthCallbackUrl => $"{UIServiceUrl}/callback";

    [JsonProperty("clientId")]
    public string ClientId { get; set; } = "YOUR_CLIENT_ID";

    [JsonProperty("clientSecret")]
    public string ClientSecret { get; set; } = "YOUR_CLIENT_SECRET";

    /// <summary>The cloud API's address; empty keeps the SDK's production default.</summary>
    [JsonProperty("apiUri")]
    public string ApiUri { get; set; }

    /// <summary>The sign-in service's address; empty keeps the SDK's production default.</summary>
    [JsonProperty("authUri")]
    public string AuthUri { get; set; }

    [JsonProperty("uiServiceUrl")]
    public string UIServiceUrl { get; set; } = "http://localdev:5001"; 
  }
}
