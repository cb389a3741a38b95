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

    [JsonProperty("uiServiceUrl")]
    public string UIServiceUrl { get; set; } = "http://localdev:5001"; 
  }
}
