using Veldalin.Api.Config;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Veldalin's WorkClassifications endpoints dealing with trades
    /// </summary>
    public class WorkClassifications : BaseManager, IWorkClassifications
    {
        /// <summary>
        /// Veldalin's WorkClassifications endpoints dealing with trades
        /// </summary>
        /// <param name="config"></param>
        /// <param name="service"></param>
        /// <param name="converter"></param>
        /// <param name="auth"></param>
        public WorkClassifications(Config.IVeldalinConfig config, Services.IVeldalinService service, Converters.IVeldalinConverter converter, Auth.IAuthRepository auth) : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Shows the specified work classification. A work classification is the scope of work under a specific trade. Classifications are locking. When locking is enabled and a project user creates a commitment, those locked classifications are enabled. The user can then select the classifications that apply to the project and commitment.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="workClassificationId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<WorkClassification>> GetAsync(long companyId, long workClassificationId, CancellationToken cancellationToken = default)
        {
            // Company and classification ids both go in the path, so no CompanyIdParam query
            // parameter is needed.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_classifications/{workClassificationId}")
                               .Method(RequestMethod.Get);
            return ToResponseAsync<WorkClassification>(request, cancellationToken);
        }

        /// <summary>
        /// Lists all work classifications in a specified company. A work classification is the scope of work under a specific trade. Classifications are locking. When locking is enabled and a project user creates a commitment, those locked classifications are enabled. The user can then select the classifications that apply to the project and commitment.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<WorkClassification>>> ListAsync(long companyId, CancellationToken cancellationToken = default)
        {
            // No paging parameters are sent, so whatever the service returns for this one request
            // is the whole result.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/work_classifications")
                               .Method(RequestMethod.Get);
            return ToResponseAsync<IList<WorkClassification>>(request, cancellationToken);
        }
    }
}
