// 003's OAuthUtility.cs imports this namespace and uses nothing from it. A namespace reaches
// other assemblies only through a type in it, hence this empty marker.
namespace Veldalin.Api.Cryptography
{
    internal static class NamespaceMarker
    {
    }
}
