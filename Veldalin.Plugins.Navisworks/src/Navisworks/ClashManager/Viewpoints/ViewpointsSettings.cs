/*
 * Plain data for the Viewpoints dialog: ViewpointsSettings holds the grouping and filter choices,
 * with defaults that apply when no stored value overrides them, DistillWindowSettings keeps a
 * window size, and ClashTestViewModel wraps one Navisworks clash test together with its distill
 * settings and a selection flag for the test list.
 */
using Autodesk.Navisworks.Api.Clash;
using CommunityToolkit.Mvvm.ComponentModel;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;

namespace Veldalin.Plugins.Navisworks.ClashManager.Viewpoints
{
    /// <summary>The Viewpoints dialog's choices, stored as JSON in the document's "Viewpoints" table.</summary>
    public class ViewpointsSettings
    {
        public string GroupBy { get; set; } = "Test";
        public string ThenBy { get; set; } = "None";
        /// <summary>
        /// By default the status filters take new, active and reviewed clashes and leave out
        /// approved and resolved ones.
        /// </summary>
        public bool IncludeNew { get; set; } = true;
        public bool IncludeActive { get; set; } = true;
        public bool IncludeReviewed { get; set; } = true;
        public bool IncludeApproved { get; set; }
        public bool IncludeResolved { get; set; }
        public bool IncludeIsolateViewpoints { get; set; }
        public bool IncludeOrientViewpoints { get; set; }
        public bool IncludeTimestampFolder { get; set; } = true;
        public bool HighlightItems { get; set; } = true;
    }

    /// <summary>The Distill/Viewpoints window size, kept in DistillWindowSettings.xml.</summary>
    public class DistillWindowSettings
    {
        public double Width { get; set; } = 900;
        public double Height { get; set; } = 600;
    }

    /// <summary>A clash test row of the Viewpoints dialog.</summary>
    public partial class ClashTestViewModel : ObservableObject
    {
        /// <summary>
        /// The CommunityToolkit.Mvvm source generator makes a public IsSelected property from this
        /// field that raises PropertyChanged, which is why the class is partial.
        /// </summary>
        [ObservableProperty]
        private bool _isSelected;

        public ClashTestViewModel(ClashTest clashTest, DistillSettings.ClashTestSettings settings)
        {
            NavisClashTest = clashTest;
            Settings = settings;
        }

        public ClashTest NavisClashTest { get; }
        public DistillSettings.ClashTestSettings Settings { get; }
        /// <summary>
        /// Read from the clash test on each access rather than stored.
        /// </summary>
        public string DisplayName => NavisClashTest.DisplayName;
    }
}
