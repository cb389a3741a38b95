/*
 * Window hosting an AreaViewModel for creating or editing one area, and it lets the view model
 * close the window through CloseAction. When the From selection changes, it pushes the rebuilt To
 * list into its combo box itself.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public partial class EditAreaDialog : Window
    {
        AreaViewModel areaViewModelInstance;

        public EditAreaDialog(KeyValuePair<int, AreaRect> areaRect, bool isEditMode = false)
        {
            InitializeComponent();
            areaViewModelInstance = new AreaViewModel(areaRect, isEditMode);
            DataContext = areaViewModelInstance;

            // The new view model never sets CloseAction, so this lambda is what lets
            // UpdateAreaData and DeleteArea close the window.
            if (areaViewModelInstance.CloseAction == null)
            {
                areaViewModelInstance.CloseAction = () =>
                {
                    Close();
                };
            }
        }

        public void LevelFromComboBox_SelectionChanged(object sender, EventArgs e)
        {
            levelToComboBox.ItemsSource = areaViewModelInstance.LevelToList;
            if (areaViewModelInstance.LevelTo == "")
                levelToComboBox.SelectedItem = null;
        }

        /// <summary>
        /// Reassigning Levels raises PropertyChanged, which refreshes bound level lists.
        /// </summary>
        private void gridSystemComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            areaViewModelInstance.Levels = areaViewModelInstance.GetGridLevels();
        }
    }
}
