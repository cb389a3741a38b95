using Autodesk.Navisworks.Api.Clash;
using System.Threading.Tasks;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;

/// <summary>
/// Proposes a single name update per linked clash, comparing the names recorded at the last
/// agreement (Previous) with the live ones (Current) on each side.
/// </summary>
internal class IssueNameToSync : SyncBase
{
    public string PreviousVeldalinName { get; set; }
    public string CurrentVeldalinName { get; set; }
    public string PreviousClashName { get; set; }
    public string CurrentClashName { get; set; }

    public override PendingChange PendingChange
    {
        get
        {
            var ret = new PendingChange();

            // The Navisworks side is checked first, so when both names changed since the last
            // sync, the Veldalin name wins and is pushed to the clash.
            if(PendingClashName != CurrentClashName)
            {
                ret.ChangeType = TypeOfChange.Navisworks;
                ret.DisplayText = $"Navis -> Change clash name to {PendingClashName}";
                ret.Reason = "Issue name was changed in Veldalin";
            }
            else if (PendingVeldalinName != CurrentVeldalinName)
            {
                ret.ChangeType = TypeOfChange.Veldalin;
                ret.DisplayText = $"Veldalin -> Change issue name to {PendingVeldalinName}";
                ret.Reason = "Clash name was changed in Navisworks";
            }
            else
            {
                ret.ChangeType = TypeOfChange.None;
                ret.DisplayText = "None";
            }

            return ret;
        }
    }


    public string PendingVeldalinName
    {
        get
        {
            // If the clash name is unchanged, the issue keeps its own name; otherwise the clash
            // name is proposed, e.g. previous "A", current "B" gives "B".
            if (PreviousClashName == CurrentClashName)
                return CurrentVeldalinName;
            else
                return CurrentClashName;
        }
    }

    public string PendingClashName
    {
        get
        {
            // A changed Veldalin name takes priority; with no change the current clash name is
            // returned, so PendingClashName then equals CurrentClashName and no Navisworks change
            // is proposed.
            if (CurrentVeldalinName != PreviousVeldalinName)
                return CurrentVeldalinName;
            else
                return CurrentClashName;
        }
    }

    internal override void ExecuteIgnore(LinkedClashDb linkedClashDb)
    {
        // Ignoring records the live values as the new baseline, so the same difference is not
        // proposed again.
        clash.Value.VeldalinName = CurrentVeldalinName;
        clash.Value.NavisName = CurrentClashName;   
        linkedClashDb.Update(clash.Key, clash.Value);
    }

    internal override async Task ExecuteSync(VeldalinUtils veldalinUtils, DocumentClash clashDoc, LinkedClashDb linkedClashDb)
    {
        if (PendingChange.ChangeType == TypeOfChange.None)
            return;

        if (PendingChange.ChangeType == TypeOfChange.Navisworks)
        {
            try
            {
                clashDoc.TestsData.TestsEditDisplayName(NavisClash, PendingClashName);

                var x = clash;

                x.Value.NavisName = PendingClashName;    
                x.Value.VeldalinName = CurrentVeldalinName;   
                linkedClashDb.Update(x.Key, x.Value);
            }
            catch (System.Exception ex)
            {
                PluginHost.Log.Error(ex, "Failed to change clash name");
            }
        }
        else if (PendingChange.ChangeType == TypeOfChange.Veldalin)
        {
            var response = new Veldalin.VeldalinCoordinationIssueTitleUpdate()
            {
                id = clash.Value.VeldalinId,
                title = PendingVeldalinName
            };

            // The stored Veldalin name is taken from the returned title, and the record is only
            // updated when the response is not null.
            var responseObj = await veldalinUtils.UpdateIssueAsync(response, false);

            if (responseObj != null)
            {
                var x = clash;
                x.Value.VeldalinName = responseObj.title;
                x.Value.NavisName = CurrentClashName;
                linkedClashDb.Update(x.Key, x.Value);
            }
        }
    }
}
