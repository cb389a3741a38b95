/*
 * Declares two ways to send analytics events: one event at a time, or many at once in a
 * BulkAnalyticObject.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="Analytics" /> manager.
    /// </summary>
    public interface IAnalytics
    {
        /// <summary>
        /// Company and project IDs are nullable and properties defaults to null, so an event can be
        /// sent without either scope.
        /// </summary>
        Task<IVeldalinResponse> CreateAsync(long? companyId, long? projectId, string eventName, object properties = null, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse> CreateBulkAnalyticsAsync(BulkAnalyticObject bulkAnalyticObject, CancellationToken cancellationToken = default);
    }
}
