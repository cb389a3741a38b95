/*
 * Web pages the plug-in opens, each building its URL with VeldalinUriBuilder from its own path,
 * its optional company and project ids and any extra query values.
 */
namespace Veldalin.Plugins;

public sealed class OpenPage : BasePage
{
    public long? CompanyId { get; set; }
    public long? FolderId { get; set; }
    public long? ProjectId { get; set; }

    protected override string PagePath => "/open";

    /// <summary>
    /// Company and project go through SetCompanyAndProject, and the folder goes in as the folderId
    /// query parameter.
    /// </summary>
    public override string GenerateUrl() => new VeldalinUriBuilder(PagePath)
        .SetCompanyAndProject(CompanyId, ProjectId)
        .AddQueryParameter("folderId", FolderId)
        .Build();
}

public sealed class SavePage : BasePage
{
    public long? CompanyId { get; set; }
    public long? FolderId { get; set; }
    public long? ProjectId { get; set; }
    public string Filename { get; set; }
    public string ErrorType { get; set; }

    protected override string PagePath => "/save";

    /// <summary>
    /// Adds filename and errorType as query parameters after folderId, in that order.
    /// </summary>
    public override string GenerateUrl() => new VeldalinUriBuilder(PagePath)
        .SetCompanyAndProject(CompanyId, ProjectId)
        .AddQueryParameter("folderId", FolderId)
        .AddQueryParameter("filename", Filename)
        .AddQueryParameter("errorType", ErrorType)
        .Build();
}

public sealed class IssuesPage : BasePage
{
    public long? CompanyId { get; set; }
    public long? ProjectId { get; set; }

    protected override string PagePath => "/issues";

    /// <summary>
    /// Issues and locations take only company and project, with no folder.
    /// </summary>
    public override string GenerateUrl() => new VeldalinUriBuilder(PagePath).SetCompanyAndProject(CompanyId, ProjectId).Build();
}

public sealed class LocationsPage : BasePage
{
    public long? CompanyId { get; set; }
    public long? ProjectId { get; set; }

    protected override string PagePath => "/locations";

    public override string GenerateUrl() => new VeldalinUriBuilder(PagePath).SetCompanyAndProject(CompanyId, ProjectId).Build();
}

public sealed class InsightsPage : BasePage
{
    protected override string PagePath => "/insights";

    /// <summary>
    /// Passes no ids or query parameters to the builder.
    /// </summary>
    public override string GenerateUrl() => new VeldalinUriBuilder(PagePath).Build();
}
