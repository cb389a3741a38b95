using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// AccidentLogs
    /// </summary>
    public class AccidentLogs : BaseManager, IAccidentLogs
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AccidentLogs" /> class.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="service">The service.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="auth">The authentication.</param>
        public AccidentLogs(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Create a new AccidentLog.
        /// </summary>
        /// <param name="projectId">The ID of the project the AccidentLog is attached to.</param>
        /// <param name="accidentLog">The Accident Log.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns> (OPTIONAL) An AccidentLog.</returns>
        public Task<IVeldalinResponse<AccidentLog>> CreateAsync(long projectId, AccidentLog accidentLog, CancellationToken cancellationToken = default)
        {
            // The log is serialized as the whole body without a wrapper key, unlike Albums, which
            // wraps its payload in image_category.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/accident_logs")
                            .Method(RequestMethod.Post)
                            .Payload(Converter.Serialize(accidentLog));

            // Authorization, default headers and the single 401 retry are all applied in
            // BaseManager.
            return ToResponseAsync<AccidentLog>(request, cancellationToken);
        }

        /// <summary>
        /// Remove an Existing AccidentLog.
        /// </summary>
        /// <param name="projectId">The ID of the project the AccidentLog is attached to.</param>
        /// <param name="accidentLogId">The Accident Log ID.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>Returns HTTP 200 - OK.</returns>
        public Task<IVeldalinResponse> DeleteAsync(long projectId, long accidentLogId, CancellationToken cancellationToken = default)
        {
            // Both IDs are part of the path, so the log is addressed only within its project.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/accident_logs/{accidentLogId}")
                            .Method(RequestMethod.Delete);

            return ToResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// List all AccidentLogs for a Project.
        /// </summary>
        /// <param name="projectId">The ID of the project the AccidentLog is attached to.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>(OPTIONAL) of Accident Logs.</returns>
        public Task<IVeldalinResponse<IList<AccidentLog>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // The project is scoped in the path, so no project query parameter is added.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/accident_logs")
                            .Method(RequestMethod.Get);

            return ToResponseAsync<IList<AccidentLog>>(request, cancellationToken);
        }

        /// <summary>
        /// Show a AccidentLog.
        /// </summary>
        /// <param name="projectId">The ID of the project the AccidentLog is attached to.</param>
        /// <param name="accidentLogId">The Accident Log ID.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) AccidentLog.</returns>
        public Task<IVeldalinResponse<AccidentLog>> ShowAsync(long projectId, long accidentLogId, CancellationToken cancellationToken = default)
        {
            // Same project-scoped path as DeleteAsync, read with GET.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/accident_logs/{accidentLogId}")
                            .Method(RequestMethod.Get);

            return ToResponseAsync<AccidentLog>(request, cancellationToken);
        }

        /// <summary>
        /// Update an AccidentLog.
        /// </summary>
        /// <param name="projectId">The ID of the project the AccidentLog is attached to.</param>
        /// <param name="accidentLog">The Accident Log.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        /// <returns>An (OPTIONAL) AccidentLog.</returns>
        public Task<IVeldalinResponse<AccidentLog>> UpdateAsync(long projectId, AccidentLog accidentLog, CancellationToken cancellationToken = default)
        {
            // The path is built from accidentLog.Id, so the record must already have the server ID
            // set. A null accidentLog throws before any request is made.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/accident_logs/{accidentLog.Id}")
                            .Method(RequestMethod.Patch)
                            .Payload(Converter.Serialize(accidentLog));

            return ToResponseAsync<AccidentLog>(request, cancellationToken);
        }

        #endregion Public Methods
    }
}
