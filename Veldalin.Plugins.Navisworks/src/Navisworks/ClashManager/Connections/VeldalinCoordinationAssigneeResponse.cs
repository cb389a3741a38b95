/*
 * Data shape for an assignee: numeric id, login, display name and company name.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    internal class VeldalinCoordinationAssigneeResponse
    {
        public long id;
        public string login;
        public string name;
        public string company_name;
    }
}
