using System.Web;

namespace Veldalin.Plugins;

/// <summary>Builds the address of a page of the UI service (VeldalinConfig.UIServiceUrl).</summary>
public sealed class VeldalinUriBuilder
{
    private static string _baseUrl = string.Empty;
    private readonly string _path;
    private readonly List<KeyValuePair<string, string>> _query = new();

    public VeldalinUriBuilder(string path) => _path = path;

    public static void Initialize(string baseUrl) => _baseUrl = baseUrl?.TrimEnd('/') ?? string.Empty;

    /// <summary>Adds the company and project as the query parameters companyId and projectId; missing ids are left out.</summary>
    public VeldalinUriBuilder SetCompanyAndProject(long? companyId, long? projectId)
    {
        AddQueryParameter("companyId", companyId);
        return AddQueryParameter("projectId", projectId);
    }

    /// <summary>Null values are left out.</summary>
    public VeldalinUriBuilder AddQueryParameter(string name, object value)
    {
        if (value is not null)
        {
            _query.Add(new KeyValuePair<string, string>(name, Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture)));
        }
        return this;
    }

    public string Build()
    {
        var query = string.Join("&", _query.Select(x => $"{HttpUtility.UrlEncode(x.Key)}={HttpUtility.UrlEncode(x.Value)}"));
        return _baseUrl + _path + (query.Length > 0 ? "?" + query : string.Empty);
    }

    public override string ToString() => Build();
}
