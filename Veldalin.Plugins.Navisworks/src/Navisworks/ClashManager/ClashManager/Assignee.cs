/*
 * Holds one issue assignee as plain settable properties. The second constructor copies a service
 * assignee response into it, taking Email from the response's login field and Company from
 * company_name.
 */
using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using Autodesk.Navisworks.ComApi;
namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager
{
    class Assignee
    {
        public Assignee()
        {

        }


        public Assignee(VeldalinCoordinationAssigneeResponse veldalinAssignee)
        {
            Name = veldalinAssignee.name;
            Email = veldalinAssignee.login;
            Company = veldalinAssignee.company_name;
            Id = veldalinAssignee.id;
        }

        public string Name { get; set; }
        public string Email { get; set; }
        public string Company { get; set; }

        public long Id { get; set; }

    }
}
