using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace Veldalin.Plugins
{
    /// <summary>
    /// JavaScript shim object to work with camera.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class CameraHostObject : BaseHostObject, IDisposable, IRecipient<CameraChangedMessage>
    {
        /// <summary>
        /// Registers for CameraChangedMessage so that script subscribers are told about camera
        /// changes; Dispose undoes the registration.
        /// </summary>
        public CameraHostObject()
        {
            PluginHost.Messenger.RegisterAll(this);
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            PluginHost.Messenger.UnregisterAll(this);
            UnsubscribeAll();
        }

        /// <summary>
        /// Get camera properties in BCF format.
        /// </summary>
        /// <returns>BCF camera.</returns>
        public async Task<BcfCamera> GetBcfCamera()
        {
            return await PluginHost.Camera.GetBcfCamera();
        }

        /// <summary>
        /// Get camera direction as vector.
        /// </summary>
        /// <returns>Direction coordinate.</returns>
        public async Task<BcfCoordinate> GetCameraDirection()
        {
            return await PluginHost.Camera.GetCameraDirection();
        }

        /// <summary>
        /// Get camera position as vector.
        /// </summary>
        /// <returns>Position coordinate.</returns>
        public async Task<BcfCoordinate> GetPosition()
        {
            return await PluginHost.Camera.GetPosition();
        }

        /// <summary>
        /// Get snapshot of current view as a PNG byte array encoded in base64.
        /// </summary>
        /// <returns>Base 64 snapshot.</returns>
        public async Task<string> GetSnapshot()
        {
            return await PluginHost.Camera.GetSnapshot();
        }

        /// <summary>
        /// Publishes without a payload; script must call a getter to read the new camera state.
        /// </summary>
        public void Receive(CameraChangedMessage message)
        {
            Publish("cameraChanged");
        }

        /// <summary>
        /// Apply camera properties in BCF format.
        /// </summary>
        /// <param name="bcfCameraJson">Camera properties.</param>
        public async Task SetBcfCamera(string bcfCameraJson)
        {
            try
            {
                var bcfCamera = JsonConvert.DeserializeObject<BcfCamera>(bcfCameraJson);
                await PluginHost.Camera.SetBcfCamera(bcfCamera);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Set point to look at.
        /// </summary>
        /// <param name="x">X point.</param>
        /// <param name="y">Y point.</param>
        /// <param name="z">Z point.</param>
        public async Task SetLookAt(double x, double y, double z)
        {
            await PluginHost.Camera.SetLookAt(x, y, z);
        }

        /// <summary>
        /// Set markup for current view.
        /// </summary>
        /// <param name="markupJson">BCF markup.</param>
        public async Task SetMarkup(string markupJson)
        {
            try
            {
                var markup = JsonConvert.DeserializeObject<BcfMarkup>(markupJson);
                await PluginHost.Camera.SetMarkup(markup);
            }
            catch
            {
                await PluginHost.Camera.ClearMarkup();
            }
        }

        /// <summary>
        /// Set position to camera position.
        /// </summary>
        /// <param name="x">X coordinate.</param>
        /// <param name="y">Y coordinate.</param>
        /// <param name="z">Z coordinate.</param>
        public async Task SetPosition(double x, double y, double z)
        {
            await PluginHost.Camera.SetPosition(x, y, z);
        }

        /// <summary>
        /// Set section planes for current model.
        /// </summary>
        /// <param name="sectionsJson">Clipping plans.</param>
        public async Task SetSections(string sectionsJson)
        {
            try
            {
                var sections = JsonConvert.DeserializeObject<IEnumerable<BcfClippingPlane>>(sectionsJson);
                await PluginHost.Camera.SetSections(sections);
            }
            catch
            {
                await PluginHost.Camera.SetSections(Enumerable.Empty<BcfClippingPlane>());
            }
        }
    }
}
