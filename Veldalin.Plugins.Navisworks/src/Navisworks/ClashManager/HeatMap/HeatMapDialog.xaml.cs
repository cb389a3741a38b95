/*
 * Code-behind for a WPF window whose DataContext is a SettingsViewModel. It turns off the view
 * model's save notice, wires its close callbacks to this window and passes selection changes on to
 * it. Remove_Click asks the user to confirm, then clears all published heat map data through the
 * heat map render plugin.
 */
using System.Windows;
using System.Windows.Controls;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap
{
    /// <summary>
    ///     Interaction logic for HeatMapDialog.xaml
    /// </summary>
    public partial class HeatMapDialog : Window
    {
        public HeatMapDialog()
        {
            // This must run before the casts below, because DataContext has to be a
            // SettingsViewModel by the time it returns.
            InitializeComponent();

            ( (SettingsViewModel)DataContext ).NotifyUserOfSave = false;

            ( (SettingsViewModel)DataContext ).CloseAction = () => Close();

            ( (SettingsViewModel)DataContext ).CloseActionSuccess = () =>
            {
                // Setting DialogResult closes a window shown with ShowDialog as accepted. WPF
                // throws InvalidOperationException if the window was not shown modally.
                DialogResult = true;
                Close();
            };
        }

        public void OnSelectionChanged( object sender, RoutedEventArgs e )
        {
            ( (SettingsViewModel)DataContext ).OnSelectionChanged();
        }

        private void Remove_Click( object sender, RoutedEventArgs e )
        {
            // Any answer other than Yes leaves the data untouched.
            if(
                System.Windows.Forms.MessageBox.Show(
                    "This will remove all existing HotSpot clash tests and all HotSpot clash name tagging. Would you like to proceed?",
                    "Confirm removal of HotSpots",
                    System.Windows.Forms.MessageBoxButtons.YesNo,
                    System.Windows.Forms.MessageBoxIcon.Question ) !=
                System.Windows.Forms.DialogResult.Yes )
            {
                return;
            }

            HeatMapPlugin heatMapPlugin =
                (HeatMapPlugin)PluginHost.GetPluginRecord( "Veldalin.Plugins.Navisworks.HeatMap.Render", "DORDENO" );

            heatMapPlugin.HeatMap.RemoveAllHeatMapPublishedData();

            // The window closes without setting DialogResult, so a modal caller does not see true.
            Close();
        }
    }
}
