using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    /// <summary>
    /// Declared without an access modifier, so it is internal to this assembly.
    /// </summary>
    interface IClashApi
    {
        /// <summary>
        /// GetAssignees associated with the Project.
        /// </summary>
        /// <returns>
        /// Returns a list of Assignees.
        /// </returns>
        List<ClashManager.Assignee> GetAssignees();

        /// <summary>
        /// Create Clash Detective Issue.
        /// </summary>
        /// <returns>
        /// Returns Clash ID.
        /// </returns>
        string CreateIssue();
    }
}
