using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Area;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using System;

using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    public class Distiller
    {
        readonly SettingsModel _clashManagerSettings;
        readonly bool mergeComposites;
        /// <summary>
        /// Class for performing a distillation process.
        /// </summary>
        /// <param name="name">User-defined name</param>
        /// <param name="clashTestModel">The test being distilled.</param>
        /// <param name="mergeComposites">Flag to determine if the composites should be merged</param>
        public Distiller(string name, DistillSettings.ClashTestSettings clashTestModel, bool mergeComposites = true)
        {
            ClashTestModel = clashTestModel;
            Name = name;
            _clashManagerSettings = SettingsModel.GetSettingsForActiveModel();
            this.mergeComposites = mergeComposites;
        }

        /// <summary>
        /// User-defined, friendly name for this distillation process.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// The test being distilled.
        /// </summary>
        public DistillSettings.ClashTestSettings ClashTestModel { get; private set; }

        /// <summary>
        /// The longest axis of the bounding box around the clashes being distilled.
        /// </summary>
        private string LongestClashAxis { get; set; }




        /// <summary>
        /// Distills a clash into groups.
        /// </summary>
        /// <param name="distillate">The distillate that gets grouped.</param>
        /// <param name="maxGroupNumber">The new maximum group number.</param>
        /// <param name="cachedSetItems">Model items per selection set.</param>
        /// <returns>The grouped distillate, or null if the distillation process is cancelled.</returns>
        public Distillate? Distill(Distillate distillate, out int maxGroupNumber, ref Dictionary<SelectionSet, ModelItemCollection> cachedSetItems)
        {
            AreasInfo.Instance.FetchData();

            // Grab the latest max number before distilling. Doing so allows the
            // numbering to be preserved across the various ClashTestModels.
            // Additionally, store a copy of the clashes so the resulting grouping
            // algorithm can work entirely on the copies.
            maxGroupNumber = ClashTestModel.MaxNumberUsed;
            BoundingBox3D boundingBox = ClashManagerUtils.GetBoundingBoxAroundClashes(distillate.IndividualClashes);
            LongestClashAxis = DetermineLongestAxisOfBox(boundingBox);
            
            // Sort the clashes by the longest direction of the matrix.
            // This prevents us having to iterate over each clash for each other clash.
            // As we iterate over the sorted list we need only stop when the next clash is outside of out x/y/z range.
            distillate.IndividualClashes = OrderClashListByAxis(distillate.IndividualClashes);
            // Works on a separate list so clashes can be removed as they are grouped while
            // distillate.IndividualClashes keeps its sorted order for the outer loops. The list is
            // shallow, so both lists hold the same ClashResultWorkingCopy objects.
            List<ClashResultWorkingCopy> orderedUnGroupedClashes = CreateClashListCopy(distillate.IndividualClashes);

            // Cache per model item, the clashes in which that model item is relevant.
            // Additionally, store a reference to the model item that was determined
            // to be relevant in the clash.
            Dictionary<ModelItem, HashSet<ClashResultWorkingCopy>> mostLikelyToMoveClashCache = new Dictionary<ModelItem, HashSet<ClashResultWorkingCopy>>();
            Dictionary<ClashResultWorkingCopy, ModelItem?> clash2RelevantClash = new Dictionary<ClashResultWorkingCopy, ModelItem?>();
            
            // Process model items that have been flagged as
            // likely to move...
            //
            if (ClashTestModel.ModelNamesMostLikelyToMove.Count > 0)
            {
                HashSet<SelectionSet> mostLikelyToMoveSelectionSets =
                    FindSelectionSetsByName(ClashTestModel.ModelNamesMostLikelyToMove, Application.ActiveDocument.SelectionSets.RootItem);

                ModelItemCollection mostLikelyToMoveModelItems = new ModelItemCollection();
                foreach (SelectionSet selSet in mostLikelyToMoveSelectionSets)
                {
                    // The cache is passed by ref and filled here, so several distills can share it
                    // and each selection set is expanded only once.
                    if (cachedSetItems.TryGetValue(selSet, out ModelItemCollection? modelsInSet))
                    {
                        mostLikelyToMoveModelItems.AddRange(modelsInSet!);
                    }
                    else
                    {
                        var newModelsInSel = ClashManagerUtils.GetModelItemsFromSelectionSet(selSet);
                        mostLikelyToMoveModelItems.AddRange(newModelsInSel);
                        cachedSetItems.Add(selSet, newModelsInSel);
                    }
                }
                    

                for (int i = 0; i < orderedUnGroupedClashes.Count; i++)
                {
                    ModelItem? conflictModelItem = null;
                    ClashResultWorkingCopy theClash = orderedUnGroupedClashes[i];
                    try
                    {
                        ModelItem? m1 = theClash?.OriginalClashResult?.Item1;
                        string? m1ModelPath = theClash?.Item1RootModel?.RootItem?.DisplayName;
                        ModelItem? m2 = theClash?.OriginalClashResult?.Item2;
                        string? m2ModelPath = theClash?.Item2RootModel?.RootItem?.DisplayName;

                        if (m1 is not null)
                        {
                            ModelItemCollection m1Ancestors = new ModelItemCollection();
                            m1Ancestors.CopyFrom(m1.AncestorsAndSelf);
                            if (!string.IsNullOrWhiteSpace(m1ModelPath))
                            {
                                // Item1 takes precedence. Item2 is only checked when Item1 did not
                                // qualify, so each clash records at most one likely-to-move item.
                                if (ClashTestModel.ModelNamesMostLikelyToMove.Contains(m1ModelPath) ||
                                    mostLikelyToMoveModelItems.IsAnyContained(m1Ancestors))
                                {
                                    conflictModelItem = theClash?.ClashResult?.Item1;
                                }
                            }
                        }
                        if (m2 is not null && conflictModelItem is null)
                        {
                            ModelItemCollection m2Ancestors = new ModelItemCollection();
                            m2Ancestors.CopyFrom(m2.AncestorsAndSelf);
                            if (!string.IsNullOrWhiteSpace(m2ModelPath))
                            {
                                if (ClashTestModel.ModelNamesMostLikelyToMove.Contains(m2ModelPath) ||
                                    mostLikelyToMoveModelItems.IsAnyContained(m2Ancestors))
                                {
                                    conflictModelItem = theClash?.ClashResult?.Item2;
                                }
                            }
                        }
                        
                        if (conflictModelItem is not null)
                        {
                            if (!mostLikelyToMoveClashCache.ContainsKey(conflictModelItem))
                            {
                                mostLikelyToMoveClashCache[conflictModelItem] = new HashSet<ClashResultWorkingCopy>();
                            }

                            mostLikelyToMoveClashCache[conflictModelItem].Add(theClash!);
                            // Add throws if the clash is already a key. Each clash appears once in
                            // orderedUnGroupedClashes, so the key is not repeated. Any failure in
                            // this block is logged and that clash is skipped.
                            clash2RelevantClash.Add(theClash!, conflictModelItem);
                        }
                    }
                    catch (Exception ex)
                    {
                        // This uses theClash without the null checks applied above, so the logging
                        // itself can throw if the clash or its ClashResult is null.
                        PluginHost.Log.Error(ex, "Failed to determine relevant item for clash {clashName} in test {TestName}", 
                            theClash.ClashResult.DisplayName, Name);
                    }
                }
            }

            // Holds the squared buffer distance: the slider value converted from meters to
            // document units, then squared. Callers compare it against squared distances, so no
            // square root is ever taken. Example: a slider of 0.5 in a document measured in feet
            // gives about 1.64 ft, squared to about 2.69.
            double distanceToMeters =
                Math.Pow(UnitConversion.ScaleFactor(Units.Meters, Application.ActiveDocument.Units) * ClashTestModel.SliderSetting, 2);

            // Locate the clashes that are close enough to be distilled but are not
            // yet in any groupings.
            int sizeOfUngrouped = orderedUnGroupedClashes.Count;
            Progress progressBar
                = Application.BeginProgress("Grouping Results", "Grouping Results from " + Name);

            try
            {
                List<List<ClashResultWorkingCopy>> unGroupedClashesFullList = new();
                Dictionary<ClashGroupWorkingCopy, HashSet<ClashResultWorkingCopy>> clashesFoundInExistingGroups = new();
                // Cache all of the localized information for the active groups so we don't have to recalculate these for each new clash that needs to distil.
                Dictionary<ClashGroupWorkingCopy, List<ModelItem>> allModelItemsPerGroup = GetAllModelItemsInGroup(distillate.ClashGroups);
                Dictionary<ClashGroupWorkingCopy, BoundingBox3D> boundingBoxPerGroup = GetBoundingBoxesForGroups(distillate.ClashGroups);
                // Cache the active groups that are only assigned to one person.
                List<ClashGroupWorkingCopy> groupsWithSingleAssignedTo = GetAllGroupsThatAreAssignedToOnePerson(distillate.ClashGroups);

                if(distillate.ClashGroups.Count > 0)
                {
                    // loop to find the clashes that fall within the buffer of any group.
                    for (int i = 0; i < distillate.IndividualClashes.Count; i++)
                    {
                        ClashResultWorkingCopy clash = distillate.IndividualClashes[i];
                        // Returning null on cancel leaves orderedUnGroupedClashes and any
                        // AssignedTo or comment changes already made to clashes as they are. The
                        // finally block still ends the progress bar.
                        if (progressBar.IsCanceled) { return null; }
                        // Resolved clashes are never slotted into an existing group. They stay
                        // ungrouped and are grouped with their neighbours in the second pass.
                        if (orderedUnGroupedClashes.Contains(clash) && clash.ClashResult.Status != ClashResultStatus.Resolved)
                        {
                            ClashGroupWorkingCopy existingGroup = FindGroupThatClashShouldBeIn(distillate.ClashGroups, clash, distanceToMeters, allModelItemsPerGroup, boundingBoxPerGroup);
                            if (existingGroup is not null)
                            {

                                // If the Group has an assigned-to person (all clashes in it are assigned to the same person),
                                // apply that assigned-to person to this clash.
                                if (groupsWithSingleAssignedTo.Contains(existingGroup))
                                {
                                    // The assignee is copied from the group's first child that has one. This
                                    // only holds because the group was found to have exactly one
                                    // distinct non-empty assignee.
                                    clash.ClashResult.AssignedTo = existingGroup.ClashGroup.Children
                                        .Select(x => ((ClashResult)x).AssignedTo)
                                        .First(x => !string.IsNullOrEmpty(x.DisplayName));
                                }

                                if (_clashManagerSettings.DistillInsertComment)
                                {
                                    string signature = "Veldalin Clash Manager";
                                    string newComment = "Added to group by Distill";
                                    CommentUtils.AddOrUpdateTimestampOfComment(clash.ClashResult.Comments, newComment, signature);
                                }

                                if (clashesFoundInExistingGroups.ContainsKey(existingGroup))
                                {
                                    clashesFoundInExistingGroups[existingGroup].Add(clash);
                                }
                                else
                                {
                                    clashesFoundInExistingGroups[existingGroup] = new HashSet<ClashResultWorkingCopy> { clash };
                                }

                                // Removing the clash here keeps the second pass from also putting
                                // it into a new group.
                                orderedUnGroupedClashes.Remove(clash);
                                clash2RelevantClash.Remove(clash);
                            }

                            // Integer division truncates the percentage first, so the bar moves in
                            // whole-percent steps. If sizeOfUngrouped is zero, the loop bodies
                            // never run, so no division by zero happens.
                            progressBar.Update((100 * (sizeOfUngrouped - orderedUnGroupedClashes.Count) / sizeOfUngrouped) / 100.0);
                        }
                    }
                }
                    

                // Add the new clashes to the group.
                foreach (ClashGroupWorkingCopy group in clashesFoundInExistingGroups.Keys)
                {
                    HashSet<ClashResultWorkingCopy> clashes = clashesFoundInExistingGroups[group];
                    group.AddClashResultRange(clashes);

                    if (_clashManagerSettings.DistillInsertComment)
                    {
                        string signature = "Veldalin Clash Manager";
                        string newComment = "Distill added clash(es) to group";
                        CommentUtils.AddOrUpdateTimestampOfComment(group.ClashGroup.Comments, newComment, signature);
                    }
                }

                // loop to find the clashes that fall within the buffer of each new group of clashes.
                for (int i = 0; i < distillate.IndividualClashes.Count; i++)
                {
                    ClashResultWorkingCopy clash = distillate.IndividualClashes[i];
                    if (progressBar.IsCanceled) { return null; }

                    if (orderedUnGroupedClashes.Contains(clash))
                    {
                        // Find clashes near the clash among the current ungrouped clashes.
                        HashSet<ClashResultWorkingCopy> clashMembers = FindClashesWithinBuffer(clash, distanceToMeters, new HashSet<ClashResultWorkingCopy>(), orderedUnGroupedClashes);

                        #region INCLUDE CLASHES THAT CONTAIN A LIKELY-TO-MOVE MODEL SELECTION
                        // If a clash in this grouping has a model item that was selected to "likely to move",
                        // find all the other ungrouped clashes in this test that have that same model item.
                        // These should be brought along with the close clashes.
                        HashSet<ClashResultWorkingCopy> similarLikelyToMove = new HashSet<ClashResultWorkingCopy>();
                        foreach (ClashResultWorkingCopy current in clashMembers)
                        {
                            // Only clashes whose likely-to-move item was recorded in the first
                            // pass take part. Clashes that were already placed into an existing
                            // group were taken out of clash2RelevantClash when they were placed.
                            if (clash2RelevantClash.TryGetValue(current, out ModelItem? conflictModelItem) &&
                                mostLikelyToMoveClashCache.TryGetValue(conflictModelItem, out HashSet<ClashResultWorkingCopy>? similarClashes))
                            {
                                foreach (ClashResultWorkingCopy similarClash in similarClashes)
                                {
                                    if (orderedUnGroupedClashes.Contains(similarClash))
                                    {
                                        similarLikelyToMove.Add(similarClash);
                                    }
                                }

                                // Once its clashes have been pulled into this grouping, the item
                                // is dropped from the cache. A later grouping sharing the same
                                // item then cannot claim them again or rescan them.
                                mostLikelyToMoveClashCache.Remove(conflictModelItem);
                            }
                        }
                        #endregion

                        // The likely-to-move clashes are merged in without checking distance, so a
                        // group can span far beyond the buffer.
                        clashMembers.UnionWith(similarLikelyToMove);

                        // Every member is removed here, so a later seed clash in the outer loop
                        // skips it via the Contains check. Each clash therefore lands in exactly
                        // one new group.
                        foreach (ClashResultWorkingCopy member in clashMembers)
                        {
                            orderedUnGroupedClashes.Remove(member);
                            clash2RelevantClash.Remove(member);
                        }

                        unGroupedClashesFullList.Add(clashMembers.ToList());

                        progressBar.Update((100 * (sizeOfUngrouped - orderedUnGroupedClashes.Count) / sizeOfUngrouped) / 100.0);
                    }
                }

                // Create the the groups for the local clash groupings.
                GridSystem activeGrid = Application.ActiveDocument.Grids.ActiveSystem;

                // Numbering starts at whichever is larger: one past the highest number found in
                // existing group names, or the number stored on the test. This avoids reusing a
                // number.
                int groupNumber = DetermineNextGroupNumber(distillate.ClashGroups, ClashTestModel.MaxNumberUsed);
                List<ExpandedSelection> selectionA = ClashManagerUtils.ExpandClashSelection(distillate.SelectionA);
                List<ExpandedSelection> selectionB = ClashManagerUtils.ExpandClashSelection(distillate.SelectionB);

                foreach (List<ClashResultWorkingCopy> memberList in unGroupedClashesFullList)
                {
                    ClashGroupWorkingCopy newGroup = new ClashGroupWorkingCopy(new ClashResultGroup());
                    newGroup.AddClashResultRange(memberList);
                    // ReplaceTemplateTags takes groupNumber by ref and advances it, so each new
                    // group gets the next number in turn.
                    newGroup.ClashGroup.DisplayName = TemplateReplacement.ReplaceTemplateTags(_clashManagerSettings, ref groupNumber, newGroup.ClashGroup, activeGrid, selectionA, selectionB, ClashTestModel.TestName, newGroup.ClashResults, mergeComposites);
                    
                    distillate.ClashGroups.Add(newGroup);
                }

                // This reports the next unused number back to the caller. On cancel, the initial
                // value set before the try is reported instead.
                maxGroupNumber = groupNumber;
            }
            finally
            {
                // This is needed to ensure that the progress bar is always removed, even
                // when an exception occurs while performing the grouping operation.
                Application.EndProgress();
            }

            return distillate;
        }

        /// <summary>
        /// Copies the results of a distilled clash test to the clash detective pane.
        /// </summary>
        /// <param name="clashTest">The clash test.</param>
        /// <param name="distillate">The proposed distillate.</param>
        /// <returns>The clash test as held by the clash detective.</returns>
        public ClashTest CopyDistillateToClashDetective(ClashTest clashTest, Distillate distillate)
        {
            ClashTest? newClashTest;
            using (Transaction trans
                = Application.MainDocument.BeginTransaction("Clash Grouping"))
            {
                // Create a copy of the original clash test, so the original
                // is not modified until the clash detective is cancelled or 
                // the Navisworks document is saved.
                ClashTest detectiveCopy = (ClashTest)clashTest.CreateCopyWithoutChildren();
                // The copies are made inside the transaction before any children are added.
                // originalCopy is always empty and detectiveCopy receives the results.
                ClashTest originalCopy = (ClashTest)clashTest.CreateCopyWithoutChildren();

                // Create another copy, because the detective appears to modify
                // the copy of the clash test that is passed to it.
                ClashTest originalClashTest = (ClashTest)clashTest.CreateCopy();

                int count = 0;
                // Cancelling only stops the group loop. Immutable clashes are still added
                // afterwards.
                int total = distillate.ClashGroups.Count + distillate.ImmutableClashes.Count;
                Progress progressBar
                    = Application.BeginProgress("Copying Results",
                    "Copying results from " + clashTest.DisplayName
                    + " to the Clash Detective pane...");
                try
                {
                    // Process all the clash groups in the distillate result.
                    for (int i = 0; i < distillate.ClashGroups.Count; i++)
                    {
                        if (progressBar.IsCanceled)
                        {
                            break;
                        }

                        // Note: we cannot directly add a group or clash to a clash test.
                        // First it must be converted to a saved item.
                        detectiveCopy.Children.Add(distillate.ClashGroups[i].ClashGroup);

                        count++;
                        progressBar.Update((double)count / total);
                    }

                    // Process all the immutable clashes, such as reviewed or approved
                    // clashes.
                    for (int i = 0; i < distillate.ImmutableClashes.Count; i++)
                    {
                        // Note: we cannot directly add a group or clash to a clash test.
                        // First it must be converted to a saved item.
                        detectiveCopy.Children.Add(distillate.ImmutableClashes[i].ClashResult);

                        count++;
                        progressBar.Update((double)count / total);
                    }

                    // Replace the contents of a clash test with the results.
                    DocumentClash? documentClash = Application.ActiveDocument.GetClash();
                    // The test is located by reference in the document's test list. The
                    // replacements below all use this index.
                    int testIndex = documentClash.TestsData.Tests.IndexOf(clashTest);

                    // Replacing the item with a copy makes the clash detective
                    // think the clash test has been modified.
                    //
                    // Note: the clash detective may still think the test has been
                    // modified, even if the replace operations aborted.
                    if (progressBar.IsCanceled)
                    {
                        // After a cancel, the test is restored from the full copy and the
                        // replacements below are skipped.
                        documentClash.TestsData.TestsReplaceWithCopy(testIndex, originalClashTest);
                    }
                    else
                    try
                    {
                        // Replacing first with the empty copy and then with the results makes the
                        // detective see the test as modified.
                        documentClash.TestsData.TestsReplaceWithCopy(testIndex, originalCopy);
                        documentClash.TestsData.TestsReplaceWithCopy(testIndex, detectiveCopy);
                    }
                    catch (Exception ex) // Cancelling the clash detective will prevent the test from being replaced with the original copy.
                    {
                        PluginHost.Log.Error(ex, "Failed to copy distill results to the clash detective for test {TestName}", detectiveCopy.DisplayName);
                        documentClash.TestsData.TestsReplaceWithCopy(testIndex, originalClashTest);
                    }
         
                    // The commit happens on both the success path and the restore path, so the
                    // transaction always holds some replacement.
                    trans.Commit();

                    // Fetch the clash test from the clash detective.
                    newClashTest = (ClashTest)documentClash.TestsData.Tests[testIndex];
                }
                finally
                {
                    // This is needed to ensure that the progress bar is always removed, even
                    // when an exception occurs while performing the grouping operation.
                    Application.EndProgress();
                }
            }

            return newClashTest!;
        }

        /// <summary>
        /// Classifies the results of the specified clash tests into individual groups and clashes.
        /// </summary>
        /// <param name="clashTests">The list clash tests.</param>
        /// <param name="classifyingForHeatMap">Whether the tests are classified for a heat map.</param>
        /// <returns>The combined classification of all tests.</returns>
        public Distillate ClassifyTests(List<ClashTest> clashTests, bool classifyingForHeatMap)
        {
            Distillate overallResults = new Distillate();

            foreach (ClashTest current in clashTests)
            {
                Distillate distillate = ClassifyTestResults((ClashTest)current, classifyingForHeatMap);
                overallResults.ClashGroups.AddRange(distillate.ClashGroups);
                overallResults.ImmutableClashes.AddRange(distillate.ImmutableClashes);
                overallResults.IndividualClashes.AddRange(distillate.IndividualClashes);
            }

            return overallResults;
        }

        /// <summary>
        /// Classifies the results of a clash test into individual groups and clashes.
        /// </summary>
        /// <param name="theTest">The test.</param>
        /// <param name="classifyingForHeatMap"> whether the user is classifying this test for a heat map.</param>
        /// <returns>The classification of the test.</returns>
        public Distillate ClassifyTestResults(ClashTest theTest, bool classifyingForHeatMap = false)
        {
            Distillate results = new();

            // Add the clash results and groups to the temporary list, so they can be processed in the next phase.
            // This faciliates simpler algorithms.
            for (int i = 0; i < theTest.Children.Count; i++)
            {
                if (theTest.Children[i].IsGroup)
                {
                    ClashResultGroup clashResultGroup = (ClashResultGroup)theTest.Children[i];

                    // Empty groups are dropped. RegroupCheck would return true for them and they
                    // would add nothing.
                    if (clashResultGroup.Children.Count == 0)
                        continue;

                    // A group is broken up into individual clashes when every child has a
                    // regroupable status. For a heat map every group is broken up and filtered by
                    // status instead.
                    if (RegroupCheck(clashResultGroup) || classifyingForHeatMap)
                    {
                        foreach (ClashResult clash in ((ClashResultGroup)theTest.Children[i]).Children)
                        {
                            if (classifyingForHeatMap && !ClashStatusMatchesSettings(clash))
                            {
                                continue;
                            }

                            results.IndividualClashes.Add(new ClashResultWorkingCopy(clash, theTest));
                        }
                    }
                    else
                    {
                        results.ClashGroups.Add(new ClashGroupWorkingCopy(clashResultGroup));
                    }
                }
                else
                {
                    ClashResult clash = (ClashResult)theTest.Children[i];

                    if (classifyingForHeatMap && !ClashStatusMatchesSettings(clash))
                    {
                        continue;
                    }

                    results.IndividualClashes.Add(new ClashResultWorkingCopy((ClashResult)theTest.Children[i], theTest));
                }
            }

            // Store the selections of the test in the Distillate object.
            results.SelectionA = theTest.SelectionA;
            results.SelectionB = theTest.SelectionB;

            return results;
        }

        public Distillate ExtractResolvedClashes(Distillate startingDistillate)
        {
            Distillate retDistillate = new Distillate();
            ClashGroupWorkingCopy resolvedGroup = new ClashGroupWorkingCopy(new ClashResultGroup { DisplayName = "Resolved" });

            // Extract all the resolved clashes to one group. Save off the unresolved clashes to a new Distillate.
            foreach (ClashGroupWorkingCopy currentGroup in startingDistillate.ClashGroups)
            {
                // Copies the group without its children, so its name and properties are kept while
                // its clashes are split by status.
                ClashGroupWorkingCopy unresolvedGroup = new ClashGroupWorkingCopy((ClashResultGroup)currentGroup.ClashGroup.CreateCopyWithoutChildren());
                for (int j = 0; j < currentGroup.ClashGroup.Children.Count; j++)
                {
                    ClashResult currChild = (ClashResult)currentGroup.ClashGroup.Children[j];
                    if (currChild.Status == ClashResultStatus.Resolved)
                    {
                        resolvedGroup.AddClashResult(new ClashResultWorkingCopy(currChild, null));
                    }
                    else
                    {
                        unresolvedGroup.AddClashResult(new ClashResultWorkingCopy(currChild, null));
                    }
                }

                // Groups whose clashes were all resolved vanish except through the shared
                // "Resolved" group.
                if (unresolvedGroup.ClashGroup.Children.Count > 0)
                {
                    retDistillate.ClashGroups.Add(unresolvedGroup);
                }

            }

            // Bring all the remaining workable clashes into the next distillate.
            retDistillate.ImmutableClashes = startingDistillate.ImmutableClashes;
            retDistillate.IndividualClashes = startingDistillate.IndividualClashes;

            // Add the resolved clashes back in after, so they don't have a chance to mess with the distillate.
            if (resolvedGroup.ClashGroup.Children.Count > 0)
            {
                retDistillate.ClashGroups.Add(resolvedGroup);
            }

            return retDistillate;
        }

        List<SelectionSet> GetAllSelectionSetsInFolder(FolderItem folder)
        {
            List<SelectionSet> retVal = new List<SelectionSet>();
            foreach (SavedItem item in folder.Children)
            {
                if (item is  FolderItem childFolder)
                {
                    retVal.AddRange(GetAllSelectionSetsInFolder(childFolder));
                }
                else if (item is SelectionSet selSet)
                {
                    retVal.Add(selSet);
                }
            }
            return retVal;
        }

        HashSet<SelectionSet> FindSelectionSetsByName(HashSet<string> names, FolderItem folder)
        {
            HashSet<SelectionSet> selectionList = new HashSet<SelectionSet>();
            foreach (SavedItem item in folder.Children)
            {
                if (item is FolderItem childFolder)
                {
                    // When a folder's name matches, every selection set beneath it is taken.
                    // Otherwise the search goes deeper, so a name can match a folder or a set at
                    // any depth.
                    if (names.Contains(childFolder.DisplayName))
                    {
                        selectionList.UnionWith(GetAllSelectionSetsInFolder(childFolder));
                    }
                    else
                    {
                        selectionList.UnionWith(FindSelectionSetsByName(names, childFolder));
                    }
                }
                else if (item is SelectionSet selSet 
                    && names.Contains(selSet.DisplayName))
                {
                    selectionList.Add(selSet);
                }
            }
            return selectionList;
        }

        bool ClashStatusMatchesSettings(ClashResult theResult)
        {
            if (_clashManagerSettings.HeatMapIncludeNew && theResult.Status == ClashResultStatus.New)
                return true;
            if (_clashManagerSettings.HeatMapIncludeActive && theResult.Status == ClashResultStatus.Active)
                return true;
            if (_clashManagerSettings.HeatMapIncludeReviewed && theResult.Status == ClashResultStatus.Reviewed)
                return true;
            return _clashManagerSettings.HeatMapIncludeApproved && theResult.Status == ClashResultStatus.Approved;
        }

        /// <summary>
        /// Orders a list of Clash Tests based on their center x, y, or z coordinate.
        /// </summary>
        /// <param name="list"> The list of clashes</param>
        /// <returns>The ordered list.</returns>
        private List<ClashResultWorkingCopy> OrderClashListByAxis(List<ClashResultWorkingCopy> list)
        {
            switch (LongestClashAxis)
            {
                case("x"):
                    return list.OrderBy(item => item.ClashResult.Center.X).ToList();
                case ("y"):
                    return list.OrderBy(item => item.ClashResult.Center.Y).ToList();
                case ("z"):
                    return list.OrderBy(item => item.ClashResult.Center.Z).ToList();
                default: // This isn't ever supposed to happen...
                    return list;
            }
        }

        /// <summary>
        /// Determines the longest access of a given bounding box.
        /// </summary>
        /// <param name="boundingBox">The bounding box.</param>
        /// <returns>"x", "y" or "z".</returns>
        private string DetermineLongestAxisOfBox(BoundingBox3D? boundingBox)
        {
            boundingBox = boundingBox ?? new BoundingBox3D();
            double longestDist, xDist, yDist, zDist;
            xDist = boundingBox.Max.X - boundingBox.Min.X;
            yDist = boundingBox.Max.Y - boundingBox.Min.Y;
            zDist = boundingBox.Max.Z - boundingBox.Min.Z;
            // Ties go to x first and then y, because z must be strictly longer to win and the
            // final pick tests x before y. A missing box becomes an empty BoundingBox3D.
            longestDist = (xDist >= yDist) ? xDist : yDist;
            longestDist = (zDist > longestDist) ? zDist : longestDist;
            double tol = 0.001;
            // The tolerance absorbs floating-point noise. Example: x 10.0005 and y 10.0 both count
            // as longest, and x is returned.
            return Math.Abs(xDist - longestDist) < tol ? "x" : Math.Abs(yDist - longestDist) < tol ? "y" : "z";
        }

        /// <summary>
        /// Creates a copy of a clash list.
        /// </summary>
        /// <param name="clashList">The list to copy.</param>
        /// <returns>The copy.</returns>
        private List<ClashResultWorkingCopy> CreateClashListCopy(List<ClashResultWorkingCopy> clashList)
        {
            var copyArray = new ClashResultWorkingCopy[clashList.Count];
            clashList.CopyTo(copyArray);
            return copyArray.ToList();
        }

        /// <summary>
        /// Finds all the clashes that are within a certain buffer of a given clash.
        /// </summary>
        /// <param name="theResult"> The given clash.</param>
        /// <param name="maxDist"> The max distance to search in.</param>
        /// <param name="clashMembers"> The hashset of members of this clash list.</param>
        /// <param name="orderedUnGroupedClashes">The ungrouped clashes, ordered by the longest axis.</param>
        /// <returns>The members found.</returns>
        private HashSet<ClashResultWorkingCopy> FindClashesWithinBuffer(ClashResultWorkingCopy theResult, double maxDist,
             HashSet<ClashResultWorkingCopy> clashMembers, List<ClashResultWorkingCopy> orderedUnGroupedClashes)
        {
            // The seed clash is added before scanning, so it matches itself at distance zero and
            // is never searched again.
            clashMembers.Add(theResult);


            // Members are only collected here and never removed from orderedUnGroupedClashes. The
            // caller removes them after the search, and the clashMembers check keeps the recursion
            // from visiting a clash twice.
            for (int i = 0; i < orderedUnGroupedClashes.Count(); i++)
            {
                ClashResultWorkingCopy queryClash = orderedUnGroupedClashes[i];

                double deltaX = Math.Pow((queryClash.ClashResult.Center.X - theResult.ClashResult.Center.X), 2);
                double deltaY = Math.Pow((queryClash.ClashResult.Center.Y - theResult.ClashResult.Center.Y), 2);
                double deltaZ = Math.Pow((queryClash.ClashResult.Center.Z - theResult.ClashResult.Center.Z), 2);
                double dxyz = deltaX + deltaY + deltaZ;

                // Skip query clashes behind the buffer and stop searching once the query clash
                // is farther ahead than the buffer along the longest axis of the model.
                if ((LongestClashAxis == "x" && deltaX > maxDist) ||
                    (LongestClashAxis == "y" && deltaY > maxDist) ||
                    (LongestClashAxis == "z" && deltaZ > maxDist))
                {
                    bool ahead = LongestClashAxis == "x" ? queryClash.ClashResult.Center.X > theResult.ClashResult.Center.X
                        : LongestClashAxis == "y" ? queryClash.ClashResult.Center.Y > theResult.ClashResult.Center.Y
                        : queryClash.ClashResult.Center.Z > theResult.ClashResult.Center.Z;
                    if (ahead)
                    {
                        break;
                    }
                    continue;
                }
                if (dxyz <= maxDist)
                {
                    bool containsClash = clashMembers.Contains(queryClash);
                    if (!containsClash)
                    {
                        // The recursion makes grouping transitive, so a chain of clashes each
                        // within the buffer of the next ends up in one group. Every scan restarts
                        // at index 0 because the list is not cut down to the neighbourhood of
                        // theResult.
                        clashMembers = FindClashesWithinBuffer(queryClash, maxDist, clashMembers, orderedUnGroupedClashes);
                    }
                }
            }

            return clashMembers;
        }

        /// <summary>
        /// Determines the next group number using the list provided.
        /// </summary>
        /// <param name="clashGroups">The existing groups.</param>
        /// <param name="previousMaxGroupNumber">The previous maximum group number.</param>
        /// <returns>The next group number.</returns>
        private int DetermineNextGroupNumber(List<ClashGroupWorkingCopy> clashGroups, int previousMaxGroupNumber)
        {
            // Determine the next group number from existing groups.
            int existingMaxGroupNumber = 0;

            if (clashGroups.Count > 0)
            {
                for (int i = 0; i < clashGroups.Count; i++)
                {
                    ClashResultGroup currentGroup = clashGroups[i].ClashGroup;

                    // With "\d*", empty matches also succeed between characters. int.TryParse
                    // rejects those, so only real digit runs count. Example: "Group 7 - 12" yields
                    // 7 and 12, which makes the result 13.
                    Regex regx = new Regex("\\d*", RegexOptions.IgnoreCase);
                    MatchCollection matches = regx.Matches(currentGroup.DisplayName);
                    foreach (Match match in matches)
                    {
                        // Search the names in each group for numbers, get the largest ones.
                        if (match.Success)
                        {
                            if (int.TryParse(match.Value, out int newGroupNumber))
                            {
                                if (newGroupNumber >= existingMaxGroupNumber)
                                {
                                    // Make sure we don't use the same number as an existing group name.
                                    existingMaxGroupNumber = newGroupNumber + 1;
                                }

                            }
                        }
                    }
                }
            }

            // Use either the number of clash groups, or the previous max group number.
            return Math.Max(existingMaxGroupNumber, previousMaxGroupNumber);
        }

        /// <summary>
        /// If a clash group has all the clashes within it that are allowed to be regrouped, returns true,
        /// else, false.
        /// </summary>
        /// <param name="group">The group to check.</param>
        bool RegroupCheck(ClashResultGroup group) // To see if the group has all the statuses the GUI is allowing us to regroup
        {
            List<ClashResultStatus> statuses = new List<ClashResultStatus>();
            if (ClashTestModel.RegroupApproved)
            {
                statuses.Add(ClashResultStatus.Approved);
            }
            if (ClashTestModel.RegroupReviewed)
            {
                statuses.Add(ClashResultStatus.Reviewed);
            }
            if (ClashTestModel.RegroupNew)
            {
                statuses.Add(ClashResultStatus.New);
            }
            if (ClashTestModel.RegroupActive)
            {
                statuses.Add(ClashResultStatus.Active);
            }

            foreach (ClashResult child in group.Children)
            {
                // One child whose status is not enabled keeps the whole group intact. Resolved is
                // never in this list, so any group with a resolved clash is kept.
                if (!statuses.Contains(child.Status))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Locates all the active groups that are only assigned to one person.
        /// </summary>
        /// <param name="clashGroups">The existing groups.</param>
        /// <returns>The groups with a single assignee.</returns>
        private List<ClashGroupWorkingCopy> GetAllGroupsThatAreAssignedToOnePerson(List<ClashGroupWorkingCopy> clashGroups)
        {
            List<ClashGroupWorkingCopy> retVal = new List<ClashGroupWorkingCopy>();
            foreach(ClashGroupWorkingCopy currGroup in clashGroups)
            {
                if(currGroup?.ClashGroup?.Children is not null)
                {
                    int distinctAssignedToList = currGroup.ClashGroup.Children
                      .Select(x => ((ClashResult)x).AssignedTo)
                      .Where(x => !string.IsNullOrEmpty(x.DisplayName))
                      .Distinct().Count();

                    if (distinctAssignedToList == 1)
                    {
                        retVal.Add(currGroup);
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Caches the bounding boxes for the existing clash groups.
        /// </summary>
        /// <param name="clashGroups">The existing groups.</param>
        /// <returns>The bounding box per group.</returns>
        private Dictionary<ClashGroupWorkingCopy, BoundingBox3D> GetBoundingBoxesForGroups(List<ClashGroupWorkingCopy> clashGroups)
        {
            Dictionary<ClashGroupWorkingCopy, BoundingBox3D> retVal = new Dictionary<ClashGroupWorkingCopy, BoundingBox3D>();
            foreach(ClashGroupWorkingCopy currGroup in clashGroups)
            {
                retVal[currGroup] = ClashManagerUtils.GetBoundingBoxAroundClashes(currGroup);
            }
            return retVal;
        }

        /// <summary>
        /// Caches the list of all the model items in each existing clash group.
        /// </summary>
        /// <param name="clashGroups">The existing groups.</param>
        /// <returns>The model items per group.</returns>
        private Dictionary<ClashGroupWorkingCopy, List<ModelItem>> GetAllModelItemsInGroup(List<ClashGroupWorkingCopy> clashGroups)
        {
            Dictionary<ClashGroupWorkingCopy, List<ModelItem>> retVal = new Dictionary<ClashGroupWorkingCopy, List<ModelItem>>();
            foreach (ClashGroupWorkingCopy currGroup in clashGroups)
            {
                if (currGroup?.ClashGroup?.Children is not null)
                {
                    List<ModelItem> modelItems = new List<ModelItem>();
                    foreach (ClashResult currChild in currGroup.ClashGroup.Children)
                    {
                        ClashManagerUtils.AddIfNotNull(modelItems, currChild.Item1);
                        ClashManagerUtils.AddIfNotNull(modelItems, currChild.Item2);
                    }

                    retVal[currGroup] = modelItems;
                }
            }

            return retVal;
        }
        /// <summary>
        /// Finds the group in which the given clash should reside.
        /// </summary>
        /// <param name="clashGroups">The existing groups.</param>
        /// <param name="clash">The clash to place.</param>
        /// <param name="maxDist">The squared buffer distance.</param>
        /// <param name="existingGroupModelItems">The cached model items per group.</param>
        /// <param name="existingGroupBoundingBoxes">The cached bounding boxes per group.</param>
        /// <returns>The matching group, or null if there is none.</returns>
        private ClashGroupWorkingCopy FindGroupThatClashShouldBeIn(List<ClashGroupWorkingCopy> clashGroups, ClashResultWorkingCopy clash, double maxDist, Dictionary<ClashGroupWorkingCopy, List<ModelItem>> existingGroupModelItems, Dictionary<ClashGroupWorkingCopy, BoundingBox3D> existingGroupBoundingBoxes)
        {
            int maxMatches = 0;
            double intersectPercentage = 0;
            // Stays null when no group qualifies, and the caller checks for that.
            ClashGroupWorkingCopy retVal = null;
            var greenLitStatuses = StatusesToInsertInto();

            foreach (ClashGroupWorkingCopy group in clashGroups.Where(x => greenLitStatuses.Contains(x.ClashGroup.Status)))
            {
                // Groups with no cached box are skipped, so they can never receive new clashes.
                existingGroupBoundingBoxes.TryGetValue(group, out BoundingBox3D? testBounding);

                if (testBounding is null)
                {
                    continue;
                }

                // The clash counts as near if its center lies inside the group's box or within the
                // squared buffer of the box's closest point.
                bool boundingTouchesTestClash = testBounding.Contains(clash.ClashResult.Center) || testBounding.ClosestPoint(clash.ClashResult.Center).DistanceToSquared(clash.ClashResult.Center) <= maxDist;

                if (boundingTouchesTestClash)
                {
                    int matches = 0;
                    

                    if (existingGroupModelItems.TryGetValue(group, out List<ModelItem>? modelItems))
                    {
                        if (modelItems.Contains(clash.ClashResult.Item1))
                        {
                            matches++;
                        }

                        if (modelItems.Contains(clash.ClashResult.Item2))
                        {
                            matches++;
                        }
                    }
                   

                    // Being near is not enough. The clash must share at least one model item with
                    // the group, so it can never join a group based on proximity alone.
                    if (matches > 0)
                    {

                        // If the clash has more model items in this group, save it immediately
                        if (matches > maxMatches)
                        {
                            retVal = group;
                            maxMatches = matches;
                        }
                        // If the clash has the same number of model items in this group as the last matched group, compare 
                        // the overlap percentage of the bounding box, shove it into the group with the bigger oveerlap.
                        else if (matches == maxMatches)
                        {
                            // On a tie in shared items, the group whose box overlaps more of the
                            // clash box as a fraction of its own volume wins. The first group with
                            // the top match count is kept even when its overlap was never
                            // measured, so it only loses to a tie with a positive overlap.
                            BoundingBox3D currBox = testBounding.Intersect(clash.ClashResult.BoundingBox);

                            if (!currBox.IsEmpty && currBox.HasVolume)
                            {
                                double currIntersectPercentage = currBox.Volume / testBounding.Volume;

                                if (currIntersectPercentage > intersectPercentage)
                                {
                                    intersectPercentage = currIntersectPercentage;
                                    retVal = group;
                                }
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        private List<ClashResultStatus> StatusesToInsertInto()
        {
            List<ClashResultStatus> retVal = new List<ClashResultStatus>();
            if (ClashTestModel.InsertIntoNew)
            {
                retVal.Add(ClashResultStatus.New);
            }
            if (ClashTestModel.InsertIntoActive)
            {
                retVal.Add(ClashResultStatus.Active);
            }
            if (ClashTestModel.InsertIntoReviewed)
            {
                retVal.Add(ClashResultStatus.Reviewed);
            }
            if (ClashTestModel.InsertIntoResolved)
            {
                retVal.Add(ClashResultStatus.Resolved);
            }
            if (ClashTestModel.InsertIntoApproved)
            {
                retVal.Add(ClashResultStatus.Approved);
            }

            return retVal;
        }
    }


}
