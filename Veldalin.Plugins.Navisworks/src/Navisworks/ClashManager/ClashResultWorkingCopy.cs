/*
 * Wraps a Navisworks clash result in a separate copy and keeps the source result, the root models
 * of both clashing items and, optionally, the owning test's display name. Equality and hashing use
 * only the source result, so two wrappers of the same clash count as one in sets or dictionaries.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using System;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
    public class ClashResultWorkingCopy : IEquatable<ClashResultWorkingCopy>
    {
        public readonly ClashResult OriginalClashResult;

        public ClashResultWorkingCopy(ClashResult result, ClashTest test = null)
        {
            // Changes go to this copy, leaving the result passed in as the reference for equality.
            ClashResult = (ClashResult)result.CreateUniqueCopy();

            Item1RootModel = ClashManagerUtils.GetRootModel(result.Item1);
            Item2RootModel = ClashManagerUtils.GetRootModel(result.Item2);

            // Without a test, ClashTestName stays null.
            if (test != null) ClashTestName = test.DisplayName;

            OriginalClashResult = result;
        }

        public ClashResult ClashResult { get; private set; }

        public Model Item2RootModel { get; private set; }

        public Model Item1RootModel { get; private set; }

        public string ClashTestName { get; private set; }

        public bool Equals(ClashResultWorkingCopy other)
        {
            return other != null && OriginalClashResult.Equals(other.OriginalClashResult);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as ClashResultWorkingCopy);
        }

        public override int GetHashCode()
        {
            return OriginalClashResult.GetHashCode();
        }

        public bool SharesAtLeastOneModelItem(ClashResult other)
        {
            // Compares each of this copy's two items with both items of the other result, so a
            // match counts even when the items sit in swapped slots.
            return ClashResult.Item1 == other.Item1 || ClashResult.Item2 == other.Item1 || ClashResult.Item1 == other.Item2 || ClashResult.Item2 == other.Item2;
        }
    }
}
