/*
 * Exposes element queries to COM callers: each Get method awaits the matching PluginHost.Elements
 * query and returns its result serialized to JSON. Every query catches any exception, logs it as a
 * warning and returns an empty string, which is distinct from any serialized result and so signals
 * failure. Registration with the shared messenger in the constructor turns an
 * ElementsChangedMessage into an elementsChanged Publish until Dispose unregisters it.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System.Runtime.InteropServices;

namespace Veldalin.Plugins;

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public sealed class ElementsHostObject : BaseHostObject, IDisposable, IRecipient<ElementsChangedMessage>
{
    public ElementsHostObject()
    {
        // Registers for ElementsChangedMessage through its IRecipient<T> interface; Dispose
        // removes the registration.
        PluginHost.Messenger.RegisterAll(this);
    }

    public void Dispose()
    {
        // Removes every messenger registration the constructor made for this instance.
        PluginHost.Messenger.UnregisterAll(this);
    }

    public async Task<string> GetCeilings()
    {
        try
        {
            var ceilings = await PluginHost.Elements.GetCeilings();
            // Serialization happens inside the try, so a serialization error is also logged and
            // turned into an empty string.
            return JsonConvert.SerializeObject(ceilings);
        }
        catch (Exception ex)
        {
            // Logged without context, since these queries take no arguments.
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetDoors()
    {
        try
        {
            var doors = await PluginHost.Elements.GetDoors();
            return JsonConvert.SerializeObject(doors);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetFloors()
    {
        try
        {
            var floors = await PluginHost.Elements.GetFloors();
            return JsonConvert.SerializeObject(floors);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetGrids()
    {
        try
        {
            var grids = await PluginHost.Elements.GetGrids();
            return JsonConvert.SerializeObject(grids);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetLevels()
    {
        try
        {
            var levels = await PluginHost.Elements.GetLevels();
            return JsonConvert.SerializeObject(levels);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetRooms()
    {
        try
        {
            var rooms = await PluginHost.Elements.GetRooms();
            return JsonConvert.SerializeObject(rooms);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetSite()
    {
        try
        {
            var site = await PluginHost.Elements.GetSite();
            return JsonConvert.SerializeObject(site);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetWalls()
    {
        try
        {
            var walls = await PluginHost.Elements.GetWalls();
            return JsonConvert.SerializeObject(walls);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> GetWindows()
    {
        try
        {
            var windows = await PluginHost.Elements.GetWindows();
            return JsonConvert.SerializeObject(windows);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public void OpenSiteDialog()
    {
        // Opens the dialog synchronously with no exception handling, unlike the Get methods.
        PluginHost.Elements.OpenSiteDialog();
    }

    public void Receive(ElementsChangedMessage message)
    {
        // Drops the message's contents; only the event name reaches subscribers.
        Publish("elementsChanged", null);
    }
}
