/*
 * Keeps the status of a Navisworks clash result and the status string of its linked Veldalin issue
 * in step. Each side has a previous and a current value. PendingClashStatus and
 * PendingVeldalinStatus turn these four values into the status each side should have.
 * PendingChange compares those targets with the current values and proposes at most one direction
 * of change. ExecuteSync carries that change out, and ExecuteIgnore skips it; both write the
 * values that become the new baseline into the linked clash record through LinkedClashDb.
 */
using Autodesk.Navisworks.Api.Clash;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;

internal class IssueStatusToSync : SyncBase
{
    public string PreviousVeldalinStatus { get; set; }
    public string CurrentVeldalinStatus { get; set; }
    public ClashResultStatus CurrentClashStatus { get; set; }
    /// <summary>
    /// Held as an int and compared to the enum by casting; ExecuteSync and ExecuteIgnore store the
    /// clash status in the record the same way.
    /// </summary>
    public int PreviousClashStatus { get; set; }

    /// <summary>
    /// Every read of PendingChange recomputes it from the four status values, so the direction seen
    /// here matches what PendingChange reports.
    /// </summary>
    internal override async Task ExecuteSync(VeldalinUtils veldalinUtils, DocumentClash clashDoc, LinkedClashDb linkedClashDb)
    {
        if (PendingChange.ChangeType == TypeOfChange.None)
            return;

        if (PendingChange.ChangeType == TypeOfChange.Navisworks)
        {
            try
            {
                // If this throws, the error is logged and the record is left as it was, so the
                // same change is proposed again on the next comparison.
                NavisApiNormalizer.SetClashTestStatus(clashDoc.TestsData, NavisClash, PendingClashStatus);

                var x = clash;

                x.Value.NavisStatus = (int)PendingClashStatus;
                // Setting the Veldalin baseline to its current value means neither side differs
                // from its baseline afterwards.
                x.Value.VeldalinStatus = CurrentVeldalinStatus;
                linkedClashDb.Update(x.Key, x.Value);
            }
            catch (System.Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to set Clash status");
            }
        }
        else if (PendingChange.ChangeType == TypeOfChange.Veldalin)
        {
            var response = new Veldalin.VeldalinCoordinationIssueStatusUpdate()
            {
                id = clash.Value.VeldalinId,
                status = PendingVeldalinStatus
            };
            var responseObj = await veldalinUtils.UpdateIssueAsync(response, false);

            // A null response is not logged and leaves the record unchanged, so the change stays
            // pending.
            if (responseObj != null)
            {
                var x = clash;
                // The status echoed by the service is stored rather than the requested one, so the
                // baseline follows what Veldalin actually saved.
                x.Value.VeldalinStatus = responseObj.status;
                x.Value.NavisStatus = (int)CurrentClashStatus;
                linkedClashDb.Update(x.Key, x.Value);
            }
        }
    }

    /// <summary>
    /// Accepts both current statuses as the new baseline without changing either system, so this
    /// difference is no longer reported.
    /// </summary>
    internal override void ExecuteIgnore(LinkedClashDb linkedClashDb)
    {
        clash.Value.VeldalinStatus = CurrentVeldalinStatus;
        clash.Value.NavisStatus = (int)CurrentClashStatus;
        linkedClashDb.Update(clash.Key, clash.Value);
    }

    public override PendingChange PendingChange
    {
        get
        {
            var ret = new PendingChange();

            // The Navisworks side is checked first, so when both sides changed, the Veldalin
            // status decides.
            if (PendingClashStatus != CurrentClashStatus)
            {
                ret.ChangeType = TypeOfChange.Navisworks;
                // New and Resolved get display text but no Reason.
                switch (PendingClashStatus)
                {
                    case ClashResultStatus.Approved:
                        ret.DisplayText = $"Navis -> Approved";
                        ret.Reason = "Issue was closed in Veldalin";
                        break;
                    case ClashResultStatus.Active:
                        ret.DisplayText = $"Navis -> Active";
                        ret.Reason = "Issue was reopened in Veldalin";
                        break;
                    case ClashResultStatus.New:
                        ret.DisplayText = $"Navis -> New";
                        break;
                    case ClashResultStatus.Reviewed:
                        ret.DisplayText = $"Navis -> Reviewed";
                        ret.Reason = "Issue was marked for review in Veldalin";
                        break;
                    case ClashResultStatus.Resolved:
                        ret.DisplayText = $"Navis -> Resolved";
                        break;
                }
            }
            else if (PendingVeldalinStatus != CurrentVeldalinStatus)
            {
                ret.ChangeType = TypeOfChange.Veldalin;

                // PendingVeldalinStatus only differs from the current value when it returns
                // "closed", "open" or "ready_for_review", so each such result has a case here.
                switch (PendingVeldalinStatus)
                {
                    case "closed":
                        ret.DisplayText = $"Veldalin -> Close";
                        if (CurrentClashStatus == ClashResultStatus.Approved)
                        {
                            ret.Reason = "Clash was approved in Navisworks";
                        }
                        else if (CurrentClashStatus == ClashResultStatus.Resolved)
                        {
                            ret.Reason = "Clash was resolved in Navisworks";
                        }
                        break;
                    case "open":
                        ret.DisplayText = $"Veldalin -> Open";
                        // This Reason uses the previous clash status because it describes the
                        // state the clash left. For example, Resolved before and Active now gives
                        // "Clash was unresolved".
                        if (PreviousClashStatus == (int)ClashResultStatus.Resolved)
                        {
                            ret.Reason = "Clash was unresolved in Navisworks";
                        }
                        else if (PreviousClashStatus == (int)ClashResultStatus.Approved)
                        {
                            ret.Reason = "Clash was unapproved in Navisworks";
                        }
                        break;
                    case "ready_for_review":
                        ret.DisplayText = $"Veldalin -> Ready for review";
                        ret.Reason = "Clash was marked reviewed in Navisworks";
                        break;
                }
            }
            else
            {
                ret.ChangeType = TypeOfChange.None;
                ret.DisplayText = "None";
            }

            return ret;
        }   
    }

    public string PendingVeldalinStatus 
    { 
        get
        {
            // if status has not changed in Navisworks then use the latest Veldalin status
            if (PreviousClashStatus == (int)CurrentClashStatus)
                return CurrentVeldalinStatus;

            // For example, a clash that was Active and is now Approved, while Veldalin is "open",
            // yields "closed". If the issue is already "closed", the later checks do not match and
            // the current value is returned.
            if (CurrentClashStatus == ClashResultStatus.Approved || CurrentClashStatus == ClashResultStatus.Resolved)
            {
                if (CurrentVeldalinStatus != "closed")
                    return "closed";
            }

            // Reopening only happens from "closed"; an issue that is "ready_for_review" is left as
            // it is.
            if ((CurrentClashStatus == ClashResultStatus.Active || CurrentClashStatus == ClashResultStatus.New) && CurrentVeldalinStatus == "closed")
                return "open";

            // Reviewed only promotes an "open" issue; any other Veldalin status is kept.
            if (CurrentClashStatus == ClashResultStatus.Reviewed && CurrentVeldalinStatus == "open")
                return "ready_for_review";

            return CurrentVeldalinStatus;
        }    
    }

    public ClashResultStatus PendingClashStatus
    {
        get
        {
            if(CurrentVeldalinStatus == PreviousVeldalinStatus)
                return CurrentClashStatus; // No Veldalin Change so keep Navisworks Status

            // A Resolved clash is never changed from the Veldalin side, whatever the new issue
            // status.
            if (CurrentClashStatus == ClashResultStatus.Resolved)
                return CurrentClashStatus;
            
            // Veldalin Status changed so match it
            if (CurrentVeldalinStatus == "closed" && CurrentClashStatus != ClashResultStatus.Approved)
                return ClashResultStatus.Approved;
            // New counts as already open. For example, if Veldalin changed to "open" while the
            // clash is Approved, the result is Active.
            if (CurrentVeldalinStatus == "open" && CurrentClashStatus != ClashResultStatus.Active && CurrentClashStatus != ClashResultStatus.New)
                return ClashResultStatus.Active;
            // An Approved clash is not lowered to Reviewed.
            if (CurrentVeldalinStatus == "ready_for_review" && CurrentClashStatus != ClashResultStatus.Reviewed && CurrentClashStatus != ClashResultStatus.Approved)
                return ClashResultStatus.Reviewed;
            // "moved_to_observation" also maps to Reviewed, under the same conditions as
            // "ready_for_review".
            if (CurrentVeldalinStatus == "moved_to_observation" && CurrentClashStatus != ClashResultStatus.Reviewed && CurrentClashStatus != ClashResultStatus.Approved)
                return ClashResultStatus.Reviewed;

            // Reached when the clash already matches, or when the Veldalin status is none of the
            // strings above.
            return CurrentClashStatus;
        }
    }
}
