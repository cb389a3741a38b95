using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the Vendors manager.
    /// </summary>
    public interface IVendors
    {
        /// <summary>
        /// This operation is to be used by external integrations to view a single vendor record on behalf of a user
        /// within a configured company environment.
        /// </summary>
        /// <param name="companyId">Identifies the company.. (required)</param>
        /// <param name="vendorId">Identifies the vendor to retrieve. (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<VendorExtendedCompany>> ShowAsync(long companyId, long vendorId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Returns a list of all vendors in a company.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="view">Vendor view type. This determines which custom fields are included in the response.</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<VendorExtendedCompany>>> ListAsync(long companyId, View view, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation takes a company identifier then accepts and processes a list of vendors in JSON format.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="vendorExtendedCompany"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<VendorExtendedCompany>> CreateAsync(long companyId, VendorExtendedCompany vendorExtendedCompany, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation takes a company identifier then accepts and processes a list of vendors in JSON format.
        /// </summary>
        /// <param name="companyId"> (required)</param>
        /// <param name="vendorExtendedCompany"></param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<VendorExtendedCompany>> UpdateAsync(long companyId, VendorExtendedCompany vendorExtendedCompany, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation is to be used by external integrations to delete a vendor record on behalf of a user within
        /// a configured company environment.
        /// This operation will only work if the user making the Veldalin API request has “Admin” permissions for the
        /// Directory tool in Company level and there are no associated invoices to the vendor that was targeted for deletion.
        /// </summary>
        /// <param name="companyId"> (required)</param> 
        /// <param name="vendorId"> (required)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse> DeleteAsync(long companyId, long vendorId, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation is to be used by external integrations taking a list of vendors with all of the necessary
        /// fields available in the system for a vendor record on behalf of a user within a configured company environment.
        /// </summary>
        /// <remarks>When a vendor is added to the system successfully they are automatically added to the company vendor list.</remarks>
        /// <param name="body"></param>
        /// <param name="view">Vendor view type. This determines which custom fields are included in the response.</param>
        /// <param name="cancellationToken"></param>
        /// <param name="runConfigurableValidations">
        /// Configurable validations that can be used apart from model validations. If set to TRUE, below validation logics will be applied: ValidateLocationsScope. Remove this parameter if you want to reset validations to its default.
        /// TRUE- default validations on locations selected for vendors (or vendor invitations) are applied
        /// </param>
        Task<IVeldalinResponse<CompanyVendorSyncResponse>> SyncCompanyVendorsAsync(CompanyVendorSyncBody body, View view = View.Compact, CancellationToken cancellationToken = default, bool runConfigurableValidations = true);

        /// <summary>
        /// This operation is to be used by external integrations on behalf of a user
        /// to return a list of vendors associated to a configured company environment in Veldalin.
        /// </summary>
        /// <param name="projectId">Retrieves the indirect cost code by the project identifier. (required)</param>
        /// <param name="pageNumber">Defaults to 1 (optional)</param>
        /// <param name="pageSize">Defaults to 100 (optional)</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<IList<VendorNormal>>> ListProjectVendorsAsync(long projectId, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default);

        /// <summary>
        /// This operation is to be used by external integrations to add the associated vendor and company onto a project.
        /// </summary>
        /// <param name="companyId">Identifies the company. (required)</param>
        /// <param name="vendorId">Identifies the vendor. (required)</param>
        /// <param name="projectId">The unique identifier for the project </param>
        /// <param name="view">Vendor view type. This determines which custom fields are included in the response.</param>
        /// <param name="cancellationToken"></param>
        Task<IVeldalinResponse<VendorNormal>> AddToProject(long companyId, long vendorId, long projectId, View view = View.Compact, CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// Vendor view type. This determines which custom fields are included in the response.
    /// </summary>
    public enum View { 
        /// <summary>
        /// Members are declared in this order, so Compact is 0, Normal is 1 and Extended is 2.
        /// Because Compact is the default value of the enum, an uninitialised View behaves as
        /// Compact, matching the View.Compact default used by SyncCompanyVendorsAsync and
        /// AddToProject. Reordering or inserting members changes these numeric values, which would
        /// alter any caller that stores or casts the number instead of the name. Each step is meant
        /// to widen the set of custom fields included in a vendor response, from the smallest view
        /// to the fullest one.
        /// </summary>
        Compact, Normal, Extended 
    }
}
