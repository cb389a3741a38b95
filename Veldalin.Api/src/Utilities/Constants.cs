// Models/UserInfo.cs imports this namespace (the older Veldalin.Utilities library); nothing in it is used.
namespace Veldalin.Utilities.Constants
{
}
