/*
 * Base for page descriptors, each turning its own path and properties into a URL.
 */
namespace Veldalin.Plugins;

public abstract class BasePage
{
    protected abstract string PagePath { get; }

    public abstract string GenerateUrl();
}
