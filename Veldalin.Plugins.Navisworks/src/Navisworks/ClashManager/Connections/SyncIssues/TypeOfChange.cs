/*
 * Enumerates the change kinds Veldalin, Navisworks and None.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues
{
    public enum TypeOfChange
    {
        Veldalin, Navisworks, None
    }
}
