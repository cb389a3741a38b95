/*
 * Builds the file-info page URL, which takes no parameters beyond its path.
 */
namespace Veldalin.Plugins;

public sealed class FileInfoPage : BasePage
{
    protected override string PagePath => "/file-info";

    public override string GenerateUrl()
    {
        return new VeldalinUriBuilder(PagePath).Build();
    }
}
