/*
 * Holds the per-model clash manager settings for a settings window. The constructor loads the
 * active document's SettingsModel into bindable properties. The save command converts those
 * properties back into a SettingsModel and passes it to SettingsDb.ReplaceAll. Numeric text is
 * cleaned in the property setters and checked again during conversion, so the saved model gets
 * integers even when a field was left blank. The heat map test and area choices are wrapped in
 * small view models whose IsSelected flags feed both the saved name and id sets and the
 * three-state select-all check box. A separate method moves the active document's record out of an
 * older XML settings file and into the database.
 */
#region Namespaces

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;
using Autodesk.Navisworks.Api;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.HeatMap;
using Autodesk.Navisworks.Api.Clash;
using System;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using MessageBox = System.Windows.Forms.MessageBox;
using MessageBoxButtons = System.Windows.Forms.MessageBoxButtons;
using MessageBoxIcon = System.Windows.Forms.MessageBoxIcon;

#endregion

namespace Veldalin.Plugins.Navisworks.ClashManager.Settings
{
    /// <summary>
    /// ClashNaming, resetTextPosition and textInsertPosition are not declared in this class; they
    /// come from the InsertTemplateCommands base.
    /// </summary>
    public class SettingsViewModel : InsertTemplateCommands
    {
        #region Private Members

        #region Backing Fields

        /// <summary>
        /// The properties over most of these fields raise no PropertyChanged, so a value changed
        /// from code is not pushed to bound controls.
        /// </summary>
        private string _floorPlanDirection;
        private string _areaNameConcatenation;
        private string _areaNameConcatenationDelimiter;
        private bool _heatMapIncludeNew;
        private bool _heatMapIncludeActive;
        private bool _heatMapIncludeReviewed;
        private bool _heatMapIncludeApproved;
        private string _heatMapNumberOfHotSpots;
        private string _distillGlobalMaximum;
        private bool _extractResolvedClashes;
        private bool _distillInsertComment;
        private bool _propagateClashChanges;
        #endregion

        /// <summary>
        /// Path of the XML settings file. It is read only through GetAllSavedModels;
        /// MigrationSettingsXML builds the same path again for itself.
        /// </summary>
        private readonly string _settingsFilePath;

        /// <summary>
        /// The subset of _selectionSets whose display names are saved as SetNamesToPersist.
        /// </summary>
        private List<SelectionSet> _setsToPersist;

        private List<SelectionSet> _selectionSets;

        private RelayCommand _saveSettingsCommand;
        /// <summary>
        /// When false, a successful save skips the confirmation message box but still calls
        /// CloseActionSuccess.
        /// </summary>
        public bool NotifyUserOfSave = true;
        private bool _prependHotSpotNumbers;
        private bool _heatMapCreateClashTests;
        private bool _heatMapCreateViewpoint;
        /// <summary>
        /// These three expansions and the orient offset are kept as doubles but exposed as strings,
        /// so invalid text never replaces a stored number.
        /// </summary>
        private double _isolateXExpansion;
        private double _isolateYExpansion;
        private double _isolateZExpansion;
        private double _orientOffset;
        /// <summary>
        /// A field initializer runs before the constructor body, so the active document must exist
        /// when this view model is created. The units are wrapped in parentheses for display.
        /// </summary>
        private string _unitsString = "(" + Autodesk.Navisworks.Api.Application.ActiveDocument.Units.ToString() + ")";
        #endregion       

        #region Constructors

        public SettingsViewModel()
        {
            // Arms the caret restore in DistillGroupNamingTextBox_SelectionChanged. With
            // textInsertPosition at 0, the first focus places the caret at the end of ClashNaming.
            resetTextPosition = true;
            textInsertPosition = 0;
            var sherlockAppdataDir = PluginHost.SherlockCommonAppData;

            _settingsFilePath = Path.Combine(sherlockAppdataDir, "Settings.xml");

            // Fixed choices for FloorPlanDirection; the model stores the chosen string itself.
            FloorPlanDirections = new List<string>
                                  {
                                      @"North",
                                      @"North East",
                                      @"East",
                                      @"South East",
                                      @"South",
                                      @"South West",
                                      @"West",
                                      @"North West"
                                  };

            // Fixed choices for AreaNameConcatenation, stored as the chosen string.
            AreaNameConcatenationOptions = new List<string>
                                           {
                                               @"Smallest Containing Area",
                                               @"Largest Containing Area",
                                               @"All Containing Areas (Largest to Smallest)",
                                               @"All Containing Areas (Smallest to Largest)"
                                           };
            // Runs last, after both option lists exist, and fills every bound property from the
            // stored model.
            LoadModelIntoViewModelForActiveDocument();
        }
        #endregion

        #region Public Properties

        public string AreaNameConcatenation
        {
            get { return _areaNameConcatenation; }
            set { _areaNameConcatenation = value; }
        }

        public string AreaNameConcatenationDelimiter
        {
            get { return _areaNameConcatenationDelimiter; }
            set { _areaNameConcatenationDelimiter = value; }
        }

        public string FloorPlanDirection
        {
            get { return _floorPlanDirection; }
            set { _floorPlanDirection = value; }
        }

        /// <summary>
        /// Both lists are rebuilt by ConvertModelToViewModel. Because they are auto-properties,
        /// replacing a list raises no notification.
        /// </summary>
        public List<HeatMapTestsToIncludeViewModel> HeatMapTestsToInclude { get; set; }
        public List<AreasToIncludeViewModel> AreasToInclude { get; set; }

        public bool HeatMapIncludeNew
        {
            get { return _heatMapIncludeNew; }
            set { _heatMapIncludeNew = value; }
        }

        public bool HeatMapIncludeActive
        {
            get { return _heatMapIncludeActive; }
            set { _heatMapIncludeActive = value; }
        }

        public bool HeatMapIncludeReviewed
        {
            get { return _heatMapIncludeReviewed; }
            set { _heatMapIncludeReviewed = value; }
        }

        public bool HeatMapIncludeApproved
        {
            get { return _heatMapIncludeApproved; }
            set { _heatMapIncludeApproved = value; }
        }

        public bool ExtractResolvedClashes
        {
            get { return _extractResolvedClashes; }
            set { _extractResolvedClashes = value; }
        }     

        public bool PropagateClashChanges
        {
            get => _propagateClashChanges;
            set => _propagateClashChanges = value;
        }

        public string HeatMapNumberOfHotSpots
        {
            get => _heatMapNumberOfHotSpots;
            set
            {
                // Every character other than a digit or a dot is removed before the integer parse.
                // For example, "12a" becomes 12, "-5" becomes 5, "0" becomes 10, and "3.5" or an
                // out-of-range number fails and leaves an empty string.
                if (int.TryParse(Regex.Replace(value, "[^0-9.]", string.Empty), out int num))
                {
                    // If num is less than or equal to 0, then use 10
                    num = ((num <= 0) ? 10 : num);
                    _heatMapNumberOfHotSpots = num.ToString();
                }
                else
                {
                    // The empty text is kept here. ConvertViewModelToModel turns it into 10 when
                    // saving.
                    _heatMapNumberOfHotSpots = string.Empty;
                }
                // The notification is raised on every set, so the text box shows the cleaned value
                // rather than what was typed.
                OnPropertyChanged("HeatMapNumberOfHotSpots");
            }
        }
        public string DistillGlobalMaximum
        {
            get => _distillGlobalMaximum;
            set
            {
                // The same cleaning as the hot spot count, but with a floor of 2. For example, "1"
                // becomes "2" and "x" becomes empty, which is then saved as 5.
                if (int.TryParse(Regex.Replace(value, "[^0-9.]", string.Empty), out int num))
                {
                    // If num is less than or equal to 1, then use 2
                    num = ((num <= 1) ? 2 : num);
                    _distillGlobalMaximum = num.ToString();
                }
                else
                {
                    _distillGlobalMaximum = string.Empty;
                }
                OnPropertyChanged("DistillGlobalMaximum");
            }
        }
        public string IsolateXExpansion
        {
            get
            {
                return _isolateXExpansion.ToString();
            }
            set
            {
                // The parse uses the current culture. Text that fails leaves the previous number
                // in place, and the notification that follows makes the box show that number
                // again.
                if (Double.TryParse(value, out var newValue))
                {
                    this._isolateXExpansion = newValue;
                }
                OnPropertyChanged("IsolateXExpansion");
            }
        }
        public string IsolateYExpansion
        {
            get
            {
                return _isolateYExpansion.ToString();
            }
            set
            {
                if (Double.TryParse(value, out var newValue))
                {
                    this._isolateYExpansion = newValue;
                }
                OnPropertyChanged("IsolateYExpansion");
            }
        }
        public string IsolateZExpansion
        {
            get
            {
                return _isolateZExpansion.ToString();
            }
            set
            {
                if (Double.TryParse(value, out var newValue))
                {
                    this._isolateZExpansion = newValue;
                }
                OnPropertyChanged("IsolateZExpansion");
            }
        }
        public string OrientOffset
        {
            get
            {
                return _orientOffset.ToString();
            }
            set
            {
                if (Double.TryParse(value, out var newValue))
                {
                    this._orientOffset = newValue;
                }
                OnPropertyChanged("OrientOffset");
            }
        }

        /// <summary>
        /// Unlike the plain properties above, this property and those below it notify on every set,
        /// even when the value is unchanged.
        /// </summary>
        public bool DistillInsertComment
        {
            get => _distillInsertComment;
            set
            {
                _distillInsertComment = value;
                OnPropertyChanged(nameof(DistillInsertComment));
            }
        }

        public bool PrependHotSpotNumbers
        {
            get => _prependHotSpotNumbers;
            set
            {
                _prependHotSpotNumbers = value;
                OnPropertyChanged("PrependHotSpotNumber");
            }
        }
        public bool HeatMapCreateViewpoint
        {
            get => _heatMapCreateViewpoint;
            set
            {
                _heatMapCreateViewpoint = value;
                OnPropertyChanged("HeatMapCreateViewpoint");
            }
        }

        public bool HeatMapCreateClashTests
        {
            get => _heatMapCreateClashTests;
            set
            {
                _heatMapCreateClashTests = value;
                OnPropertyChanged("HeatMapCreateClashTests");
            }
        }

        public List<SelectionSet> SetsToPersist
        {
            get => _setsToPersist;
            set
            {
                _setsToPersist = value;
                OnPropertyChanged("SetsToPersist");
            }
        }
        public List<SelectionSet> SelectionSets
        {
            get => _selectionSets;
            set
            {
                _selectionSets = value;
                OnPropertyChanged("SelectionSets");
            }
        }

        public List<string> FloorPlanDirections { get; }

        public List<string> AreaNameConcatenationOptions { get; }

        public Action CloseAction { get; internal set; }

        /// <summary>
        /// SaveViewModel invokes this after a successful save, so it must be assigned before the
        /// save command can run.
        /// </summary>
        public Action CloseActionSuccess { get; internal set; }

        public ICommand SaveSettingsCommand
        {
            get
            {
                // The command is created once, on first access, and reused afterwards.
                if (_saveSettingsCommand == null)
                {
                    _saveSettingsCommand = new RelayCommand(param => SaveViewModel());
                }
                return _saveSettingsCommand;
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A new SettingsDb is created for each call. The single model is wrapped in an array for
        /// ReplaceAll, and the method returns that call's success flag.
        /// </summary>
        private bool SaveSettingsModelToDatabase(SettingsModel modelToSave)
        {
            SettingsDb db = new SettingsDb();
            return db.ReplaceAll(new SettingsModel[] { modelToSave });
        }

        /// <summary>
        /// Gets the SettingsModel from the UI properties and persists them to the settings database.
        /// </summary>
        private bool SaveViewModel()
        {
            // The conversion can change ClashNaming to its default even if the save is then
            // refused below.
            var modelToSave = ConvertViewModelToModel();

            // An empty document file name leaves FederatedModelName blank. This is treated as an
            // unsaved model, and nothing is written.
            if (string.IsNullOrWhiteSpace(modelToSave.FederatedModelName))
            {
                MessageBox.Show("You have not yet saved this model. Settings will not be remembered", "Unsaved Model", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return false;
            }


            if (SaveSettingsModelToDatabase(modelToSave))
            {
                if (NotifyUserOfSave)
                {
                    MessageBox.Show(@"Settings have been saved", @"Settings Saved", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
                // This is reached only after the database write succeeds. On failure the message
                // below is shown and CloseActionSuccess is not called.
                CloseActionSuccess();
                return true;
            }
            MessageBox.Show(@"Failed to save settings, please try again later", @"Failed To Save", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            return false;
        }

        #region Converters

        /// <summary>
        /// Converts the View Model to a Model to facilitate persisting to settings
        /// </summary>
        /// <returns>
        /// Returns the SettingsModel converted from the ViewModel properties
        /// </returns>
        private SettingsModel ConvertViewModelToModel()
        {
            // Failed to convert value so set it to 10 for safe keeping
            if (!int.TryParse(HeatMapNumberOfHotSpots, out int heatMapNumberOfHotSpots)) heatMapNumberOfHotSpots = 10;
            // Failed to convert value so set it to 5 for safe keeping
            if (!int.TryParse(DistillGlobalMaximum, out int distillGlobalMaximum)) distillGlobalMaximum = 5;

            // Only the display names of the chosen selection sets are stored, and they are matched
            // back by name when loading.
            var heatMapSetsToInclude = new List<string>();

            foreach (var selectionSetViewModel in SetsToPersist)
            {
                heatMapSetsToInclude.Add(selectionSetViewModel.DisplayName);
            }

            // Unable to apply a valid name so set it to the default {#} to ensure we can apply a correct name to elements 
            if (ClashNaming.Trim() == string.Empty) ClashNaming = "Group {#}";

            // Hash sets collapse duplicate test names or area ids, so each is stored once.
            var heatMapTestsToInclude = new HashSet<string>();

            foreach (var HMTest in HeatMapTestsToInclude)
            {
                if (HMTest.IsSelected)
                {
                    heatMapTestsToInclude.Add(HMTest.Test.DisplayName);
                }
            }
            var heatMapAreasToLimit = new HashSet<int>();

            foreach (var area in AreasToInclude)
            {
                if (area.IsSelected)
                {
                    heatMapAreasToLimit.Add(area.Id);
                }
            }

            // The isolate and orient values are taken from the backing doubles, not the string
            // properties, so they skip a round trip through text.
            return new SettingsModel
                   {
                       HeatMapIncludeNew = HeatMapIncludeNew,
                       HeatMapIncludeActive = HeatMapIncludeActive,
                       HeatMapIncludeReviewed = HeatMapIncludeReviewed,
                       HeatMapIncludeApproved = HeatMapIncludeApproved,
                       HeatMapNumberOfHotSpots = heatMapNumberOfHotSpots,
                       DistillGlobalMaximum = distillGlobalMaximum,
                       FloorPlanDirection = FloorPlanDirection,
                       AreaNameConcatenation = AreaNameConcatenation,
                       AreaNameConcatenationDelimiter = AreaNameConcatenationDelimiter,
                       FederatedModelName = Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName),
                       ExtractResolvedClashes = ExtractResolvedClashes,
                       SetNamesToPersist = heatMapSetsToInclude,
                       PrependHotSpotNumbers = PrependHotSpotNumbers,
                       DistillGroupNaming = ClashNaming,
                       HeatMapTestsToInclude = heatMapTestsToInclude,
                       HeatMapCreateClashTests = HeatMapCreateClashTests,
                       HeatMapCreateViewpoint = HeatMapCreateViewpoint,
                       HeatMapAreasToLimit = heatMapAreasToLimit,
                       DistillInsertComment = DistillInsertComment,
                       IsolateXExpansion = this._isolateXExpansion,
                       IsolateYExpansion = this._isolateYExpansion,
                       IsolateZExpansion = this._isolateZExpansion,
                       OrientOffset = this._orientOffset,
                       PropagateClashChanges = _propagateClashChanges
                   };
        }

        #endregion

        #region Load View Model Data

        /// <summary>
        /// Load the settings for the active Navisworks Document into the SettingsViewModel.
        /// </summary>
        private void LoadModelIntoViewModelForActiveDocument()
        {
            SettingsModel settingsModel = SettingsModel.GetSettingsForActiveModel();

            ConvertModelToViewModel(settingsModel);
        }

        /// <summary>
        /// Deserializes the whole XML file as a list of models; only the migration uses it.
        /// </summary>
        private List<SettingsModel> GetAllSavedModels()
        {
            return FileUtils.LoadAndDeserializeXMLFile<List<SettingsModel>>(_settingsFilePath);
        }

        /// <summary>
        /// Converts the SettingsModel to an equivalent ViewModel to facilitate application use
        /// </summary>
        /// <param name="model">
        /// SettingsModel to convert from
        /// </param>
        private void ConvertModelToViewModel(SettingsModel model)
        {
            // Each value is assigned through its property, so the text setters clean the numbers
            // again and the notifying properties raise their events.
            HeatMapIncludeNew = model.HeatMapIncludeNew;
            HeatMapIncludeActive = model.HeatMapIncludeActive;
            HeatMapIncludeReviewed = model.HeatMapIncludeReviewed;
            HeatMapIncludeApproved = model.HeatMapIncludeApproved;
            // A stored count of 0 or less is shown as "10", which matches the floor in the setter.
            HeatMapNumberOfHotSpots = model.HeatMapNumberOfHotSpots <= 0 ? "10" : model.HeatMapNumberOfHotSpots.ToString();
            FloorPlanDirection = model.FloorPlanDirection;
            AreaNameConcatenation = model.AreaNameConcatenation;
            AreaNameConcatenationDelimiter = model.AreaNameConcatenationDelimiter;
            // A stored maximum of 1 or less is shown as "2".
            DistillGlobalMaximum = model.DistillGlobalMaximum <= 1 ? "2" : model.DistillGlobalMaximum.ToString();
            ExtractResolvedClashes = model.ExtractResolvedClashes;
            SelectionSets = new List<SelectionSet>();
            SetsToPersist = new List<SelectionSet>();
            PrependHotSpotNumbers = model.PrependHotSpotNumbers;

            var saveCollectionSelection = Autodesk.Navisworks.Api.Application.ActiveDocument.SelectionSets.ToSavedItemCollection();

            // A flat list of every selection set in the active document.
            SelectionSets = ClashManagerUtils.getAllSelectionSetsFlat(saveCollectionSelection);

            // Sets are matched by display name. Saved names with no matching set are dropped, and
            // every set that shares a saved name is included.
            SetsToPersist = SelectionSets.Where(x => model.SetNamesToPersist.Contains(x.DisplayName)).ToList();

            ClashNaming = model.DistillGroupNaming;

            HeatMapTestsToInclude = new List<HeatMapTestsToIncludeViewModel>();
            HeatMapCreateViewpoint = model.HeatMapCreateViewpoint;
            HeatMapCreateClashTests = model.HeatMapCreateClashTests;

            DistillInsertComment = model.DistillInsertComment;

            // These values are turned into text and parsed back under the same culture, so the
            // backing doubles end up with the stored numbers.
            IsolateXExpansion = model.IsolateXExpansion.ToString();
            IsolateYExpansion = model.IsolateYExpansion.ToString();
            IsolateZExpansion = model.IsolateZExpansion.ToString();
            OrientOffset = model.OrientOffset.ToString();
            PropagateClashChanges = model.PropagateClashChanges;

            AreasToInclude = new List<AreasToIncludeViewModel>();

            // One entry is made per area key in AreasInfo, checked when that key is in the stored
            // HeatMapAreasToLimit.
            foreach (var area in AreasInfo.Instance.AreaRectList)
            {
                var areaViewModel = new AreasToIncludeViewModel
                {
                    IsSelected = model.HeatMapAreasToLimit.Contains(area.Key),
                    Id = area.Key,
                    Area = area.Value
                };
                AreasToInclude.Add(areaViewModel);
            }

            foreach (var clashTest in global::Veldalin.Plugins.Navisworks.ClashManager.HeatMap.HeatMap.GetNonHotSpotClashTests(new List<string>()))
            {
                var clashTestModel = new HeatMapTestsToIncludeViewModel
                                     {
                                         IsSelected = (model.HeatMapTestsToInclude.Contains(clashTest.DisplayName) || (model.HeatMapTestsToInclude.Count == 0)),
                                         Test = clashTest
                                     };
                HeatMapTestsToInclude.Add(clashTestModel);
            }

            // Orders the tests by display name using the comparison below.
            HeatMapTestsToInclude.Sort(CompareReversed);
        }

        // Compares two HeatMapTestsToIncludeViewModels and returns values based on which one is considered lesser or greater
        public static int CompareReversed(HeatMapTestsToIncludeViewModel value1, HeatMapTestsToIncludeViewModel value2)
        {
            // string.CompareTo is culture-sensitive and sorts in ascending order.
            return value1.Test.DisplayName.CompareTo(value2.Test.DisplayName);
        }

        #endregion

        /// <summary>
        /// We have bound the HeatMapSelectAllCheckBox which is a UI checkbox to the Selected property of each Item in this collection.
        /// We then manually call OnSelectionChanged to get this method to pick up its events
        /// </summary>
        public void OnSelectionChanged()
        {
            // Makes the select-all check box read its getter again after an item's selection
            // changes.
            OnPropertyChanged(nameof(HeatMapSelectAllCheckBox));
        }

        /// <summary>
        /// Three states: false when no test is checked or the list is empty, true when all are
        /// checked, and null when mixed. For example, 3 of 5 checked gives null.
        /// </summary>
        public bool? HeatMapSelectAllCheckBox
        {
            get
            {
                var cnt = 0;
                for (var i = 0; i < HeatMapTestsToInclude.Count; i++)
                {
                    if (HeatMapTestsToInclude[i].IsSelected)
                    {
                        cnt++;
                    }
                }
                if (cnt == 0) return false;
                return (cnt == HeatMapTestsToInclude.Count) ? true : (bool?)null;
            }
            set
            {
                // Convert.ToBoolean turns a null (mixed) value into false, so clicking the check
                // box in its mixed state clears every test.
                var newVale = Convert.ToBoolean(value);
                for (var i = 0; i < HeatMapTestsToInclude.Count; i++)
                {
                    HeatMapTestsToInclude[i].IsSelected = newVale;
                }
            }
        }

        public void DistillGroupNamingTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // While no restore is pending, every caret move is recorded so it can be restored
            // later.
            if (!resetTextPosition) textInsertPosition = ((System.Windows.Controls.TextBox)sender).CaretIndex;

            // When the focus first changes to the textbox the caret index is moved to 0. So only move the caret if it is 0
            if (((System.Windows.Controls.TextBox)sender).CaretIndex == 0 && resetTextPosition)
            {
                // With no recorded position the caret goes to the end of the text. For example,
                // "Group {#}" places it at 9.
                if (textInsertPosition == 0) textInsertPosition = ClashNaming.Length;
                // Clearing the flag first means the caret move below is recorded as a normal
                // position and does not trigger another restore.
                resetTextPosition = false;
                ((System.Windows.Controls.TextBox)sender).Focus();
                ((System.Windows.Controls.TextBox)sender).CaretIndex = textInsertPosition;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Only ran once after migration to sql from xml.
        /// </summary>
        public void MigrationSettingsXML()
        {

            var settingsFilePath = Path.Combine(PluginHost.SherlockCommonAppData, "Settings.xml");

            // With no XML file there is nothing to migrate, and the method returns at once.
            if (!File.Exists(settingsFilePath)) return;

            var activeFileName = Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName);
            var savedModels = GetAllSavedModels();

            // The record is matched by file name alone, because its stored FederatedModelName may
            // include a directory. Only the first match is moved.
            var index = savedModels.FindIndex(x => Path.GetFileName(x.FederatedModelName) == activeFileName);

            if (index != -1)
            {
                var modelToSave = savedModels[index];

                // The record leaves the XML file only after the database write succeeds; otherwise
                // it stays for a later attempt.
                if (SaveSettingsModelToDatabase(modelToSave))
                    {
                        savedModels.RemoveAt(index);
                        FileUtils.SerializeAndSaveToXMLFile(savedModels, settingsFilePath);
                    }
            }

            // The file is deleted only when no models remain; other documents' records keep it in
            // place.
            if (savedModels.Count == 0)
            {
                File.Delete(settingsFilePath);
            }
            else
            {
                return;
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged only when object.Equals reports a different value, and returns
        /// whether the field changed.
        /// </summary>
        protected bool SetProperty<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (!Equals(field, newValue))
            {
                field = newValue;
                OnPropertyChanged(propertyName);
                return true;
            }
            return false;
        }

        #endregion

        public string UnitsString
        {
            get => _unitsString;
            set => SetProperty(ref _unitsString, value, "UnitsString");
        }
    }

    /// <summary>
    /// Pairs a selection set with a flag saying whether it is chosen.
    /// </summary>
    internal class SetToPersistViewModel
    {
        public bool IsSelected { get; set; }
        public SelectionSet Set { get; set; }
    }
}
