/*
 * WPF window with no logic beyond loading its XAML-declared layout.
 */
using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin
{
    public partial class CreateIssues : Window
    {

        public CreateIssues() { InitializeComponent(); }
    }
}
