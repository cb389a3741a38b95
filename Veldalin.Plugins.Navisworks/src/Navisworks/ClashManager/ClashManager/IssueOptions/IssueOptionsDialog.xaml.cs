using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager.IssueOptions
{
    /// <summary>Options of the coordination issues to create from the selected clashes (<see cref="IssueOptionsViewModel"/>).</summary>
    public partial class IssueOptionsDialog : Window
    {
        public IssueOptionsDialog()
        {
            InitializeComponent();
            DataContext = new IssueOptionsViewModel { Close = result => DialogResult = result };
        }
    }
}
