/*
 * Wraps REST calls to the service behind one shared instance. Public methods build a path from the
 * current model's company or project and pass it to GetListAsync for paged lists or to SendAsync
 * for posts and patches. Both go through CreateRequestAsync, which adds authentication and the
 * company header, and then ExecuteAsync, which checks the status and decodes the JSON. Assignees,
 * locations and active trades are kept in fields until the project changes or a caller asks to
 * refresh; ResetCacheOnProjectChange runs first in each of those getters. Sticky fields are kept
 * in a JSON file on disk instead of on the service.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Config;
using Veldalin.Api.Extensions;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using Veldalin.Plugins.Navisworks.ClashManager.Connections.Veldalin;

namespace Veldalin.Plugins.Navisworks.ClashManager.Connections
{
    /// <summary>
    /// The Clash Manager's calls to the Veldalin REST API that the SDK has no manager for (BIM files, coordination issues,
    /// their assignees, locations, trades and field sets), made for the linked model's company and project
    /// (<see cref="PluginHost.CurrentModelCompany"/>, <see cref="PluginHost.CurrentModelProject"/>). A failed call is
    /// logged and gives null.
    /// </summary>
    internal class VeldalinUtils
    {
        /// <summary>
        /// Items asked for per page; in GetListAsync a page shorter than this ends the paging.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// One service object, built with the instance, sends every request.
        /// </summary>
        private readonly IVeldalinService _service = new VeldalinService(new VeldalinRequestHandler(new HttpRequestExceptionHandler()));

        /// <summary>
        /// Null means not fetched yet, cleared by ResetCacheOnProjectChange, or the last fetch
        /// failed.
        /// </summary>
        private VeldalinCoordinationAssigneeResponse[] _assignees;
        private VeldalinLocationResponse[] _locations;
        private TradesResponse[] _trades;
        /// <summary>
        /// The project the three caches were filled for; it starts at 0, so the first call with a
        /// nonzero project resets them (they are still null then).
        /// </summary>
        private long _cachedProject;

        public static VeldalinUtils Instance { get; } = new VeldalinUtils();

        private static string StickyFieldsPath => Path.Combine(PluginHost.SherlockCommonAppData, "StickyFields.json");

        /// <summary>The BIM file the active document is linked to, found by the document's source GUID.</summary>
        public Task<VeldalinBIMFilesResponse> GetLinkedVeldalinModelAsync()
        {
            // No file name is passed, so only the GUID lookup runs.
            return GetLinkedVeldalinModelAsync(Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid, null);
        }

        /// <summary>The BIM file with the document's source GUID; failing that, the one with the file name.</summary>
        public async Task<VeldalinBIMFilesResponse> GetLinkedVeldalinModelAsync(Guid sourceGuid, string fileName)
        {
            // An empty GUID gives null without any request.
            if (sourceGuid == Guid.Empty)
            {
                return null;
            }

            // The list is asked for filtered by uuid, and each result is still compared
            // case-insensitively with the GUID text, so a list that holds other files cannot give
            // a wrong match.
            var byGuid = await GetListAsync<VeldalinBIMFilesResponse>("bim_files", ("uuid", sourceGuid.ToString()));
            var model = byGuid?.FirstOrDefault(x => string.Equals(x.uuid, sourceGuid.ToString(), StringComparison.OrdinalIgnoreCase));

            // The name lookup runs only when the GUID gave nothing (a failed request also gives
            // null) and a name was given; this match is exact and case-sensitive.
            if (model == null && !string.IsNullOrEmpty(fileName))
            {
                var byName = await GetListAsync<VeldalinBIMFilesResponse>("bim_files", ("name", fileName));
                model = byName?.FirstOrDefault(x => x.name == fileName);
            }

            return model;
        }

        public async Task<VeldalinCoordinationAssigneeResponse[]> GetAssigneesAsync(bool refresh)
        {
            // If the current project is not the one the caches were filled for, all three are
            // cleared first, so a switch of model never returns the previous project's list.
            ResetCacheOnProjectChange();

            // A failed fetch leaves the field null, so the next call tries again even without
            // refresh.
            if (_assignees == null || refresh)
            {
                _assignees = await GetListAsync<VeldalinCoordinationAssigneeResponse>($"projects/{PluginHost.CurrentModelProject}/coordination_issues/potential_assignees");
            }

            return _assignees;
        }

        public async Task<VeldalinLocationResponse[]> GetLocationsAsync(bool refresh)
        {
            ResetCacheOnProjectChange();

            if (_locations == null || refresh)
            {
                _locations = await GetListAsync<VeldalinLocationResponse>($"projects/{PluginHost.CurrentModelProject}/locations");
            }

            return _locations;
        }

        public async Task<TradesResponse[]> GetActiveTradesAsync(bool refresh)
        {
            ResetCacheOnProjectChange();

            if (_trades == null || refresh)
            {
                // Inactive trades are dropped before caching, so the cache holds only active ones;
                // a failed request stays null through the ?. operator.
                _trades = (await GetListAsync<TradesResponse>($"companies/{PluginHost.CurrentModelCompany}/trades"))?.Where(x => x.active).ToArray();
            }

            return _trades;
        }

        /// <summary>The project's field set for coordination issues (which fields are shown and required).</summary>
        public async Task<ConfigurableFieldSetResponse> GetConfigurableFieldSetsAsync()
        {
            var sets = await GetListAsync<ConfigurableFieldSetResponse>($"projects/{PluginHost.CurrentModelProject}/configurable_field_sets", ("class_name", "CoordinationIssue"));
            // Only the first set of the list is used; null when the list is empty or the request
            // failed.
            return sets?.FirstOrDefault();
        }

        public Task<VeldalinCoordinationIssue[]> GetIssuesAsync()
        {
            return GetListAsync<VeldalinCoordinationIssue>($"projects/{PluginHost.CurrentModelProject}/coordination_issues");
        }

        public Task<VeldalinCoordinationIssue> CreateIssueAsync(VeldalinCoordinationIssueToCreate issue)
        {
            // Null properties of the new issue are left out of the body.
            return SendAsync<VeldalinCoordinationIssue>(RequestMethod.Post, $"projects/{PluginHost.CurrentModelProject}/coordination_issues", issue, false);
        }

        /// <summary>
        /// Sends the fields of the update to the issue. With <paramref name="includeNulls"/> null fields are sent too, which
        /// clears them on the service (an update with origin = null unlinks the issue from its clash).
        /// </summary>
        public Task<VeldalinCoordinationIssue> UpdateIssueAsync(VeldalinCoordinationIssueUpdate update, bool includeNulls)
        {
            // The id goes into the path, so it must be set on the update; without includeNulls,
            // unset fields are left out and keep their values on the service.
            return SendAsync<VeldalinCoordinationIssue>(RequestMethod.Patch, $"projects/{PluginHost.CurrentModelProject}/coordination_issues/{update.id}", update, includeNulls);
        }

        /// <summary>The issue options chosen last time; empty ones before the first save.</summary>
        public StickyFields GetStickyFields()
        {
            // A read or parse failure is only logged as a warning, and the caller then gets empty
            // fields, the same as when the file is missing or holds JSON null.
            try
            {
                if (File.Exists(StickyFieldsPath))
                {
                    return JsonConvert.DeserializeObject<StickyFields>(File.ReadAllText(StickyFieldsPath)) ?? new StickyFields();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex);
            }

            return new StickyFields();
        }

        public void SaveStickyFields(StickyFields stickyFields)
        {
            try
            {
                // The folder is created first so that the first save works; write failures are
                // logged, not thrown.
                Directory.CreateDirectory(PluginHost.SherlockCommonAppData);
                File.WriteAllText(StickyFieldsPath, JsonConvert.SerializeObject(stickyFields));
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex);
            }
        }

        private void ResetCacheOnProjectChange()
        {
            if (_cachedProject != PluginHost.CurrentModelProject)
            {
                _cachedProject = PluginHost.CurrentModelProject;
                _assignees = null;
                _locations = null;
                _trades = null;
            }
        }

        /// <summary>Every page of a list.</summary>
        private async Task<T[]> GetListAsync<T>(string path, params (string Name, string Value)[] parameters)
        {
            var all = new List<T>();

            // Pages start at 1 and the loop ends only by a return. For example, 230 items come as
            // pages of 100, 100 and 30, and the 30 ends it; exactly 200 items need a third, empty
            // page to end.
            for (var page = 1; ; page++)
            {
                // Each page gets a new request, with the token fetched again and the parameters
                // added afresh.
                var request = await CreateRequestAsync(RequestMethod.Get, path);
                foreach (var (name, value) in parameters)
                {
                    request.Param(name, value);
                }

                request.Param("page", page).Param("per_page", PageSize);

                var items = await ExecuteAsync<T[]>(request);
                // A failed page discards the pages already fetched, so the caller gets null and
                // never a partial list.
                if (items == null)
                {
                    return null;
                }

                all.AddRange(items);
                if (items.Length < PageSize)
                {
                    return all.ToArray();
                }
            }
        }

        private async Task<T> SendAsync<T>(RequestMethod method, string path, object body, bool includeNulls)
        {
            var request = await CreateRequestAsync(method, path);
            // includeNulls decides whether null properties appear in the JSON body.
            request.Payload = JsonConvert.SerializeObject(body, new JsonSerializerSettings { NullValueHandling = includeNulls ? NullValueHandling.Include : NullValueHandling.Ignore });
            return await ExecuteAsync<T>(request);
        }

        private async Task<VeldalinRequest> CreateRequestAsync(RequestMethod method, string path)
        {
            // The path is relative to the API host at REST version 1.0; both methods send JSON.
            var request = new VeldalinRequest(new Uri(PluginHost.Api.ApiHost), RestVersion.V1_0, path) { Method = method, ContentType = "application/json" };
            // The token is fetched for each request; without one, the request goes out with no
            // Authorization header.
            var accessToken = await PluginHost.Api.GetAccessTokenAsync();

            if (!string.IsNullOrEmpty(accessToken))
            {
                request.AccessToken = accessToken;
                request.Header("Authorization", "Bearer " + accessToken);
            }

            // The company header is added only for a positive company id.
            if (PluginHost.CurrentModelCompany > 0)
            {
                request.Header("Veldalin-Company-Id", $"{PluginHost.CurrentModelCompany}");
            }

            return request;
        }

        private async Task<T> ExecuteAsync<T>(IVeldalinRequest request)
        {
            try
            {
                // A non-success status and an exception both end as default, which is null for the
                // types used here. The first logs a warning with method, path and status, the
                // second logs an error.
                IVeldalinResponse response = await _service.ToResponseAsync(request);
                if (!response.IsSuccessful)
                {
                    PluginHost.Log.Warn($"{request.Method} {request.Uri.AbsolutePath} failed: {response.StatusCode}");
                    return default;
                }

                // A deserialization failure also lands in the catch.
                return JsonConvert.DeserializeObject<T>(response.ContentString);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
                return default;
            }
        }
    }
}
