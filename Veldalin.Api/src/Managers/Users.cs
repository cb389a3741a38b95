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
    /// Veldalin's Users endpoint
    /// </summary>
    public class Users : BaseManager, IUsers
    {
        /// <summary>
        /// Veldalin's Users endpoint
        /// </summary>
        /// <param name="config"></param>
        /// <param name="service"></param>
        /// <param name="converter"></param>
        /// <param name="auth"></param>
        public Users(Config.IVeldalinConfig config, Services.IVeldalinService service, Converters.IVeldalinConverter converter, Auth.IAuthRepository auth) : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// A company administrator can view and manage all the employees in his company that use Veldalin. All personal simple users for all companies will show up in this call.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<CompanyUser>>> ListCompanyUsersAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // The company is passed as a query parameter through CompanyIdParam rather than in the
            // path, so this lists company users from the top-level "users" resource; paging is
            // left to PagingParams and either value may be null.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "users")
                               .Method(RequestMethod.Get)
                               .CompanyIdParam(companyId)
                               .PagingParams(pageNumber, pageSize);
            // The body is read as a list; one call returns a single page, so callers wanting every
            // user must keep requesting pages.
            return ToResponseAsync<IList<CompanyUser>>(request, cancellationToken);
        }

        /// <summary>
        /// Synchronize the user directory with an external system by performing create, update, or delete actions. For use by company administrators only.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="syncBody"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="runConfigurableValidations"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<CompanyContactSyncResponse>> SyncAsync(long companyId, CompanyUserSyncBody syncBody, CancellationToken cancellationToken = default, bool runConfigurableValidations = true)
        {
            // Here the company id goes into the path rather than the query string, unlike
            // ListCompanyUsersAsync, so the two calls cannot share one request shape.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/users/sync")
                               .Method(RequestMethod.Patch)
                               .Payload(Converter.Serialize(syncBody));
            // bool.ToString() yields "True" or "False" with a capital first letter, not the
            // lowercase JSON form; the parameter is added directly to the collection, so adding it
            // twice in one request would repeat the key.
            request.Parameters.Add("run_configurable_validations", runConfigurableValidations.ToString());

            // A sync answer reports the outcome of the create, update and delete actions as a
            // single response object rather than a list.
            return ToResponseAsync<CompanyContactSyncResponse>(request, cancellationToken);
        }

        /// <summary>
        /// List Users By Project
        /// Lists users on a project to which you have project administrator access. NOTE: If Private Email on company user's profile is null we use Primary Email to populate email property in response. Returns a list of the following properties: login_information_id The ID of the logging information for the user. id The user identifier. The primary key for the user in the database. employee_id The user's external UID. (otherwise known as the UID column in the users spreadsheet) login The email address of user when the value is false for isEmployeeId, otherwise the login where email address login and employee_id login are the same. An employee ID cannot contain letters or special characters. It must be all numeric. name The user's full name: first name + last name. email The user's email address. job_title The user's job title. is_active - deprecated - This property reflects the state of the users active flag in the Veldalin web application. To determine a user's current state you can use the following check: "is_active": (user["deactivated_at"] == None). capital_planning_user_type - deprecated pos_terminal_access_code - deprecated expenses_payment_approval_signer - deprecated phone The user's contact phone number which is 'work_phone' from the users details page. country_code - deprecated avatar - deprecated erp_integration_id The user's ERP Integration ID. trade address last_time_active For information regarding Pagination please see: Getting Started. For more detailed information including how permissions affect responses please see the Veldalin Web API Help Center Technical Documentation Wiki.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<ProjectUser>>> ListProjectUsersAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // No company parameter is sent; the project id in the path alone selects the users,
            // and null paging values are passed through unchanged.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/users")
                               .Method(RequestMethod.Get)
                               .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<ProjectUser>>(request, cancellationToken);
        }

        /// <summary>
        /// The ability to add a company user to a selected project by specifying that user's ID and the project's ID in the request URI and include an identifier for the user you are trying to add. NOTE: users who are unlicensed will be granted a license when being added to the project. Grants access to the specified user for the specified project.
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="projectId"></param>
        /// <param name="addBody"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<ProjectUser>> AddCompanyUserToProject(long userId, long projectId, ProjectContactAddBody addBody, CancellationToken cancellationToken = default)
        {
            // Both ids sit in the path, user after project, while the body carries the extra
            // details for the add action.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/users/{userId}/actions/add")
                               .Method(RequestMethod.Post)
                               .Payload(Converter.Serialize(addBody));
            // The added user comes back as one ProjectUser, not a list.
            return ToResponseAsync<ProjectUser>(request, cancellationToken);
        }
    }
}
