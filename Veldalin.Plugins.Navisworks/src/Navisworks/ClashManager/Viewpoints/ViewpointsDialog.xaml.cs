/*
 * Window for the Viewpoints dialog: it builds its own ViewpointsViewModel as data context and
 * gives it the window's Close, so the view model can end the dialog.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Plugins.Navisworks.ClashManager.Viewpoints
{
    /// <summary>Creates viewpoints for the clashes of the selected tests (<see cref="ViewpointsViewModel"/>).</summary>
    public partial class ViewpointsDialog : Window
    {
        public ViewpointsDialog()
        {
            InitializeComponent();
            var viewModel = new ViewpointsViewModel();
            viewModel.CloseAction = Close;
            DataContext = viewModel;
        }

        /// <summary>
        /// A new list replaces the view model's selection on each change, and every item in
        /// TestList must be a ClashTestViewModel or the cast throws.
        /// </summary>
        private void TestListSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ((ViewpointsViewModel)DataContext).SelectedTests = TestList.SelectedItems.Cast<ClashTestViewModel>().ToList();
        }
    }
}
