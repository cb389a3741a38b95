/*
 * Lists permission templates for either a project or a company. The company list can be narrowed
 * by a FilterType carried in PermissionTemplatesParameters, which ListForCompanyAsync maps to a
 * filters[type] query value. The one-argument overload forwards the call with an empty parameter
 * object, which means no filter.
 */
using System.Collections.Generic;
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
    public class PermissionTemplates : BaseManager, IPermissionTemplates
    {
        public enum FilterType { CompanyTools, ProjectTools }

        public PermissionTemplates(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
                : base(config, service, converter, auth)
        {
        }

        public Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForProjectAsync(long projectId, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/permission_templates")
                .Method(RequestMethod.Get);

            return ToResponseAsync<IList<PermissionTemplate>>(request, cancellationToken);
        }

		/// <summary>
		/// This overload takes no cancellation token, so the forwarded call runs with the default
		/// token.
		/// </summary>
		public Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForCompanyAsync(long companyId)
		{
            return ListForCompanyAsync(companyId, new PermissionTemplatesParameters());
        }

        public Task<IVeldalinResponse<IList<PermissionTemplate>>> ListForCompanyAsync(long companyId, PermissionTemplatesParameters parameters, CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/permission_templates")
                .Method(RequestMethod.Get);

            // A null parameters object and a null FilterTypes both mean no filter, and in either
            // case no filters[type] parameter is added.
            if (parameters?.FilterTypes != null)
            {
                // Each enum member maps to one fixed string: CompanyTools becomes company_tools
                // and ProjectTools becomes project_tools. An integer cast into FilterType that
                // matches neither case adds nothing.
                switch (parameters.FilterTypes)
                {
                    case FilterType.CompanyTools:
                        request = request.Param("filters[type]", "company_tools");
                        break;
                    case FilterType.ProjectTools:
                        request = request.Param("filters[type]", "project_tools");
                        break;
                }
            }

            return ToResponseAsync<IList<PermissionTemplate>>(request, cancellationToken);
        }

        /// <summary>
        /// This class is nested in the manager, so callers name it
        /// PermissionTemplates.PermissionTemplatesParameters. FilterTypes holds at most one filter
        /// value.
        /// </summary>
        public class PermissionTemplatesParameters
        {
            public FilterType? FilterTypes { get; set; }
        }
    }
}
