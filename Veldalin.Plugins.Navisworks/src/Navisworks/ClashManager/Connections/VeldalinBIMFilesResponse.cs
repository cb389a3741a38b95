/*
 * Data shape for a BIM file record: numeric ids, a uuid and a name, with timestamps kept as
 * strings.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    internal class VeldalinBIMFilesResponse
    {
        public long id;
        public string name;
        public string uuid;
        public long project_id;
        public long company_id;
        public string created_at;
        public string updated_at;
    }
}
