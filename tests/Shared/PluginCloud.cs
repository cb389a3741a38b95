using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veldalin.Plugins;

namespace Veldalin.Tests;

/// <summary>
/// The cloud as a plug-in reaches it: the API stand-in on the port the plug-in's Development configuration names,
/// signed in through PluginHost.Api, with a company, project and folder of its own to work in.
/// </summary>
public sealed class PluginCloud(long companyId, long projectId, long folderId)
{
    static readonly HttpClient Http = new() { BaseAddress = new Uri("http://127.0.0.1:5000/rest/v1.0/") };

    public long CompanyId => companyId;
    public long ProjectId => projectId;
    public long FolderId => folderId;

    /// <summary>Signs in through the plug-in: its authorize URL, the code the sign-in stand-in grants, then the token.</summary>
    public static async Task SignInAsync()
    {
        using var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });
        var answer = await http.GetAsync(PluginHost.Api.AuthorizeUrl);
        await PluginHost.Api.GetAccessToken(System.Web.HttpUtility.ParseQueryString(answer.Headers.Location.Query)["code"]);
    }

    public static async Task<PluginCloud> SeedAsync()
    {
        await SignInAsync();
        var company = await PostAsync("companies", new { name = "Veldalin Builders" });
        var project = await PostAsync($"projects?company_id={company["id"]}", new { name = "Tower", company });
        var folder = await PostAsync($"folders?project_id={project["id"]}", new { name = "Models" });
        return new PluginCloud((long)company["id"], (long)project["id"], (long)folder["id"]);
    }

    /// <summary>A file of the given content uploaded through the plug-in into the folder, as the cloud describes it.</summary>
    public async Task<CloudDocument> AddFileAsync(string filename, string content)
    {
        var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        File.WriteAllText(path, content);
        var upload = await PluginHost.Api.UploadProjectFile(CompanyId, ProjectId, path, filename, "application/octet-stream");
        var file = await PluginHost.Api.CreateFile(CompanyId, ProjectId, FolderId, filename, upload);
        return await PluginHost.Api.GetCloudDocument(CompanyId, ProjectId, file.Id);
    }

    static async Task<JObject> PostAsync(string path, object body)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, path) { Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json") };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", await PluginHost.Api.GetAccessTokenAsync());
        using var response = await Http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        return JObject.Parse(await response.Content.ReadAsStringAsync());
    }
}
