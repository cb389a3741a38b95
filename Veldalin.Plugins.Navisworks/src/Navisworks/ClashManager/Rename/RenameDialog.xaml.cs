/*
 * Code-behind for the rename window. It gives the view model in DataContext a way to close the
 * window, forwards caret changes in the naming text box to that view model, and splits the clash
 * list's width evenly between its two grid columns.
 */
#region Namespaces

using System.Windows;
using System.Windows.Controls;

#endregion

namespace Veldalin.Plugins.Navisworks.ClashManager.Rename
{
    public partial class RenameDialog : Window
    {
        #region Public Constructors

        public RenameDialog()
        {
            InitializeComponent();

            // After InitializeComponent the DataContext must already be a RenameViewModel, or the
            // cast throws. A CloseAction that was assigned earlier is kept and not replaced.
            if (((RenameViewModel)DataContext).CloseAction == null)
            {
                ((RenameViewModel)DataContext).CloseAction = () => Close();
            }
        }

        #endregion Public Constructors

        #region Private Methods

        private void ClashNamingTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ((RenameViewModel)DataContext).ClashNamingTextBox_SelectionChanged(sender, e);
        }

        private void ClashNames_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            const double CLASH_NAMES_COLUMN_WIDTH_PERCENT = 0.5;
            const double NEW_CLASH_NAMES_COLUMN_WIDTH_PERCENT = 0.5;

            var listview = sender as ListView;
            var gView = listview.View as GridView;

            // For example, an ActualWidth of 600 and a scroll bar width of 17 give 583, so each
            // column gets 291.5.
            var workingWidth = listview.ActualWidth - SystemParameters.VerticalScrollBarWidth; // take into account vertical scrollbar

            gView.Columns[0].Width = workingWidth * CLASH_NAMES_COLUMN_WIDTH_PERCENT;
            gView.Columns[1].Width = workingWidth * NEW_CLASH_NAMES_COLUMN_WIDTH_PERCENT;
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            
        }

        #endregion Private Methods
    }
}
