using CommunityToolkit.Mvvm.Messaging;
using System;
using System.Runtime.InteropServices;

namespace Veldalin.Plugins
{
    /// <summary>
    /// JavaScript shim object to work with elements of the model.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public sealed class ElementsHostObject : BaseHostObject, IDisposable, IRecipient<ElementsChangedMessage>
    {
        /// <summary>
        /// Registers for ElementsChangedMessage; the event carries no payload.
        /// </summary>
        public ElementsHostObject()
        {
            PluginHost.Messenger.RegisterAll(this);
        }

        /// <summary>
        /// Dispose managed resources.
        /// </summary>
        public void Dispose()
        {
            PluginHost.Messenger.UnregisterAll(this);
        }

        public void Receive(ElementsChangedMessage message)
        {
            Publish("elementsChanged");
        }
    }
}
