/*
 * A Revit model updater whose only job is to broadcast an ElementsChangedMessage through the
 * plugin messenger whenever it runs, ignoring the details of the change. Its id combines the
 * active add-in id with a fixed GUID, so it stays the same from one session to the next.
 */
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins.Revit;

internal class ElementUpdater : IUpdater
{
    public readonly UpdaterId _updaterId;

    public ElementUpdater(UIApplication app)
    {
        _updaterId = new UpdaterId(app.ActiveAddInId, new Guid("2fa98d00-4cb3-4739-aae5-6c1a63e7f679"));
    }
    
    public void Execute(UpdaterData data)
    {
        PluginHost.Messenger.Send(new ElementsChangedMessage());
    }

    public string GetAdditionalInformation()
    {
        return string.Empty;
    }

    public ChangePriority GetChangePriority()
    {
        return ChangePriority.RoomsSpacesZones;
    }

    public UpdaterId GetUpdaterId()
    {
        return _updaterId;
    }

    public string GetUpdaterName()
    {
        return "Veldalin Elements Updater";
    }
}
