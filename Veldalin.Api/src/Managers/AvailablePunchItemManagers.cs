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
    /// AvailablePunchItemManagers
    /// </summary>
    public class AvailablePunchItemManagers : BaseManager, IAvailablePunchItemManagers
    {
        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="AvailablePunchItemManagers" /> class.
        /// </summary>
        /// <param name="config">The config.</param>
        /// <param name="service">The service.</param>
        /// <param name="converter">The converter.</param>
        /// <param name="auth">The authentication.</param>
        public AvailablePunchItemManagers(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Lists the users available as punch item managers in a project.
        /// </summary>
        /// <param name="projectId">The project ID.</param>
        /// <param name="cancellationToken">A cancellation token that can be used by other objects or threads to receive notice of cancellation.</param>
        public Task<IVeldalinResponse<IList<User>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            // The result is typed as a list of User records, not a manager-specific model. The
            // project is scoped in the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/available_punch_item_managers")
                            .Method(RequestMethod.Get);

            // Uses the generic response path, so the 401 refresh-and-retry from BaseManager
            // applies here too.
            return ToResponseAsync<IList<User>>(request, cancellationToken);
        }

        #endregion Public Methods
    }
}
