/*
 * Exposes document operations to COM callers, forwarding each call to PluginHost.Document and
 * converting between JSON strings and typed values with Newtonsoft. Most methods catch every
 * exception and log it as a warning with the raw arguments instead of rethrowing. The constructor
 * registers with the shared messenger so a DocumentsChangedMessage becomes a documentsChanged
 * Publish, and Dispose undoes that registration.
 */
using CommunityToolkit.Mvvm.Messaging;
using Newtonsoft.Json;
using Veldalin.Plugins.Messages;
using System.Runtime.InteropServices;

namespace Veldalin.Plugins;

[ClassInterface(ClassInterfaceType.AutoDual)]
[ComVisible(true)]
public sealed class DocumentHostObject : BaseHostObject, IDisposable, IRecipient<DocumentsChangedMessage>
{
    /// <summary>
    /// RegisterAll subscribes this instance for every IRecipient&lt;T&gt; it implements, here
    /// DocumentsChangedMessage; the registration lasts until Dispose.
    /// </summary>
    public DocumentHostObject()
    {
        PluginHost.Messenger.RegisterAll(this);
    }

    public bool UpdatesAvailable
    {
        get => PluginHost.Document.UpdatesAvailable;
        set => PluginHost.Document.UpdatesAvailable = value;
    }

    public async Task AppendDocuments(string documentsJson)
    {
        try
        {
            var documents = JsonConvert.DeserializeObject<CloudDocument[]>(documentsJson);
            await PluginHost.Document.AppendFiles(documents);
        }
        catch (Exception ex)
        {
            // Malformed JSON and service failures both end here; the raw JSON is logged, and the
            // returned task still completes normally.
            PluginHost.Log.Warn(ex, documentsJson);
        }
    }

    public void Dispose()
    {
        // Undoes the constructor's registration, then clears the subscriptions kept by the base
        // class.
        PluginHost.Messenger.UnregisterAll(this);
        UnsubscribeAll();
    }

    public async Task ExportDocument(long companyId, long projectId, long parentId, string parentType,
                                     string filename, string settingsJson)
    {
        try
        {
            // Enum.TryParse matches names case-sensitively and also accepts numeric strings; a
            // name that does not match logs a warning and exports nothing.
            if (!Enum.TryParse(parentType, out FileParentType type))
            {
                PluginHost.Log.Warn("Invalid parent type", parentType);
                return;
            }

            var settings = JsonConvert.DeserializeObject<SaveSettings>(settingsJson);

            await PluginHost.Document.ExportFile(companyId, projectId, parentId, type, filename, settings);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex, companyId, projectId, parentId, parentType, filename, settingsJson);
        }
    }

    public async Task<string> GetSettings()
    {
        try
        {
            // On failure the caller gets an empty string, which is not valid JSON and so differs
            // from any serialized result, including "null".
            return JsonConvert.SerializeObject(await PluginHost.Document.GetSettings());
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task<string> ListDocuments()
    {
        try
        {
            return JsonConvert.SerializeObject(await PluginHost.Document.ListFiles());
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }

        return string.Empty;
    }

    public async Task OpenDocument(string documentJson)
    {
        try
        {
            var document = JsonConvert.DeserializeObject<CloudDocument>(documentJson);
            await PluginHost.Document.OpenFile(document);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex, documentJson);
        }
    }

    public void Receive(DocumentsChangedMessage message)
    {
        // The message's contents are not forwarded; listeners only learn that documents changed.
        Publish("documentsChanged", null);
    }

    public async Task RefreshDocuments(string documentsJson)
    {
        try
        {
            var documents = JsonConvert.DeserializeObject<CloudDocument[]>(documentsJson);
            await PluginHost.Document.RefreshFiles(documents);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex, documentsJson);
        }
    }

    public async Task SaveDocument(long companyId, long projectId, long parentId, string parentType,
                                   string filename, string settingsJson)
    {
        try
        {
            if (!Enum.TryParse(parentType, out FileParentType type))
            {
                PluginHost.Log.Warn("Invalid parent type", parentType);
                return;
            }

            var settings = JsonConvert.DeserializeObject<SaveSettings>(settingsJson);

            await PluginHost.Document.SaveFile(companyId, projectId, parentId, type, filename, settings);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex, companyId, projectId, parentId, parentType, filename, settingsJson);
        }
    }

    public async Task SaveLocal()
    {
        // Unlike the other methods there is no try/catch here, so a failure surfaces to the caller
        // as a faulted task.
        await PluginHost.Document.SaveLocal();
    }
}
