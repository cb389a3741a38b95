/*
 * Code-behind for the sync issues window; it only loads its markup.
 */
using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.SyncIssues
{
    public partial class SyncIssuesDialog : Window
    {
        public SyncIssuesDialog()
        {
            InitializeComponent();
        }
    }
}
