/*
 * Exposes camera operations to page script as a COM-visible host object, passing each call
 * straight to PluginHost.Camera. Methods that take JSON deserialize it with Newtonsoft first, and
 * each handles bad input in its own way. Camera changes arrive through the shared messenger and go
 * back to script as a "cameraChanged" event through the base class's Publish. The messenger
 * registration made in the constructor lasts until Dispose.
 */
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;

namespace Veldalin.Plugins;

[ComVisible(true)]
[ClassInterface(ClassInterfaceType.AutoDual)]
public sealed class CameraHostObject : BaseHostObject, IDisposable, IRecipient<CameraChangedMessage>
{
    public CameraHostObject()
    {
        // RegisterAll subscribes this instance for every IRecipient interface it implements, which
        // here is only CameraChangedMessage.
        PluginHost.Messenger.RegisterAll(this);
    }

    public void Dispose()
    {
        // Unregisters before clearing script subscriptions so that no late camera message is
        // published after disposal.
        PluginHost.Messenger.UnregisterAll(this);

        UnsubscribeAll();
    }

    public async Task<BcfCamera> GetBcfCamera()
    {
        return await PluginHost.Camera.GetBcfCamera();
    }

    public async Task<BcfCoordinate> GetCameraDirection()
    {
        return await PluginHost.Camera.GetCameraDirection();
    }

    public async Task<BcfCoordinate> GetPosition()
    {
        return await PluginHost.Camera.GetPosition();
    }

    public async Task<string> GetSnapshot()
    {
        return await PluginHost.Camera.GetSnapshot();
    }

    public void Receive(CameraChangedMessage message)
    {
        // The event carries no payload, so script has to call the getters to read the new camera
        // state.
        Publish("cameraChanged", null);
    }

    public async Task SetBcfCamera(string bcfCameraJson)
    {
        // Parse and apply failures are both swallowed, so the returned task always completes
        // without error.
        try
        {
            var bcfCamera = JsonConvert.DeserializeObject<BcfCamera>(bcfCameraJson);

            await PluginHost.Camera.SetBcfCamera(bcfCamera);
        }
        catch
        {
            // noop
        }
    }

    public async Task SetLookAt(double x, double y, double z)
    {
        await PluginHost.Camera.SetLookAt(x, y, z);
    }

    public async Task SetMarkup(string markupJson)
    {
        try
        {
            var bcfMarkup = JsonConvert.DeserializeObject<BcfMarkup>(markupJson);

            await PluginHost.Camera.SetMarkup(bcfMarkup);
        }
        catch
        {
            // Any failure clears the markup instead of leaving the previous markup in place.
            await PluginHost.Camera.ClearMarkup();
        }
    }

    public async Task SetPosition(double x, double y, double z)
    {
        await PluginHost.Camera.SetPosition(x, y, z);
    }
    public async Task SetSections(string sectionsJson)
    {
        try
        {
            var bcfCoordinates= JsonConvert.DeserializeObject<IEnumerable<BcfClippingPlane>>(sectionsJson);

            await PluginHost.Camera.SetSections(bcfCoordinates);
        }
        catch
        {
            // On failure, an empty collection of clipping planes is applied in place of the
            // sections that were requested.
            await PluginHost.Camera.SetSections([]);
        }
    }
}
