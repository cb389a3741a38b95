/*
 * Gives the base store its table name for LinkedClash records; ConnectionsPlugin creates one per
 * requery and reads every stored link with ReadAll.
 */
using Autodesk.Navisworks.Api;
using Newtonsoft.Json;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues;
using System.Security.Principal;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    internal class LinkedClashDb : BaseDb<LinkedClash>
    {
        private static readonly string tableName = "FlyPaper_Sherlock_Connections_Linked_Clashes";
        public LinkedClashDb() : base(tableName)
        { 
        }
    }
}
