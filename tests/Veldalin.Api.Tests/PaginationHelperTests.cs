/*
 * Checks that PaginationHelper.GetAllItems, when no total record count comes back, stops asking
 * for pages at the first short or empty one, and counts both the requests made and the items
 * returned.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Api.Wrappers;
using Xunit;

namespace Veldalin.Api.Tests;

public class PaginationHelperTests
{
    /// <summary>
    /// In the first case page 2 holds 3 items, fewer than Per-Page 1000, so there are 2 requests
    /// and 1003 items. In the second, page 3 is empty, so there are 3 requests and 10 items.
    /// </summary>
    [Theory]
    [InlineData(0, 1000, new[] { 1000, 3, 1000 }, 2)] // no Total: a page shorter than Per-Page
    [InlineData(0, 0, new[] { 5, 5, 0, 5 }, 3)]       // neither header: an empty page
    public async Task GetAllItems_WithoutTotal_StopsAtShortOrEmptyPage(int total, int perPage, int[] pages, int expectedPages)
    {
        var requested = 0;
        var items = await PaginationHelper.GetAllItems(page =>
        {
            requested++;
            return Task.FromResult<IVeldalinResponse<IList<int>>>(new VeldalinResponse<IList<int>>
            {
                ResponseObject = Enumerable.Repeat(page, pages[page - 1]).ToList(),
                TotalRecords = total,
                PageSize = perPage,
            });
        });

        Assert.Equal(expectedPages, requested);
        Assert.Equal(pages.Take(expectedPages).Sum(), items.Count);
    }
}
