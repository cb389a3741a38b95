/*
 * Holds the JSON contracts for coordination issues and related data, plus the constant catalogs
 * that produce the status, issue type and priority choice lists. Public fields use snake_case
 * names, so Json.NET maps them without attributes, and nullable longs let ids be absent or null.
 * Create payloads reference related records by id, while issue responses nest full objects such as
 * Location, VeldalinAssignee and Trade. Statuses, IssueTypes and Priorities each turn their
 * snake_case constants into display text with their own DisplayNameify and wrap both in the
 * ClashManager classes. LinkedClash pairs a Navisworks clash with an issue, and StickyFields keeps
 * the last values chosen.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


namespace Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin
{
    /// <summary>
    /// Result of a batch create: created issues come back in entities, and rejected ones come back
    /// in errors with their error details attached.
    /// </summary>
    public class CreateIssueResponse
    {
        public VeldalinCoordinationIssue[] entities;
        public VeldalinCoordinationIssueWithError[] errors;
    }
    /// <summary>
    /// Batch create request for one project; every issue to create goes in the updates array.
    /// </summary>
    public class CreateIssuePayload
    {
        public long project_id;
        public VeldalinCoordinationIssueToCreate[] updates;
    }
    /// <summary>
    /// Single-issue update request. The field is typed as the base update class, so one of the
    /// subclasses below, each adding one field to the id, can be placed in it.
    /// </summary>
    public class UpdateIssuePayload
    {
        public long project_id;
        public VeldalinCoordinationIssueUpdate coordination_issue;
    }
    /// <summary>
    /// Issue as the service returns it, with related records nested as objects rather than ids.
    /// </summary>
    public class VeldalinCoordinationIssue
    {
        public long id;
        public string uuid;
        public string title;
        public string description;
        public string status;
        public long? issue_number;
        public string creation_source;
        public string due_date;
        public CoordinationIssueFile coordination_issue_file;
        public long? project_id;
        public long? bim_model_id;
        public int comments_count;
        public string issue_type;
        public string priority;
        public Origin origin;
        public Location location;
        public VeldalinAssignee assignee;
        public Viewpoint[] viewpoints;
        public Trade trade;
    }

    /// <summary>
    /// Update carrying a new origin for the issue named by the inherited id.
    /// </summary>
    public class VeldalinCoordinationIssueOriginUpdate : VeldalinCoordinationIssueUpdate
    {
        public Origin origin;
    }

    public class VeldalinCoordinationIssueStatusUpdate : VeldalinCoordinationIssueUpdate
    {
        public string status;

    }

    public class VeldalinCoordinationIssueTitleUpdate : VeldalinCoordinationIssueUpdate
    {
        public string title;

    }

    /// <summary>
    /// Base of all single-issue updates; id selects the issue to change.
    /// </summary>
    public class VeldalinCoordinationIssueUpdate
    {
        public long id;
    }

    /// <summary>
    /// Issue as sent for creation. Related records are given by nullable ids, so any of them can be
    /// left null, and viewpoints use the create shape without server-side fields.
    /// </summary>
    public class VeldalinCoordinationIssueToCreate
    {
        public string uuid;
        public string title;
        public string description;
        public string status;
        public string creation_source;
        public long? location_id;
        public long? assignee_id;
        public long? coordination_issue_file_id;
        public long? drawing_revision_id;
        public long? bim_model_id;
        public Origin origin;
        public string due_date;
        public string issue_type;
        public string priority;
        public long? trade_id;
        public ViewpointToCreate[] viewpoints;
    }
    /// <summary>
    /// Where an issue came from: origin_type and origin_id identify the source item, and
    /// deep_link_url points back to it.
    /// </summary>
    public class Origin
    {
        public string title;
        public string origin_type;
        public string origin_id;
        public string deep_link_url;
    }
    /// <summary>
    /// Viewpoint to create. camera_data, redlines_data and sections_data are plain strings rather
    /// than nested objects, and the snapshot is referenced by its upload uuid.
    /// </summary>
    public class ViewpointToCreate
    {
        public string camera_data;
        public string name;
        public string redlines_data;
        public string sections_data;
        public string snapshot_upload_uuid;
        public string render_mode;
    }
    /// <summary>
    /// Stored viewpoint: the create fields plus ids, timestamps and the resolved Snapshot.
    /// </summary>
    public class Viewpoint
    {
        public long bim_file_id;
        public string camera_data;
        public string created_at;
        public long id;
        public string name;
        public string redlines_data;
        public string sections_data;
        public string snapshot_upload_uuid;
        public Snapshot snapshot;
        public string updated_at;
        public string render_mode;
    }

    public class Snapshot
    {
        public long id;
        public string content_type;
        public string name;
        public string url;
    }

    /// <summary>
    /// Issue that failed to save. errors is dynamic, so its shape is not fixed by this contract.
    /// </summary>
    public class VeldalinCoordinationIssueWithError : VeldalinCoordinationIssue
    {
        public dynamic errors;
    }
        public class CoordinationIssueFile
    {
        public long id;

        public string name;

        public string uuid;
    }
    public class Location
    {
        public long id;
        public string name;
        public string node_name;
        public long? parent_id;
        public string created_at;
        public string updated_at;
        public string code;
    }
    public class VeldalinAssignee
    {

        public long id;
        public string name;
        public string login;
        public string company_name;
        public string locale;

    }

    public class Trade
    {
        public long id;
        public string name;
        public bool active;
        public string updated_at;
    }

    /// <summary>
    /// Constructing it resolves the Clash dock pane's results tab view model and reads its selected
    /// items.
    /// </summary>
    class CreateIssuesViewModel
    {
        public CreateIssuesViewModel()
        {
            var resultsTabVM = Autodesk.Navisworks.Clash.ClashDockPane.Resolve<Autodesk.Navisworks.Clash.ResultsTabVM>();

            var res = resultsTabVM.SelectedItems;
        }
    }

        /// <summary>
        /// Issue status catalog: the constants are the API values, and IssueStatusesList returns
        /// them in declaration order with display names.
        /// </summary>
        class IssueStatuses
        {

            public static class Statuses

            {
                public const string Blocked = "blocked";
                public const string Closed = "closed";
                public const string Open = "open";
                public const string ReadyForReview = "ready_for_review";
                public const string Unblocked = "unblocked";
                public const string MovedToObservation = "moved_to_observation";

                public static List<ClashManager.Status> IssueStatusesList()

                {
                    return new List<ClashManager.Status>()
                   {

                        new ClashManager.Status(DisplayNameify(Blocked), Blocked),
                        new ClashManager.Status(DisplayNameify(Closed), Closed),
                        new ClashManager.Status(DisplayNameify(Open), Open),
                        new ClashManager.Status(DisplayNameify(ReadyForReview), ReadyForReview),
                        new ClashManager.Status(DisplayNameify(Unblocked), Unblocked),
                        new ClashManager.Status(DisplayNameify(MovedToObservation), MovedToObservation),

                    };

                }

                /// <summary>
                /// Splits on underscores, upper-cases each part's first character and joins the
                /// parts with spaces, so "ready_for_review" becomes "Ready For Review". An empty
                /// name, or an empty part from a doubled or edge underscore, makes v[0] throw, and
                /// null throws on Split.
                /// </summary>
                public static string DisplayNameify(string name)
                {
                    List<string> displayNames = new List<string>();

                    foreach (var v in name.Split('_'))
                    {
                        var smallChange = char.ToUpper(v[0]) + v.Substring(1);
                        displayNames.Add(smallChange);
                    }

                    {
                        return String.Join(" ", displayNames.ToArray());
                    }

                }
            }

    }
    /// <summary>
    /// Issue type catalog. IssueTypesList puts Clash first and then follows declaration order, for
    /// example "building_code" shown as "Building Code".
    /// </summary>
    public static class IssueTypes
    {
        public const string BuildingCode = "building_code";
        public const string Clash = "clash";
        public const string ClientFeedback = "client_feedback";
        public const string Constructability = "constructability";
        public const string Coordination = "coordination";
        public const string DesignReview = "design_review";
        public const string ExistingCondition = "existing_condition";
        public const string Other = "other";
        public const string RequirementChange = "requirement_change";

        public static List<ClashManager.IssueType> IssueTypesList()
        {
            return new List<ClashManager.IssueType>()
            {
                 new ClashManager.IssueType(DisplayNameify(Clash), Clash),
                 new ClashManager.IssueType(DisplayNameify(BuildingCode), BuildingCode),
                 new ClashManager.IssueType(DisplayNameify(ClientFeedback), ClientFeedback),
                 new ClashManager.IssueType(DisplayNameify(Constructability), Constructability),
                 new ClashManager.IssueType(DisplayNameify(Coordination), Coordination),
                 new ClashManager.IssueType(DisplayNameify(DesignReview), DesignReview),
                 new ClashManager.IssueType(DisplayNameify(ExistingCondition), ExistingCondition),
                 new ClashManager.IssueType(DisplayNameify(Other), Other),
                 new ClashManager.IssueType(DisplayNameify(RequirementChange), RequirementChange)
            };

        }

        /// <summary>
        /// Same conversion as Statuses.DisplayNameify, with the same need for non-empty parts
        /// between underscores.
        /// </summary>
        public static string DisplayNameify(string name)
        {
            List<string> displayNames = new List<string>();

            foreach (var v in name.Split('_'))
            {
                var smallChange = char.ToUpper(v[0]) + v.Substring(1);
                displayNames.Add(smallChange);
            }

            {
                return String.Join(" ", displayNames.ToArray());
            }

        }
    }
        /// <summary>
        /// Links one Navisworks clash, identified by its GUID and its test's GUID, to one issue by
        /// uuid, id and optional number. It keeps each side's status, assignment and name next to
        /// each other.
        /// </summary>
        public class LinkedClash
    {
        public int NavisStatus { get; set; }

        public string NavisTestGUID { get; set; }

        public string VeldalinStatus { get; set; }

        public string VeldalinUUID { get; set; }
        public long VeldalinId { get; set; }
        public long? VeldalinNumber { get; set; }

        public string NavisGUID { get; set; }

        public string NavisAssignment { get; set; }

        public string VeldalinAssignment { get; set; }

        public string VeldalinName { get; set; }
        public string NavisName { get; set; }
    }
    /// <summary>
    /// Priority catalog; PriorityList keeps the order Low, Medium, High, Critical.
    /// </summary>
    public static class Priorities
    {
        public const string Low = "low";
        public const string Medium = "medium";
        public const string High = "high";
        public const string Critical = "critical";

        public static List<ClashManager.Priority> PriorityList()
        {
            return new List<ClashManager.Priority>()
            {
                new ClashManager.Priority(DisplayNameify(Low), Low),
                new ClashManager.Priority(DisplayNameify(Medium), Medium),
                new ClashManager.Priority(DisplayNameify(High), High),
                new ClashManager.Priority(DisplayNameify(Critical), Critical)

            };

        }

        /// <summary>
        /// Same underscore-to-title conversion as the other catalogs; single-word values such as
        /// "low" simply become "Low".
        /// </summary>
        public static string DisplayNameify(string name)
        {
            List<string> displayNames = new List<string>();

            foreach (var v in name.Split('_'))
            {
                var smallChange = char.ToUpper(v[0]) + v.Substring(1);
                displayNames.Add(smallChange);
            }

            {
                return String.Join(" ", displayNames.ToArray());
            }

        }
    }

    /// <summary>
    /// Token request body whose field names follow the OAuth 2.0 token endpoint parameters;
    /// grant_type decides whether code or refresh_token is used.
    /// </summary>
    class VeldalinCodeExchange
    {
        public string grant_type;
        public string client_id;
        public string client_secret;
        public string code;
        public string redirect_uri;
        public string refresh_token;

    }
    /// <summary>
    /// Requested content type and file name for a file upload.
    /// </summary>
    class VeldalinFileUpload
    {
        public string response_content_type;
        public string response_filename;

    }
    /// <summary>
    /// Location with the same members as Location, exposed as properties.
    /// </summary>
    public class VeldalinLocationResponse
    {


        public long id { get; set; }
        public string name { get; set; }
        public string node_name { get; set; }
        public long? parent_id { get; set; }
        public string created_at { get; set; }
        public string updated_at { get; set; }
        public string code { get; set; }
    }
    /// <summary>
    /// Upload target returned for a project: a uuid, a url and a string-to-string map of extra
    /// fields.
    /// </summary>
    public class ProjectUploadResponse
    {

        public string uuid;
        public string url;
        public Dictionary<string, string> fields;
    }
    /// <summary>
    /// Last values chosen for new issues, kept so they can be offered again. Both append flags
    /// start false, and LastDueDate may be null.
    /// </summary>
    class StickyFields
    {

        public VeldalinLocationResponse LastLocation { get; set; }
        public ClashManager.Assignee LastAssignee { get; set; }
        public ClashManager.IssueType LastType { get; set; }
        public DateTime? LastDueDate { get; set; }
        public ClashManager.Priority LastPriority { get; set; }
        public TradesResponse LastTrade { get; set; }

        public string Description { get; set; }

        public bool AppendClashComments { get; set; } = false;

        public bool AppendClashRedlineText { get; set; } = false;
    }
    /// <summary>
    /// Trade with the same members as Trade, exposed as properties.
    /// </summary>
    public class TradesResponse
    {

       
        public long id { get; set; }
        public string name { get; set; }
        public bool active { get; set; }
        public string updated_at { get; set; }
    }
}
