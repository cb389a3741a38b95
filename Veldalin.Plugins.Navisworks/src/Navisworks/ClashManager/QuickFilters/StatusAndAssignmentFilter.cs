/*
 * Hides clash results unless they have both the given status and the given assignee, and describes
 * that rule in text.
 */
using Autodesk.Navisworks.Api.Clash;

namespace Veldalin.Plugins.Navisworks.ClashManager.QuickFilters
{
    class StatusAndAssignmentFilter : Autodesk.Navisworks.Clash.QuickFilter
    {
        private readonly ClashResultStatus status;
        private readonly string assignment;

        public StatusAndAssignmentFilter(ClashResultStatus status, string assignment)
        {
            this.status = status;
            this.assignment = assignment;
        }

        protected override string GetFilterDisplayString()
        {
            // Null or whitespace-only assignments are shown as "unassigned".
            var assignmentName = assignment == null || assignment.Trim() == string.Empty ? "unassigned" : assignment;
            return $"Status is {status} AND Assignment is {assignmentName}";
        }

        protected override bool IsFilteredOutImpl(IClashResult result)
        {
            if (result == null) return true;
            // A result stays only if both values match; the assignee check is exact,
            // case-sensitive string equality.
            return result.Status != status || result.AssignedTo != assignment;
        }

    }
}
