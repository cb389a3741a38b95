/*
 * Holds no members; opt-in serialization writes it as an empty JSON object.
 */
using Newtonsoft.Json;

namespace Veldalin.Plugins.Navisworks
{
    [JsonObject(MemberSerialization.OptIn)]
    internal class NavisworksSettings
    {
    }
}
