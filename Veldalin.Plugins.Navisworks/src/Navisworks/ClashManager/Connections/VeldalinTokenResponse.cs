/*
 * Data shape for a token reply: access and refresh tokens, the token type, and creation time and
 * lifetime as integers.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    public class VeldalinTokenResponse
    {
        public string access_token;
        public string refresh_token;
        public string token_type;
        public int created_at;
        public int expires_in;
    }
}
