/*
 * Stores AreaRect records through BaseDb under one fixed table name.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    internal class AreaDb : BaseDb<AreaRect>
    {
        private static readonly string tableName = "FlyPaper_Area_Table";

        public AreaDb() : base(tableName)
        {
        }
    }
}
