#region Namespaces

using System;
using System.Windows;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System.Collections.Generic;

#endregion

namespace Veldalin.Plugins.Navisworks.ClashManager.Rename
{
    /// <summary>
    /// Builds new names for the clashes selected in the Results tab from a naming template. The
    /// preview uses a running number that starts from the test's last used number, and the
    /// numbering state is saved back when the names are applied.
    /// </summary>
    public class RenameViewModel : InsertTemplateCommands
    {
        #region Private Members

        private RelayCommand applyCommand;

        private List<ClashInfo> clashInfoList;

        private int maxNumberAfterUsed;

        private DistillSettings distillModel;

        /// <summary>
        /// The clash test that owns the selected clashes
        /// </summary>
        private readonly ClashTest clashTest;

        private DistillSettings.ClashTestSettings clashTestSettings;
        private List<ExpandedSelection> selectionAExpanded;
        private List<ExpandedSelection> selectionBExpanded;

        #endregion Private Members

        #region Public Constructors

        public RenameViewModel()
        {
            clashInfoList = new List<ClashInfo>();

            // Only the first selected item is used to find the owning test. All selected clashes
            // are assumed to belong to that same test.
            foreach (var item in Autodesk.Navisworks.Clash.ClashDockPane.Resolve<Autodesk.Navisworks.Clash.ResultsTabVM>().SelectedItems)
            {
                var parent = ((Autodesk.Navisworks.Clash.ClashIssueVM)item).ApiItem.Parent;
                // Climbs through nested groups to the owning test. This throws if a parent is null
                // before a ClashTest is reached.
                while (!(parent is ClashTest))
                {
                    parent = parent.Parent;
                }

                // If nothing is selected, clashTest stays null, and ClashTestName then throws
                // below.
                clashTest = (ClashTest)parent;
                break;
            }

            // Area data is refreshed before any template replacement, which can resolve area
            // names.
            AreasInfo.Instance.FetchData();

            ReadSelectedClashes();

            InsertExistingClashName();

            distillModel = DistillUtil.GetDistillSettingsFromNavisworkDatabase();

            clashTestSettings = DistillUtil.GetClashTestSetting(ClashTestName, distillModel);
            if (clashTestSettings == null)
            {
                clashTestSettings = new DistillSettings.ClashTestSettings(ClashTestName);
            }

            // The preview starts numbering from the last number stored for this test, so new names
            // continue on from earlier runs.
            StartingIndex = clashTestSettings.MaxNumberUsed;
            maxNumberAfterUsed = StartingIndex;
        }

        #endregion Public Constructors

        #region Public Properties

        public Action CloseAction { get; internal set; }

        public string ClashTestName => clashTest.DisplayName;

        #endregion Public Properties

        #region Commands

        public System.Windows.Input.ICommand ApplyCommand
        {
            get
            {
                if (applyCommand == null)
                {
                    applyCommand = new RelayCommand(param => Apply());
                }

                return applyCommand;
            }
        }

        #endregion Commands

        public List<ClashInfo> ClashInfoList
        {
            get => clashInfoList;
            set
            {
                clashInfoList = value;
                OnPropertyChanged("ClashInfoList");
            }
        }

        #region Private Methods

        private void ReadSelectedClashes()
        {
            clashInfoList.Clear();
            var resultsTabControl = Autodesk.Navisworks.Clash.ClashDockPane.Resolve<Autodesk.Navisworks.Clash.ResultsTabVM>();
            foreach (Autodesk.Navisworks.Clash.ClashIssueVM item in resultsTabControl.SelectedItems)
            {
                ClashInfo info = new ClashInfo
                {
                    Clash = item.ApiItem,
                    OriginalClashName = item.ApiItem.DisplayName,
                    NewClashName = item.ApiItem.DisplayName
                };
                clashInfoList.Add(info);
            }
        }

        /// <summary>
        /// Renames the selected clashes to their new names and stores the last used number for the clash test
        /// </summary>
        /// <returns> True once the renaming has been applied</returns>
        private bool Apply()
        {
            const string label = "Renaming clashes";
            // All renames and the numbering update sit in one transaction, so they commit together
            // as a single step.
            using (var apply = Autodesk.Navisworks.Api.Application.MainDocument.BeginTransaction(label))
            {
                var clash = Autodesk.Navisworks.Api.Application.ActiveDocument.GetClash();
                for (int i = 0; i < clashInfoList.Count; i++)
                {
                    var info = clashInfoList[i];

                    try
                    {
                        // A rename that fails is logged and skipped. The rest are still applied
                        // and the transaction still commits.
                        clash.TestsData.TestsEditDisplayName(clashInfoList[i].Clash, info.NewClashName);
                    }
                    catch (Exception ex)
                    {
                        PluginHost.Log.Error(ex, "Failed to rename clash from {existing name} to {new name}", info.OriginalClashName, info.NewClashName);
                    }
                }

                if (clashTestSettings != null)
                {
                    // Stores the counter reached by the last preview. If the template was never
                    // previewed, the value is the starting number unchanged.
                    clashTestSettings.MaxNumberUsed = maxNumberAfterUsed;
                    // A test without stored settings gets them now, or its numbering would start over next time.
                    if (!distillModel.TestSettings.Contains(clashTestSettings)) distillModel.TestSettings.Add(clashTestSettings);
                }

                DistillUtil.SaveDistillSettingsToNavisworksDatabase(distillModel);

                apply.Commit();
            }

            CloseAction();
            return true;
        }

        protected override void RenameClashName()
        {
            var startingIndex = StartingIndex;

            var currentActiveGridSystem = Autodesk.Navisworks.Api.Application.ActiveDocument.Grids.ActiveSystem;

            Autodesk.Navisworks.Api.Application.BeginProgress("Gathering clash information", "Gathering clash information");

            // The expanded selections are costly to build, so they are cached for the life of the
            // dialog. Changes to the test's selections made while the dialog is open are not
            // picked up.
            if( selectionAExpanded == null)
            {
                selectionAExpanded = ClashManagerUtils.ExpandClashSelection(clashTest.SelectionA);
            }

            if(selectionBExpanded == null)
            {
                selectionBExpanded = ClashManagerUtils.ExpandClashSelection(clashTest.SelectionB);

            }

            Autodesk.Navisworks.Api.Application.EndProgress();

            var currentSettings = SettingsModel.GetSettingsForActiveModel();
            // Only this loaded copy is changed, so the preview uses the dialog's template without
            // touching the saved settings.
            currentSettings.DistillGroupNaming = ClashNaming;

            for (var k = 0; k < clashInfoList.Count; k++)
            {
                var clash = clashInfoList[k].Clash as IClashResult;

                // A clash result gives a list of one, a clash group gives a list of its child results

                var intermediaryClashList = new List<ClashResultWorkingCopy>();

                if (clash is ClashResultGroup clashGroup) 
                {
                    foreach (ClashResult child in clashGroup.Children)
                    {
                        ClashManagerUtils.AddIfNotNull(intermediaryClashList, new ClashResultWorkingCopy(child, null));
                    }
                }
                else
                {
                    var clashResult = (ClashResult)clash;
                    ClashManagerUtils.AddIfNotNull(intermediaryClashList, new ClashResultWorkingCopy(clashResult, null));
                }

                // The index is passed by reference, so each clash continues the count where the
                // previous one stopped. For example, with a start of 4 and three single clashes,
                // the results could be 5, 6 and 7, leaving 7 as the max.
                var index = startingIndex;
                clashInfoList[k].NewClashName = TemplateReplacement.ReplaceTemplateTags(currentSettings, ref index, clash, currentActiveGridSystem, selectionAExpanded, selectionBExpanded, ClashTestName, intermediaryClashList, clashTest.MergeComposites);
                startingIndex = index;
            }

            // Remembered so that Apply can save where numbering ended and a later rename does not
            // reuse the same numbers.
            maxNumberAfterUsed = startingIndex;
        }

        /// <summary>
        /// We want to place the caret at the correct place in the string after the user clicks in the textbox.
        /// The caret is always moved to position 0 when the focus is changed to the textbox and normally a user
        /// wont want that. So keep track of the actual caret position if the user clicks elsewhere and then
        /// restore it after the focus is restored
        /// </summary>
        public void ClashNamingTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!resetTextPosition) textInsertPosition = ((System.Windows.Controls.TextBox)sender).CaretIndex;

            // When the focus first changes to the textbox the caret index is moved to 0. So only move the caret if it is 0
            if (((System.Windows.Controls.TextBox)sender).CaretIndex == 0 && resetTextPosition)
            {
                // Unlike the settings dialog, this has no fallback for position 0, so the first
                // focus leaves the caret at the start.
                resetTextPosition = false;
                ((System.Windows.Controls.TextBox)sender).Focus();
                ((System.Windows.Controls.TextBox)sender).CaretIndex = textInsertPosition;
            }
        }
        #endregion Private Methods
    }
}
