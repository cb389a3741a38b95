/*
 * Stores clash test settings through the BaseDb base class, under the fixed table name it passes
 * to the base constructor.
 */
using static Veldalin.Plugins.Navisworks.ClashManager.Distill.DistillSettings;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    internal class DistillDb : BaseDb<ClashTestSettings>
    {
        private static readonly string tableName = "FlyPaper_Distill_Table";

        public DistillDb() : base( tableName )
        {
        }
    }
}
