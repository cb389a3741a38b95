using System;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// OAuth token answer, kept as the signed-in session. Round-trips through JSON with the same
    /// names as the token endpoint's answer.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class OAuthSession
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }

        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonProperty("token_type")]
        public string TokenType { get; set; }

        /// <summary>
        /// Lifetime in seconds from <see cref="CreatedAt"/>.
        /// </summary>
        [JsonProperty("expires_in")]
        public long ExpiresIn { get; set; }

        /// <summary>
        /// Unix seconds; 0 when unknown.
        /// </summary>
        [JsonProperty("created_at")]
        public long CreatedAt { get; set; }

        public DateTimeOffset ExpiresAt => DateTimeOffset.FromUnixTimeSeconds(CreatedAt + ExpiresIn);
    }
}
