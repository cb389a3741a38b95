// 004's AutodeskMarkup.cs imports this namespace and uses nothing from it. A namespace reaches
// other assemblies only through a type in it, hence this empty marker.
namespace Veldalin.Api.Cache
{
    internal static class NamespaceMarker
    {
    }
}
