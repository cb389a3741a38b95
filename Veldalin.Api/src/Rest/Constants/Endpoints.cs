/*
 * Builds relative REST paths by joining segments with "/", and names the fixed endpoint segments
 * that ApiConfig and the jobs resolve against a base URI. Segments are inserted exactly as given,
 * without escaping, so any "/" or "?" inside one is passed through into the path.
 */
namespace Veldalin.Api.Rest.Constants
{
    public static class Endpoints
    {
        /// <summary>
        /// For example, MemberRelativePath("projects", 42) gives "projects/42", and the
        /// three-argument form with "download" gives "projects/42/download".
        /// </summary>
        public static string MemberRelativePath(string endPoint, long id)
        {
            return $"{endPoint}/{id}";
        }

        public static string MemberRelativePath(string endPoint, long id, string action)
        {
            return $"{endPoint}/{id}/{action}";
        }

        /// <summary>
        /// The argument order differs from MemberRelativePath because the project id comes first:
        /// ProjectsRelativePath(7, Folders) gives "projects/7/folders".
        /// </summary>
        public static string ProjectsRelativePath(long projectid, string endPoint)
        {
            var vr = $"projects/{projectid}/{endPoint}";
            return vr;
        }

        public static readonly string AnalyticEvents = "analytic_events";
        public static readonly string Companies = "companies";
        public static readonly string Projects = "projects";
        public static readonly string PermissionsSettings = "settings/permissions";
        public static readonly string Folders = "folders";
        public static readonly string DocumentSearch = "document_search";
        public static readonly string Emails = "communications";
        public static readonly string Images = "images";
        public static readonly string ImageCategories = "image_categories";
        public static readonly string Files = "files";
        public static readonly string FileVersions = "file_versions";
        public static readonly string FileDownloadRecords = "file_download_records";
        public static readonly string Me = "me";

        public static readonly string ScheduleType = "schedule_type";
        public static readonly string ScheduleIntegration = "schedule_integration";
        public static readonly string SelfAndAncestors = "self_and_ancestors";
        public static readonly string CompanyConfiguration = "company_configuration";
        public static readonly string Uploads = "uploads";

        /// <summary>
        /// Evaluates to "schedule_integration/download". Static readonly fields initialize in
        /// textual order, so ScheduleIntegration is already set when this line runs.
        /// </summary>
        public static readonly string DownloadScheduleFile = $"{ScheduleIntegration}/{"download"}";
    }
}
