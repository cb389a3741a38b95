/*
 * Holds free-form settings read from JSON: because serialization is opt-in and Options carries
 * JsonExtensionData, every JSON property lands in Options under its exact, case-sensitive name.
 * The typed GetValue overloads return a stored value only when its JSON token type matches,
 * otherwise the caller's default; for example {"count": "5"} read as an int yields the default,
 * because that token is a String.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Veldalin.Plugins;

[JsonObject(MemberSerialization.OptIn)]
internal class SaveSettings
{
    public bool GetValue(string key, bool defaultValue)
    {
        if (Options.TryGetValue(key, out var token) &&
            token.Type == JTokenType.Boolean)
        {
            return (bool)token;
        }

        return defaultValue;
    }

    public int GetValue(string key, int defaultValue)
    {
        if (Options.TryGetValue(key, out var token) &&
            token.Type == JTokenType.Integer)
        {
            return (int)token;
        }

        return defaultValue;
    }

    public string GetValue(string key, string defaultValue)
    {
        if (Options.TryGetValue(key, out var token) &&
            token.Type == JTokenType.String)
        {
            return (string)token;
        }

        return defaultValue;
    }

    [JsonExtensionData]
    public Dictionary<string, JToken> Options { get; set; } = new Dictionary<string, JToken>();
}
