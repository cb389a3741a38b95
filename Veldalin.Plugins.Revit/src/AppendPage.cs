/*
 * Builds the append page URL from the optional company, project and folder ids, passing each to
 * the URI builder in one fixed chain.
 */
namespace Veldalin.Plugins;

public sealed class AppendPage : BasePage
{
    public long? CompanyId { get; set; }

    public long? FolderId { get; set; }

    public long? ProjectId { get; set; }

    protected override string PagePath => "/append";

    public override string GenerateUrl()
    {
        return new VeldalinUriBuilder(PagePath).SetCompanyAndProject(CompanyId, ProjectId)
                                              .AddQueryParameter("folderId", FolderId)
                                              .Build();
    }
}
