using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Users manager.
    /// </summary>
    public interface IUsers
    {

        /// <summary>
        /// Returns a list of all people in a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<CompanyUser>>> ListCompanyUsersAsync(long companyId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation takes a company identifier then accepts and processes a list of users in JSON format. Records which match
        /// to a record in the system are updated against and records which do not match a record in the system are created.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="syncBody"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="runConfigurableValidations">Configurable validations that can be used apart from model validations. If set to TRUE, below validation logics will be applied:<br/>
        /// TRUE - default validations on business email address and personal email validations are applied</param>
        Task<IVeldalinResponse<CompanyContactSyncResponse>> SyncAsync(long companyId, CompanyUserSyncBody syncBody, CancellationToken cancellationToken = default, bool runConfigurableValidations = true);

        /// <summary>
        /// This operation takes a project identifier then accepts and processes an id for a project in order to return
        /// a list of user records of users associated with that project in JSON format. If the user does not have
        /// access to Administration in the project then the response will only return the currently logged in user's
        /// record as other users cannot be displayed to this user by the system user's permissions/privacy settings
        /// </summary>
        /// <param name="projectId">Retrieves the users by the project identifier (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<ProjectUser>>> ListProjectUsersAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation is to be used by external integrations on behalf of a user of theirs who may or may not already
        /// be a contact within the associated user’s (as OAuth2 or Personal Access Token) company in Veldalin.
        /// If the other user who you want to add to a project is not part of your company then you will need to invite
        /// them by calling Users.Sync before adding them to a project.
        /// If the user already has an associated Veldalin account, then this operation will connect that Veldalin account
        /// to the project record.
        /// </summary>
        /// <param name="userId">The unique identifier for a user. (required)</param>
        /// <param name="projectId">Retrieves the project by the project identifier. (required)</param>
        /// <param name="addBody"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<ProjectUser>> AddCompanyUserToProject(long userId, long projectId, ProjectContactAddBody addBody, CancellationToken cancellationToken = default);
    }
}
