/*
 * Pairs five clash result statuses with display labels, in the order New, Active, Reviewed,
 * Approved, Resolved.
 */
using Autodesk.Navisworks.Api.Clash;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public class ClashStatusListable
    {
        public string DisplayName { get; set; }
        public ClashResultStatus Status { get; set; }
    }

    public class ClashStatusList
    {
        /// <summary>
        /// As a field initializer, this builds a separate list for each ClashStatusList instance,
        /// so editing one instance's list leaves the others unchanged.
        /// </summary>
        public List<ClashStatusListable> ClashStatuses = new List<ClashStatusListable>()
        {
            new ClashStatusListable { DisplayName = "New", Status = ClashResultStatus.New },
            new ClashStatusListable { DisplayName = "Active", Status = ClashResultStatus.Active },
            new ClashStatusListable { DisplayName = "Reviewed", Status = ClashResultStatus.Reviewed },
            new ClashStatusListable { DisplayName = "Approved", Status = ClashResultStatus.Approved },
            new ClashStatusListable { DisplayName = "Resolved", Status = ClashResultStatus.Resolved }
        };
    }
}
