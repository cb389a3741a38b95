/*
 * Builds one coordination issue per clash in ClashList from the option values shared by every
 * clash, then records a LinkedClash row for each issue the server accepted. CreateCommand drives
 * the run: CreateIssues walks the clashes in order, ToIssueAsync fills each issue and takes its
 * camera and uploaded snapshot from whatever view is current at that moment, and the dialog is
 * closed through Close. ClashList must be set before the command can run. The static
 * LinkedClashesChanged event tells listeners after at least one link was stored.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Connections;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Veldalin.Plugins.Navisworks.ClashManager.ClashManager.IssueOptions
{
    /// <summary>
    /// The options of the coordination issues made from the selected clashes: one issue per clash, each linked back to
    /// its clash in the document's linked-clash table.
    /// </summary>
    internal class IssueOptionsViewModel : INotifyPropertyChanged
    {
        private string issueName;
        private ICommand createCommand;

        /// <summary>Raised after issues were created and linked to clashes.</summary>
        public static event EventHandler LinkedClashesChanged = delegate { };

        /// <summary>
        /// Only IssueName raises this, so setting any other option from code does not refresh bound
        /// controls.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Set by the dialog: closes it with the given result.</summary>
        public Action<bool> Close { get; set; }

        /// <summary>
        /// CreateIssues enumerates this without a null check; the command stays disabled while it
        /// is null or empty.
        /// </summary>
        public List<SavedItem> ClashList { get; set; }
        /// <summary>
        /// Optional: when null, the issue origin's title and each link's NavisTestGUID are null.
        /// </summary>
        public ClashTest ClashTest { get; set; }

        public List<IssueType> PossibleIssueTypes { get; set; }
        public List<Priority> PossiblePriorities { get; set; }
        public List<Assignee> PossibleAssignees { get; set; }
        public List<VeldalinLocationResponse> PossibleLocations { get; set; }
        public List<TradesResponse> PossibleTrades { get; set; }

        /// <summary>"Multiple" names each issue after its clash.</summary>
        public string IssueName
        {
            get => issueName;
            set { issueName = value; OnPropertyChanged(); }
        }

        public VeldalinLocationResponse Location { get; set; }
        public TradesResponse Trade { get; set; }
        public Assignee Assignee { get; set; }
        public IssueType IssueType { get; set; }
        public DateTime? DueDate { get; set; }
        public Priority Priority { get; set; }
        public string Description { get; set; }
        public bool AppendClashComments { get; set; }
        public bool AppendClashRedlineText { get; set; }
        public ConfigurableFieldSetResponse FieldSet { get; set; }

        /// <summary>
        /// Example: with 5 clashes and 3 created, the warning reads "2 of 5 issues could not be
        /// created." and the dialog closes with true; with none created it closes with false.
        /// </summary>
        public ICommand CreateCommand => createCommand ??= new RelayCommand(async _ =>
        {
            var created = await CreateIssues();
            if (created < ClashList.Count)
            {
                MessageBox.Show($"{ClashList.Count - created} of {ClashList.Count} issues could not be created.", "Create Issue", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            Close?.Invoke(created > 0);
        }, _ => ClashList?.Count > 0 && !string.IsNullOrWhiteSpace(IssueName));

        /// <summary>
        /// The issue for one clash, with the current view (the clash's, once selected in Clash Detective) as viewpoint: its
        /// camera and its image.
        /// </summary>
        internal async Task<VeldalinCoordinationIssueToCreate> ToIssueAsync(SavedItem clash)
        {
            // A null Description becomes empty, and each clash comment goes on its own line. Trim
            // later removes the leading newline left when Description was empty.
            var description = Description ?? string.Empty;
            if (AppendClashComments && clash.Comments.Count > 0)
            {
                description += Environment.NewLine + string.Join(Environment.NewLine, clash.Comments.Select(c => c.Body));
            }

            // Read once per clash, before the snapshot upload awaits, so camera_data reflects the
            // view at this moment.
            var viewpoint = Autodesk.Navisworks.Api.Application.ActiveDocument.CurrentViewpoint.Value;

            // "Multiple" gives each issue its clash's display name cut by LimitStringToLength to
            // 80; any other text is used as-is for every issue. Unselected options stay null, and
            // DueDate is sent as yyyy-MM-dd.
            return new VeldalinCoordinationIssueToCreate
            {
                uuid = Guid.NewGuid().ToString(),
                title = IssueName == "Multiple" ? ClashManagerUtils.LimitStringToLength(clash.DisplayName, 80) : IssueName,
                description = description.Trim(),
                status = IssueStatuses.Statuses.Open,
                creation_source = "navisworks",
                location_id = Location?.id,
                assignee_id = Assignee?.Id,
                bim_model_id = PluginHost.CurrentModelBIMFileId,
                trade_id = Trade?.id,
                due_date = DueDate?.ToString("yyyy-MM-dd"),
                issue_type = IssueType?.Value,
                priority = Priority?.Value,
                origin = new Origin { title = ClashTest?.DisplayName, origin_type = "navisworks_clash", origin_id = clash.Guid.ToString() },
                viewpoints = new[]
                {
                    new ViewpointToCreate
                    {
                        name = clash.DisplayName,
                        camera_data = CameraConverter.ToBcfCamera(viewpoint.GetCamera()),
                        snapshot_upload_uuid = await UploadSnapshotAsync(),
                    },
                },
            };
        }

        /// <summary>The current view with its overlays, uploaded to the project as a PNG; null when the upload failed.</summary>
        private static async Task<string> UploadSnapshotAsync()
        {
            // A fresh GUID name keeps concurrent snapshots apart. The finally block deletes the
            // file whether the upload returns or throws, and File.Delete does nothing when image
            // generation failed before the file existed.
            var path = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid()}.png");
            try
            {
                using (var image = NavisApiNormalizer.GenerateImageWithOverlay())
                {
                    image.Save(path, ImageFormat.Png);
                }

                return await PluginHost.Api.UploadProjectFile(PluginHost.CurrentModelCompany, PluginHost.CurrentModelProject, path, "snapshot.png", "image/png");
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>Creates the issues and links each to its clash; clashes whose issue failed stay unlinked. Gives how many were made.</summary>
        internal async Task<int> CreateIssues()
        {
            // Links for this run are written through one LinkedClashDb, one row per created issue.
            var linkedClashDb = new LinkedClashDb();
            var created = 0;

            foreach (var clash in ClashList)
            {
                // Issues are created one at a time in ClashList order. An exception from the
                // snapshot or the request ends the loop, so earlier issues stay created and linked
                // and the event is not raised.
                var issue = await VeldalinUtils.Instance.CreateIssueAsync(await ToIssueAsync(clash));
                if (issue == null)
                {
                    continue;
                }

                // For a clash that is not an IClashResult, the status stored is New and the
                // Navisworks assignment is null.
                linkedClashDb.CreateMany(new[]
                {
                    new LinkedClash
                    {
                        NavisGUID = clash.Guid.ToString(),
                        NavisTestGUID = ClashTest?.Guid.ToString(),
                        NavisStatus = (int)((clash as IClashResult)?.Status ?? ClashResultStatus.New),
                        NavisName = clash.DisplayName,
                        NavisAssignment = (clash as IClashResult)?.AssignedTo,
                        VeldalinId = issue.id,
                        VeldalinUUID = issue.uuid,
                        VeldalinNumber = issue.issue_number,
                        VeldalinStatus = issue.status,
                        VeldalinName = issue.title,
                        VeldalinAssignment = issue.assignee?.name,
                    }
                });
                created++;
            }

            // Raised only when something was linked, with a null sender because the event is
            // static.
            if (created > 0)
            {
                LinkedClashesChanged.Invoke(null, EventArgs.Empty);
            }

            return created;
        }

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
