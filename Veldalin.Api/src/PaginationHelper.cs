using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api
{
    /// <summary>
    /// Collects every page of a paged list call.
    /// </summary>
    public static class PaginationHelper
    {
        /// <summary>
        /// Requests pages 1, 2, ... until a page comes back empty or short, or the Total header's
        /// count is reached.
        /// </summary>
        public static async Task<IList<T>> GetAllItems<T>(Func<int, Task<IVeldalinResponse<IList<T>>>> getPage)
        {
            var items = new List<T>();
            for (var pageNumber = 1; ; pageNumber++)
            {
                var response = await getPage(pageNumber).ConfigureAwait(false);
                var page = response?.ResponseObject;
                if (page == null || page.Count == 0)
                {
                    break;
                }

                items.AddRange(page);

                var lastPage = response.TotalRecords > 0
                    ? items.Count >= response.TotalRecords
                    : response.PageSize > 0 && page.Count < response.PageSize;
                if (lastPage)
                {
                    break;
                }
            }

            return items;
        }
    }
}
