using Newtonsoft.Json;

namespace Veldalin.Plugins.AutoCAD;

/// <summary>
/// Export settings the page reads; AutoCAD exports have none, so this serializes to an empty object.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
internal class AutoCADSettings
{
}
