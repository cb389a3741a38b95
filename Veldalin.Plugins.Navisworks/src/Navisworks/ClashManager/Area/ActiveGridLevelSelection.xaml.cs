/*
 * Sets a new GridLevelSelection as this window's data context and, if it has no close action yet,
 * gives it one that closes this window.
 */
using Autodesk.Navisworks.Api;
using System.Windows;
using System.Windows.Controls;


namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public partial class ActiveGridLevelSelection : Window
    {
        public ActiveGridLevelSelection()
        {
            InitializeComponent();
            var levelSelection = new GridLevelSelection();
            this.DataContext = levelSelection;
            if (levelSelection.CloseAction == null)
                levelSelection.CloseAction = () => Close();
        }
    }
}
