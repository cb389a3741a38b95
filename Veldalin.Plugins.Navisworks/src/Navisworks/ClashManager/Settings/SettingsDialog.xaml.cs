/*
 * Persists the plugin settings and hosts the settings window. SettingsDb points the generic BaseDb
 * store at one named table of SettingsModel rows. GetSettingsForActiveModel reads that table,
 * seeds it on first use and returns its first row. SettingsDialog takes its SettingsViewModel from
 * the XAML DataContext and gives it two close callbacks: a plain one, and one that reports success
 * to the caller.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.Database;


namespace Veldalin.Plugins.Navisworks.ClashManager.Settings;

internal class SettingsDb : BaseDb<SettingsModel>
{
    private static readonly string tableName = "FlyPaper_Settings_Table";
    
    public SettingsDb() : base(tableName)
    {
    }
}

/// <summary>
/// Interaction logic for SettingsDialog.xaml
/// </summary>
public partial class SettingsDialog : Window
{
    public SettingsDialog()
    {
        InitializeComponent();
        
        ((SettingsViewModel) this.DataContext).CloseAction = () =>
        {
           Close();
        };

        ((SettingsViewModel) this.DataContext).CloseActionSuccess = () =>
        {
            this.DialogResult = true;
            Close();
        };
    }

    /// <summary>
    /// Passes the event unchanged to the view model held in DataContext.
    /// </summary>
    private void DistillGroupNamingTextBox_SelectionChanged(object sender, RoutedEventArgs e)
    {
        ((SettingsViewModel)this.DataContext).DistillGroupNamingTextBox_SelectionChanged(sender, e);
    }
}

public class SettingsModel
{
    /// <summary>
    /// Defaults for a fresh settings row. HeatMapIncludeApproved stays false and FederatedModelName
    /// stays null, and every collection starts empty rather than null.
    /// </summary>
    public SettingsModel()
    {
        FloorPlanDirection = "North";
        AreaNameConcatenation = "Smallest Containing Area";
        AreaNameConcatenationDelimiter = ">";
        HeatMapIncludeNew = true;
        HeatMapIncludeActive = true;
        HeatMapIncludeReviewed = true;
        HeatMapNumberOfHotSpots = 10;
        DistillGlobalMaximum = 5;
        DistillInsertComment = true;
        ExtractResolvedClashes = false;
        SetNamesToPersist = new List<string>();
        PrependHotSpotNumbers = true;
        HeatMapCreateClashTests = true;
        HeatMapCreateViewpoint = true;
        DistillGroupNaming = "Group {#}";
        HeatMapTestsToInclude = new HashSet<string>();
        IsolateXExpansion = 0.0;
        IsolateYExpansion = 0.0;
        IsolateZExpansion = 0.0;
        OrientOffset = 0.0;
        PropagateClashChanges = true;
        HeatMapAreasToLimit = new HashSet<int>();
    }
    
    public string FederatedModelName { get; set; }
    public string FloorPlanDirection { get; set; }
    public string AreaNameConcatenation { get; set; }
    public string AreaNameConcatenationDelimiter { get; set; }
    public bool HeatMapIncludeNew { get; set; }
    public bool HeatMapIncludeActive { get; set; }
    public bool HeatMapIncludeReviewed { get; set; }
    public bool HeatMapIncludeApproved { get; set; }
    public int HeatMapNumberOfHotSpots { get; set; }
    public int DistillGlobalMaximum { get; set; }
    public bool ExtractResolvedClashes { get; set; }
    public bool DistillInsertComment { get; set; }
    public List<string> SetNamesToPersist { get; set; }
    public bool PrependHotSpotNumbers { get; set; }
    public bool HeatMapCreateClashTests { get; set; }
    public bool HeatMapCreateViewpoint { get; set; }
    public string DistillGroupNaming { get; set; }
    public HashSet<string> HeatMapTestsToInclude { get; set; }
    public double IsolateXExpansion { get; set; }
    public double IsolateYExpansion { get; set; }
    public double IsolateZExpansion { get; set; }
    public double OrientOffset { get; set; }
    public bool PropagateClashChanges { get; set; }
    public HashSet<int> HeatMapAreasToLimit { get; set; }

    public static SettingsModel GetSettingsForActiveModel()
    {
        // Computed before the table is read, but used only when a brand-new default row is built
        // below.
        var modelName = System.IO.Path.
            GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName);
        var settingsDb = new SettingsDb();
        var settingsList = settingsDb.ReadAll(false);
        var navisworksDb = new NavisworksDb();
        // On first use an empty table is seeded from NavisworksDb's settings info when there is
        // any. Otherwise it is seeded from defaults stamped with the active file name. The table
        // is then read again, so the return path is the same either way.
        if (settingsList.Length == 0)
        {
            var settingsInfo = navisworksDb.FetchSettingsModelInfo();
            // If settings were still null, make a new settings model
            if (settingsInfo is null)
            {
                settingsInfo = new SettingsModel();
                settingsInfo.FederatedModelName = modelName;
            }

            var settings = settingsInfo;
            settingsDb.ReplaceAll(new[] { settings });
            settingsList = settingsDb.ReadAll(false);
        }

        // Called on every call to this method, after the seeding above, so any settings fetched
        // from NavisworksDb have already been written to the new table.
        navisworksDb.RemoveOldSettingsTable();
        
        // Only the first row is used; any further rows are ignored.
        var result = settingsList
            .FirstOrDefault();
        
        return result.Value;
    }
}
