/*
 * Declares create, delete, list, show and update calls for the accident logs of one project; each
 * call is scoped by projectId and returns the server reply wrapped in IVeldalinResponse.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="AccidentLogs" /> manager.
    /// </summary>
    public interface IAccidentLogs
    {
        Task<IVeldalinResponse<AccidentLog>> CreateAsync(long projectId, AccidentLog accidentLog, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns the untyped response, which carries no model.
        /// </summary>
        Task<IVeldalinResponse> DeleteAsync(long projectId, long accidentLogId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<IList<AccidentLog>>> ListAsync(long projectId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<AccidentLog>> ShowAsync(long projectId, long accidentLogId, CancellationToken cancellationToken = default);

        /// <summary>
        /// No separate log ID is taken, so the log to change is identified only through the
        /// AccidentLog passed in.
        /// </summary>
        Task<IVeldalinResponse<AccidentLog>> UpdateAsync(long projectId, AccidentLog accidentLog, CancellationToken cancellationToken = default);
    }
}
