/*
 * Collects any JSON save options as extension data and reads them back by key through typed
 * getters. Each getter returns its default when the key is missing or when the token has another
 * JSON type. For example, the string "true" falls back under the bool overload.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Veldalin.Plugins;

[JsonObject(MemberSerialization.OptIn)]
internal class SaveSettings
{
    [JsonExtensionData]
    public Dictionary<string, JToken> Options { get; set; } = new();

    public bool GetValue(string key, bool defaultValue)
    {
        if (Options.TryGetValue(key, out var token) && token.Type == JTokenType.Boolean)
        {
            return (bool)token;
        }

        return defaultValue;
    }

    public int GetValue(string key, int defaultValue)
    {
        if (Options.TryGetValue(key, out var token) && token.Type == JTokenType.Integer)
        {
            return (int)token;
        }

        return defaultValue;
    }

    public string GetValue(string key, string defaultValue)
    {
        if (Options.TryGetValue(key, out var token) && token.Type == JTokenType.String)
        {
            return (string)token;
        }

        return defaultValue;
    }
}
