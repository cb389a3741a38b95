/*
 * Builds the grids page URL from the optional company and project ids, with no other query
 * parameters.
 */
namespace Veldalin.Plugins;

public sealed class GridsPage : BasePage
{
    public long? CompanyId { get; set; }

    public long? ProjectId { get; set; }

    protected override string PagePath => "/grids";

    public override string GenerateUrl()
    {
        return new VeldalinUriBuilder(PagePath).SetCompanyAndProject(CompanyId, ProjectId)
                                              .Build();
    }
}
