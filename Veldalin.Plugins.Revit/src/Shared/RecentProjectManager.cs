/*
 * Remembers the last project used for a cloud document in a JSON file under the user's local app
 * data, in a folder per product type. It reads the file once at construction and rewrites it on
 * each update, using an empty record when the file gives nothing back.
 */
using System.IO;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

/// <summary>The project the user last opened or saved a cloud document in, kept in the user's app data.</summary>
internal sealed class RecentProjectManager
{
    private readonly JsonFileReaderWriter<RecentlyUsedProject> _store;
    private RecentlyUsedProject _project;

    public RecentProjectManager(ApiManager api, IMessenger messenger)
    {
        // For Navisworks the folder ends in Veldalin Technologies\Navisworks.
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Veldalin Technologies", PluginHost.ProductType.ToString());
        _store = new JsonFileReaderWriter<RecentlyUsedProject>(Path.Combine(folder, "recent-project.json"));
        _project = _store.ReadFile() ?? new RecentlyUsedProject();
    }

    public long CompanyId => _project.CompanyId;
    public long? ParentId => _project.ParentId;
    public long ProjectId => _project.ProjectId;

    public void SetRecentProject(CloudDocument document)
    {
        // A null document leaves both the in-memory record and the file unchanged.
        if (document is null)
        {
            return;
        }
        _project = new RecentlyUsedProject(document);
        _store.WriteFile(_project);
    }
}
