/*
 * Declares asynchronous create and update calls for a business register body, each scoped by
 * company and vendor ids, accepting an optional cancellation token and returning the body in a
 * response wrapper.
 */
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Interface for the <see cref="BusinessRegisters" /> manager.
    /// </summary>
    public interface IBusinessRegisters
    {
        Task<IVeldalinResponse<BusinessRegisterBody>> CreateAsync(BusinessRegisterBody body, long companyId, long vendorId, CancellationToken cancellationToken = default);

        Task<IVeldalinResponse<BusinessRegisterBody>> UpdateAsync(BusinessRegisterBody body, long companyId, long vendorId, CancellationToken cancellationToken = default);
    }
}
