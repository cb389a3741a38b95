/*
 * Holds the result of distilling a clash test. It keeps working-copy lists of clash groups,
 * individual clashes and immutable clashes, plus the test's two clash selections. The constructor
 * starts each list empty, and both selections stay null until assigned.
 */
using System.Collections.Generic;
using System.Windows;
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    public class Distillate
    {
        public Distillate()
        {
            ClashGroups = new List<ClashGroupWorkingCopy>();
            IndividualClashes = new List<ClashResultWorkingCopy>();
            ImmutableClashes = new List<ClashResultWorkingCopy>();
        }

        public List<ClashGroupWorkingCopy> ClashGroups { get; set; }

        public List<ClashResultWorkingCopy> IndividualClashes { get; set; }

        public List<ClashResultWorkingCopy> ImmutableClashes { get; set; }

        public ClashSelection SelectionA { get; set; }

        public ClashSelection SelectionB { get; set; }
    }
}
