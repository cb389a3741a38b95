/*
 * Fields for a BIM file entry deserialized from Veldalin, with snake_case names and a nullable
 * current revision id.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
#nullable disable
public class BimFilesResponse
{
    public long id;
    public string created_at;
    public long? current_revision_id;
    public long project_id;
    public int revisions_count;
    public string title;
    public string updated_at;
    public string web_url;
}
