/*
 * View model for the level picker. It reads and writes the current level straight through
 * AreasInfo.Instance and lists the active grid's levels. Its save command refreshes the level
 * elevations and then closes the dialog through CloseAction, which must be assigned first because
 * it is invoked without a check.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public class GridLevelSelection
    {
        private RelayCommand _saveCommand;

        public Action CloseAction { get; internal set; }

        public string CurrentLevel
        {
            get => AreasInfo.Instance.CurrentLevel;
            set
            {
                AreasInfo.Instance.CurrentLevel = value; // Use AreasInfo.Instance
            }
        }

        public List<string> Levels
        {
            get { return AreasInfo.Instance.GetActiveGridLevels(); } // Use AreasInfo.Instance
        }

        public ICommand SaveCommand
        {
            get
            {
                if (_saveCommand == null)
                {
                    // The command is created once, on first access, and ignores its parameter.
                    _saveCommand = new RelayCommand(_ =>
                    {
                        SaveCurrentLevel();
                    });
                }
                return _saveCommand;
            }
        }

        public void SetLevelElevation()
        {
            AreasInfo.Instance.UpdateLevellElevation();
        }

        public void SaveCurrentLevel()
        {
            SetLevelElevation();
            // Close the dialog
            CloseAction();
        }
    }
}
