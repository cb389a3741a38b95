using System.Windows;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    /// <summary>
    /// Interaction logic for AssignTemplate.xaml
    /// </summary>
    public partial class AssignTemplate : Window
    {
        public AssignTemplate()
        {
            // Loads the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
