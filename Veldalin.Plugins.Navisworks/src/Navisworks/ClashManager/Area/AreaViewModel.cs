/*
 * Backs the create/edit area dialog by wrapping one area record, keyed by id with -1 for a new
 * one, and exposing its name, grid system and level range for binding. Level names come from the
 * active Navisworks document's grid systems. Choosing a From level rebuilds the To list so that
 * only levels listed after it remain. Saving checks the required fields, resolves the level names
 * to elevations, closes the dialog, writes through AreaDb and refreshes AreasInfo. LevelFrom and
 * LevelTo read and write straight through to the wrapped AreaRect object.
 */
using Autodesk.Navisworks.Api;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using System.Windows.Forms;

namespace Veldalin.Plugins.Navisworks.ClashManager.Area
{
    public class AreaViewModel : INotifyPropertyChanged
    {

        public List<SimplePoint3D> worldPoint3DList;

        /// <summary>
        /// AreaRect is assigned first because GetGridLevels, LevelFrom and LevelTo all read through
        /// it, so its Value must not be null. Levels is filled before the To list is derived from
        /// it.
        /// </summary>
        public AreaViewModel(KeyValuePair<int, AreaRect> selectedRect, bool isEditMode = false, Action refreshCommand = null)
        {
            AreaRect = selectedRect;
            IsEditMode = isEditMode;
            this.refreshCommand = refreshCommand;
            if(isEditMode)
            {
                SaveButtonTitle = "Update";
                Title = "Edit Area";
            }
            else
            {
                SaveButtonTitle = "Save";
                Title = "Create Area";
            }

            worldPoint3DList = new List<SimplePoint3D>();
            Levels = GetGridLevels();

            LevelToList = FiterOutList(Levels, LevelFrom);
            // An empty To level defaults to the last To entry, which FiterOutList always makes the
            // highest-bound entry. A null LevelTo skips this default.
            if (LevelTo == "" && LevelToList.Count > 0)
            {
                LevelTo = LevelToList[LevelToList.Count - 1];
            }

        }

        private string title;
        public string Title
        {
            get { return title; }
            set
            {
                SetProperty(ref title, value);
            }
        }

        public string SaveButtonTitle { get; set; }

        public bool IsEditMode { get; set; }

        private KeyValuePair<int, AreaRect> areaRect;

        public KeyValuePair<int, AreaRect> AreaRect
        {
            get { return areaRect; }
            set
            {
                SetProperty(ref areaRect, value);
            }
        }

        private List<string> levels;
        public List<string> Levels
        {
            get { return levels; }
            set
            {
                SetProperty(ref levels, value);
            }
        }

        /// <summary>
        /// Raises no change notification, so EditAreaDialog reassigns the To combo box source
        /// itself after the From selection changes.
        /// </summary>
        public List<string> LevelToList { get; set; }

        public List<string> GridSystems { get { return Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.Systems.Select(x => x.DisplayName).ToList(); } }

        /// <summary>
        /// The setter writes to AreaRect.Value and rebuilds the To list, but raises no
        /// PropertyChanged.
        /// </summary>
        public string LevelFrom
        {
            get
            {
                return this.AreaRect.Value.LevelFrom;
            }
            set
            {
                this.AreaRect.Value.LevelFrom = value;
                UpdateLevelToList();
            }
        }
        /// <summary>
        /// With Levels [LOWEST, L1, L2, L3] and From L2, the list becomes [L3, HIGHEST], so a
        /// previous To of L1 is cleared to "".
        /// </summary>
        private void UpdateLevelToList()
        {
            LevelToList = FiterOutList(Levels, LevelFrom);
            if (!LevelToList.Contains(LevelTo))
            {
                LevelTo = "";
            }
        }
        /// <summary>
        /// Finds the grid system by the area's name, falling back to the active one. If that grid
        /// has levels, the elevation is first reset to double.MinValue, so a From name matching no
        /// grid level, such as the lowest-bound entry, means no lower limit. A match stores level
        /// elevation plus origin Z; for example, 3.0 + 10.0 gives 13.0. A grid with no levels
        /// leaves the old value as it is.
        /// </summary>
        public void UpdateLevelFromElevation()
        {
            GridSystem gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.Systems.FirstOrDefault(x => x.DisplayName == this.AreaRect.Value.GridSystem) ?? Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;
            if (this.AreaRect.Value.LevelFrom == "" || gridSystem == null)
                return;

            var gridLevels = gridSystem.Levels;

            if (gridLevels.Count > 0)
            {
                this.AreaRect.Value.LevelFromElevation = double.MinValue;
            }

            foreach (GridLevel gridLevel in gridLevels)
            {
                if (gridLevel.DisplayName == this.AreaRect.Value.LevelFrom)
                {
                    this.AreaRect.Value.LevelFromElevation = gridLevel.Elevation + gridSystem.Origin.Z;
                    break;
                }
            }
        }

        public string LevelTo
        {
            get
            {
                return this.AreaRect.Value.LevelTo;
            }
            set
            {
                this.AreaRect.Value.LevelTo = value;
            }
        }

        /// <summary>
        /// Mirrors UpdateLevelFromElevation. An unmatched To name, such as the highest-bound entry,
        /// leaves double.MaxValue, meaning no upper limit.
        /// </summary>
        public void UpdateLevelToElevation()
        {
            GridSystem gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.Systems.FirstOrDefault(x => x.DisplayName == this.AreaRect.Value.GridSystem) ?? Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;
            if (this.AreaRect.Value.LevelTo == "" || gridSystem == null)
                return;

            var gridLevels = gridSystem.Levels;

            if (gridLevels.Count > 0)
            {
                this.AreaRect.Value.LevelToElevation = double.MaxValue;
            }

            foreach (GridLevel gridLevel in gridLevels)
            {
                if (gridLevel.DisplayName == this.AreaRect.Value.LevelTo)
                {
                    this.AreaRect.Value.LevelToElevation = gridLevel.Elevation + gridSystem.Origin.Z;
                    break;
                }
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Uses object.Equals, so setting an equal value raises no event, and the return value
        /// tells whether anything changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!object.Equals(field, newValue))
            {
                field = newValue;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

                return true;
            }
            return false;
        }

        private RelayCommand updateCommand;
        /// <summary>
        /// Created on first read and then cached, in the same way as the delete and edit commands
        /// below.
        /// </summary>
        public ICommand UpdateCommand
        {
            get
            {
                if (updateCommand == null)
                {
                    updateCommand = new RelayCommand(param => UpdateAreaData());
                }
                return updateCommand;
            }
        }

        /// <summary>
        /// Stops at the first blank field with a warning box and saves nothing.
        /// </summary>
        public void UpdateAreaData()
        {
            if (this.AreaRect.Value.Name == "")
            {
                MessageBox.Show("'Area Name' field is blank.", "Area Name Field", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            if (this.LevelFrom == "" || LevelFrom == null)
            {
                MessageBox.Show("'Level From' field is blank.", "Level From Field", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (this.LevelTo == "" || LevelTo == null)
            {
                MessageBox.Show("'Level To' field is blank.", "Level To Field", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            this.AreaRect.Value.LevelFrom = LevelFrom;
            this.AreaRect.Value.LevelTo = LevelTo;
            // Elevations are resolved before the write so that the stored record carries them
            // together with the level names.
            this.UpdateLevelFromElevation();
            this.UpdateLevelToElevation();
            // The dialog closes before the database write and the refresh run.
            CloseAction?.Invoke();
            var areaDb = new AreaDb();
            // Key -1 marks an area that is not stored yet, which is inserted as a one-element
            // batch; any other key updates that row.
            if (this.AreaRect.Key == -1)
            {
                areaDb.CreateMany(new AreaRect[] { this.AreaRect.Value }, false);
            }
            else
            {
                areaDb.Update(this.AreaRect.Key, this.AreaRect.Value);
            }
            AreasInfo.Instance.FetchData();
        }
        private RelayCommand deleteCommand;
        public ICommand DeleteCommand
        {
            get
            {
                if (deleteCommand == null)
                {
                    deleteCommand = new RelayCommand(param => DeleteArea());
                }
                return deleteCommand;
            }
        }
        private RelayCommand editCommand;
        public ICommand EditCommand
        {
            get
            {
                if (editCommand == null)
                {
                    editCommand = new RelayCommand(param => LaunchEditArea(param));
                }
                return editCommand;
            }
        }

        /// <summary>
        /// The parameter is ignored. ShowDialog blocks until the edit window closes, and only then
        /// does the refresh callback run. The dialog builds its own view model without this
        /// callback.
        /// </summary>
        public void LaunchEditArea(object parameter)
        {
            var editAreaDialog = new EditAreaDialog(AreaRect, true);
            editAreaDialog.ShowDialog();
            if (this.refreshCommand != null)
            {
                this.refreshCommand.Invoke();
            }
        }

        /// <summary>
        /// Deletes by key, reloads AreasInfo, then closes the dialog and runs the optional refresh.
        /// </summary>
        public void DeleteArea()
        {
            AreaDb areaDb = new AreaDb();
            areaDb.DeleteRow(this.AreaRect.Key);
            AreasInfo.Instance.FetchData();
            CloseAction?.Invoke();
            refreshCommand?.Invoke();
        }


        public Action CloseAction { get; internal set; }

        private Action refreshCommand { get; set; }
        /// <summary>
        /// Returns every level after fromLevel, then the highest-bound entry. For [LOWEST, L1, L2,
        /// L3] with fromLevel L1, the result is [L2, L3, HIGHEST]. A fromLevel that is last or
        /// absent gives only [HIGHEST].
        /// </summary>
        public List<string> FiterOutList(List<string> Levels, string fromLevel)
        {
            List<string> filterList = new List<string>();

            bool flagToStart = false;
            for (int i = 0; i < (Levels.Count - 1); i++)
            {
                if (Levels[i] == fromLevel)
                    flagToStart = true;
                if (flagToStart)
                    filterList.Add(Levels[i + 1]);
            }
            filterList.Add("HIGHEST BOUND (+∞)");

            return filterList;
        }

        /// <summary>
        /// Always starts with the lowest-bound entry. Unlike the elevation lookups, it has no
        /// fallback to the active grid system, so an unmatched name yields only that entry.
        /// </summary>
        public List<string> GetGridLevels()
        {
            List<string> gridLevels = new List<string> { "LOWEST BOUND (-∞)" };
            GridSystem gridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.Systems.FirstOrDefault(x => x.DisplayName == this.AreaRect.Value.GridSystem);
            if (gridSystem == null)
                return gridLevels;
            foreach (GridLevel gridLevel in gridSystem.Levels)
            {
                gridLevels.Add(gridLevel.DisplayName);
            }
            return gridLevels;
        }
    }
}
