// BaseManager and Analytics import this namespace; nothing in it is used yet.
namespace Veldalin.Api.Caching
{
}
