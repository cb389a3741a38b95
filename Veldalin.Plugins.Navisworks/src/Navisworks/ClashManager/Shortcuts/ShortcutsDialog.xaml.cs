/*
 * Shows the shortcut reference list. The window builds a ShortcutsViewModel and binds its fixed
 * list straight to the list view's ItemsSource rather than through DataContext.
 */
using System.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.Shortcuts;

namespace Veldalin.Plugins.Navisworks.ClashManager.Shortcuts
{
    /// <summary>
    /// Interaction logic for ShortcutsDialog.xaml
    /// </summary>
    public partial class ShortcutsDialog : Window
    {
        public ShortcutsDialog()
        {
            InitializeComponent();
            var viewModel = new ShortcutsViewModel();
            
            shortcutsListView.ItemsSource = viewModel.ShortcutList;
            
        }
    }
}
