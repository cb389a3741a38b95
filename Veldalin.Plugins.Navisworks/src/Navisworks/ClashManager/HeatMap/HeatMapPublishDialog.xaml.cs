/*
 * Code-behind for a WPF window backed by a SettingsViewModel with its save notice turned off. It
 * wires the view model's close callbacks so that CloseActionSuccess closes with DialogResult true
 * and CloseAction closes without setting it.
 */
using System.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap
{
    /// <summary>
    ///     Interaction logic for HeatMapPublishDialog.xaml
    /// </summary>
    public partial class HeatMapPublishDialog : Window
    {
        public HeatMapPublishDialog()
        {
            InitializeComponent();

            ( (SettingsViewModel)DataContext ).NotifyUserOfSave = false;

            ( (SettingsViewModel)DataContext ).CloseAction = () => Close();

            ( (SettingsViewModel)DataContext ).CloseActionSuccess = () =>
            {
                DialogResult = true;
                Close();
            };
        }
    }
}
