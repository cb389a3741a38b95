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
    /// Veldalin's Vendors endpoint
    /// </summary>
    public class Vendors : BaseManager, IVendors
    {
        /// <summary>
        /// Veldalin's Vendors endpoint
        /// </summary>
        /// <param name="config"></param>
        /// <param name="service"></param>
        /// <param name="converter"></param>
        /// <param name="auth"></param>
        public Vendors(Config.IVeldalinConfig config, Services.IVeldalinService service, Converters.IVeldalinConverter converter, Auth.IAuthRepository auth) : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Shows information about the specified vendor.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="vendorId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<VendorExtendedCompany>> ShowAsync(long companyId, long vendorId, CancellationToken cancellationToken = default)
        {
            // The vendor is addressed by id in the path, but the company still has to be supplied
            // as a query parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/{vendorId}")
                               .Method(RequestMethod.Get)
                               .CompanyIdParam(companyId);
            return ToResponseAsync<VendorExtendedCompany>(request, cancellationToken);
        }

        /// <summary>
        /// Lists all vendors within the specified company.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="view"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<VendorExtendedCompany>>> ListAsync(long companyId, View view, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // The view name is sent lowercased, so an enum member Compact goes out as "compact";
            // renaming an enum member changes the value sent.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "vendors")
                               .Method(RequestMethod.Get)
                               .CompanyIdParam(companyId)
                               .Param("view",view.ToString().ToLower())
                               .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<VendorExtendedCompany>>(request, cancellationToken);
        }

        /// <summary>
        /// Creates a new vendor within the specified company.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="vendorExtendedCompany"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<VendorExtendedCompany>> CreateAsync(long companyId, VendorExtendedCompany vendorExtendedCompany, CancellationToken cancellationToken = default)
        {
            // Create and update send the same serialized model; here the id on the model is not
            // used to build the path.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "vendors")
                               .Method(RequestMethod.Post)
                               .CompanyIdParam(companyId)
                               .Payload(Converter.Serialize(vendorExtendedCompany));
            return ToResponseAsync<VendorExtendedCompany>(request, cancellationToken);
        }

        /// <summary>
        /// Updates all the fields of the specified vendor.
        /// <paramref name="vendorExtendedCompany"/> contains the vendor id.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="vendorExtendedCompany"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<VendorExtendedCompany>> UpdateAsync(long companyId, VendorExtendedCompany vendorExtendedCompany, CancellationToken cancellationToken = default)
        {
            // The path is built from vendorExtendedCompany.Id, so the model must carry the id of
            // an existing vendor; a default id of 0 would produce "vendors/0".
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/{vendorExtendedCompany.Id}")
                               .Method(RequestMethod.Patch)
                               .CompanyIdParam(companyId)
                               .Payload(Converter.Serialize(vendorExtendedCompany));
            return ToResponseAsync<VendorExtendedCompany>(request, cancellationToken);
        }

        /// <summary>
        /// Permanently delete the specified vendor.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="vendorId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse> DeleteAsync(long companyId, long vendorId, CancellationToken cancellationToken = default)
        {
            // Delete uses the response type without a body, so there is no vendor to read back
            // afterwards.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/{vendorId}")
                               .Method(RequestMethod.Delete)
                               .CompanyIdParam(companyId);
            // The non-generic ToResponseAsync is used because only success or failure matters
            // here.
            return ToResponseAsync(request, cancellationToken);
        }

        /// <summary>
        /// Synchronizes company-level Vendors with an external system by performing create, update, or delete actions. Note: The Managed Vendor Cache task (a nightly system background process) will not run on Company-level vendor sync operations. Note: The following two fields create a system-generated Compliance Error and can effectively lock the vendor from being used within Veldalin: : ('is_active': false - when deleting a vendor using Vendors Sync with the delete_record_if_not_found flag, the vendor is automatically marked as inactive and protected from further update or sync operations); ('is_insurance_verified': false). For use by company administrators only.
        /// </summary>
        /// <param name="body"></param>
        /// <param name="view"></param>
        /// <param name="cancellationToken"></param>
        /// <param name="runConfigurableValidations"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<CompanyVendorSyncResponse>> SyncCompanyVendorsAsync(CompanyVendorSyncBody body, View view = View.Compact, CancellationToken cancellationToken = default, bool runConfigurableValidations = true)
        {
            // Unlike the user sync, no company id is attached to this request, neither in the path
            // nor as a parameter.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"vendors/sync")
                               .Method(RequestMethod.Patch)
                               .Payload(Converter.Serialize(body))
                               .Param("view", view.ToString().ToLower());


            // As with the user sync, the flag is sent as "True" or "False" with a capital first
            // letter.
            request.Parameters.Add("run_configurable_validations", runConfigurableValidations.ToString());
            return ToResponseAsync<CompanyVendorSyncResponse>(request, cancellationToken);
        }

        /// <summary>
        /// Lists all vendors associated with the specified project.
        /// </summary>
        /// <param name="projectId"></param>
        /// <param name="pageNumber"></param>
        /// <param name="pageSize"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<IList<VendorNormal>>> ListProjectVendorsAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // Project vendors come back as VendorNormal rather than VendorExtendedCompany, so they
            // cannot be fed straight into UpdateAsync.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/vendors")
                               .Method(RequestMethod.Get)
                               .PagingParams(pageNumber, pageSize);
            return ToResponseAsync<IList<VendorNormal>>(request, cancellationToken);
        }

        /// <summary>
        /// This endpoint is deprecated. Contact your Veldalin representative if you have concerns about a deprecated endpoint.
        /// Adds the specified company vendor to the specified project. This will add the vendor to the project and send a notification to the contact(s) indicated by the request body attribute : "responsible_contractor_project_manager_id" or "erp_responsible_contractor_project_manager_id" as well as set those project manager designation(s) on the vendor contacts. The request body is application/json type containing an optional :view including: compact or normal.
        /// </summary>
        /// <param name="companyId"></param>
        /// <param name="vendorId"></param>
        /// <param name="projectId"></param>
        /// <param name="view"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<VendorNormal>> AddToProject(long companyId, long vendorId, long projectId, View view = View.Compact, CancellationToken cancellationToken = default)
        {
            // companyId is accepted but not put on this request; only the project id, vendor id
            // and view are sent, and no body is attached.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/vendors/{vendorId}/actions/add")
                               .Method(RequestMethod.Post)
                               .Param("view", view.ToString().ToLower());
            return ToResponseAsync<VendorNormal>(request, cancellationToken);
        }
    }
}
