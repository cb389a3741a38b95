namespace Veldalin.Api.Managers
{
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

    /// <summary>
    /// Lists and creates submittal packages within a project.
    /// </summary>
    public class SubmittalPackages : BaseManager, ISubmittalPackages
    {
        public SubmittalPackages(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Gets a list of submittal packages.
        /// </summary>
        /// <param name="projectId">Project id</param>
        public Task<IVeldalinResponse<IList<SubmittalPackage>>> ListAsync(long projectId, CancellationToken cancellationToken = default)
        {
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittal_packages").Method(RequestMethod.Get);

            return ToResponseAsync<IList<SubmittalPackage>>(request, cancellationToken);
        }

        /// <summary>
        ///     Creates a submittal package.
        /// </summary>
        /// <param name="projectId">Project id</param>
        /// <param name="package">The submittal package model containing the fields and values required to create the submittal package object in Veldalin. Please check Response Attributes below to see required/optional attributes.</param>
        public Task<IVeldalinResponse<SubmittalPackage>> CreateAsync(long projectId, SubmittalPackageBodyPackage package, CancellationToken cancellationToken = default)
        {
            // The package is wrapped in a SubmittalPackageBody before serialization. The service
            // expects the fields under that envelope, not at the top level.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"projects/{projectId}/submittal_packages").Method(RequestMethod.Post).Payload(Converter.Serialize(new SubmittalPackageBody
            {
                SubmittalPackage = package
            }));

            return ToResponseAsync<SubmittalPackage>(request, cancellationToken);
        }
    }
}
