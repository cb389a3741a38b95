/*
 * Compares one clash's assignee as it was and as it is now, both in Veldalin and in Navisworks,
 * and decides which side to update. Only a Veldalin-side change produces an action, which is
 * pushing that assignee into the Navisworks clash result; a change made only in Navisworks yields
 * no pending change. ExecuteSync applies that push and saves both assignees to the linked clash
 * database, while ExecuteIgnore saves the current values without editing the clash.
 */
using System.Threading.Tasks;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;

public class IssueAssigneeToSync : SyncBase
{
    public string PreviousVeldalinAssignee { get; set; }
    public string CurrentVeldalinAssignee { get; set; }
    public string PreviousClashAssignee { get; set; }
    public string CurrentClashAssignee { get; set; }

    public override PendingChange PendingChange
    {
        get
        {
            var retVal = new PendingChange();
            // Example: previous Veldalin "A", current Veldalin "B", current clash "A" gives
            // PendingClashAssignee "B", which differs from "A", so Navisworks is told to assign
            // "B".
            if (PendingClashAssignee != CurrentClashAssignee)
            {
                retVal.ChangeType = TypeOfChange.Navisworks;
                if (string.IsNullOrEmpty(PendingClashAssignee))
                {
                    retVal.DisplayText = "Navis -> Unassign";
                    retVal.Reason = "Assignee was removed in Veldalin";
                }
                else
                {
                    retVal.DisplayText = $"Navis -> Assign to {PendingClashAssignee}";
                    retVal.Reason = "Assignee was changed in Veldalin";
                }
            }
            else if (PendingVeldalinAssignee != CurrentVeldalinAssignee)
            {
                // A change made only in Navisworks is not sent to Veldalin; it reports None
                // exactly like the final branch.
                retVal.ChangeType = TypeOfChange.None;
                retVal.DisplayText = "None";
            }
            else
            {
                retVal.ChangeType = TypeOfChange.None;
                retVal.DisplayText = "None";
            }

            return retVal;
        }
    }

    #region Props that matter for change detection identification (e.g. we don't care about the Ignore)
    public string PendingVeldalinAssignee => PreviousClashAssignee == CurrentClashAssignee ? CurrentVeldalinAssignee : CurrentClashAssignee;
    /// <summary>
    /// When both sides changed, the Veldalin value wins here, so a concurrent Navisworks edit is
    /// overwritten.
    /// </summary>
    public string PendingClashAssignee => CurrentVeldalinAssignee == PreviousVeldalinAssignee ? CurrentClashAssignee : CurrentVeldalinAssignee;

    internal override void ExecuteIgnore(LinkedClashDb linkedClashDb)
    {
        // Saves the current pair from both sides without touching the Navisworks clash.
        clash.Value.VeldalinAssignment = CurrentVeldalinAssignee;
        clash.Value.NavisAssignment = CurrentClashAssignee;
        linkedClashDb.Update(clash.Key, clash.Value);
    }
    #endregion

    internal override Task ExecuteSync(VeldalinUtils veldalinUtils, DocumentClash clashDoc, LinkedClashDb linkedClashDb)
    {
        // PendingChange builds a new object on every read, so it is evaluated twice here.
        if (PendingChange.ChangeType == TypeOfChange.None)
            return Task.CompletedTask;
        
        if (PendingChange.ChangeType == TypeOfChange.Navisworks)
        {
            try
            {
                // Any exception from this edit or the database update is swallowed, and the saved
                // pair then stays unchanged.
                clashDoc.TestsData.TestsEditResultAssignedTo(NavisClash, new Autodesk.Navisworks.Api.Assignee(PendingClashAssignee));

                var clashData = clash;
                clashData.Value.NavisAssignment = PendingClashAssignee;
                clashData.Value.VeldalinAssignment = CurrentVeldalinAssignee;
                linkedClashDb.Update(clashData.Key, clashData.Value);
            }
            catch
            {
            }
        }

        return Task.CompletedTask;
    }
}
