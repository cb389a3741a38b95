using Xunit;

namespace Veldalin.Plugins.Navisworks.Tests;

[Collection("navisworks")]
public class SignInTests(NavisworksFixture navisworks)
{
    [Fact]
    public async Task SignInThroughApiManager()
    {
        await navisworks.SignInAsync();

        Assert.True(await PluginHost.Api.IsAuthenticated());
        Assert.Equal("YOUR_CLIENT_ID", (await PluginHost.Api.GetCurrentUser()).Login);
    }
}
