/*
 * Gathers clash results into a copy of a clash result group while the source group is kept as it
 * was. Each added working copy goes into ClashResults, its test name goes into ClashTestsInvolved,
 * and its ClashResult is added to the copied group's children.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Newtonsoft.Json;
using System.Collections;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public class ClashGroupWorkingCopy
    {
        public readonly ClashResultGroup OriginalGroup;

        public ClashGroupWorkingCopy(ClashResultGroup clashGroup)
        {
            var guid = clashGroup.Guid;
            // ClashGroup is built with CreateCopy, and AddClashResult adds children only to it,
            // never to OriginalGroup.
            ClashGroup = (ClashResultGroup)clashGroup.CreateCopy();
            guid = ClashGroup.Guid;
            OriginalGroup = clashGroup;
            ClashResults = new List<ClashResultWorkingCopy>();
            ClashTestsInvolved = new HashSet<string>();
        }

        public ClashResultGroup ClashGroup { get; private set; }

        public List<ClashResultWorkingCopy> ClashResults { get; private set; }

        /// <summary>
        /// Being a HashSet, a test name shared by several results is recorded once.
        /// </summary>
        public HashSet<string> ClashTestsInvolved { get; private set; }

        public void AddClashResult(ClashResultWorkingCopy clash)
        {
            ClashResults.Add(clash);
            ClashManagerUtils.AddIfNotNull(this.ClashTestsInvolved, clash.ClashTestName);
            ClashGroup.Children.Add(clash.ClashResult);
        }

        public void AddClashResultRange(IEnumerable<ClashResultWorkingCopy> clashes)
        {
            foreach (var clash in clashes)
                this.AddClashResult(clash);
        }
    }
}
