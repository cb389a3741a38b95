namespace Veldalin.Api.Managers
{
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Veldalin.Api.Auth;
    using Veldalin.Api.Extensions;
    using Veldalin.Api.Converters;
    using Veldalin.Api.Models;
    using Veldalin.Api.Services;
    using Veldalin.Api.Wrappers;
    using Veldalin.Api.Config;

    /// <summary>
    /// Lists and creates trades for a company.
    /// </summary>
    public class Trades : BaseManager, ITrades
    {
        public Trades(
            IVeldalinConfig config,
            IVeldalinService service,
            IVeldalinConverter converter,
            IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        ///     Gets a list of trades.
        /// </summary>
        /// <param name="companyId">The company id of the trades you are requesting.</param>
        /// <param name="showAll">
        /// Returns all of the trades for the company, including those that are disabled.
        /// Results are paginated and are returned in sets of 100.
        /// Send the all parameter without a value to include this parameter in your request.
        /// </param>
        public Task<IVeldalinResponse<IList<Trade>>> ListAsync(long companyId, bool showAll, int? pageNumber, int? pageSize, CancellationToken cancellationToken = default)
        {
            // Paging is applied before the optional flag. Both settings end up as query
            // parameters.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/trades")
                .Method(RequestMethod.Get)
                .PagingParams(pageNumber, pageSize);

            // The all parameter is added only when showAll is true. When it is false the parameter
            // is left out entirely rather than sent as false.
            if (showAll)
            {
                // Param returns the request, so the result is assigned back to keep the added
                // parameter.
                request = request.Param("all", showAll);
            }

            return ToResponseAsync<IList<Trade>>(request, cancellationToken);
        }

        /// <summary>
        ///     Create a new trade.
        /// </summary>
        /// <param name="companyId">The company id of the company that you are creating the trade in.</param>
        /// <param name="body">The trade body.</param>
        public Task<IVeldalinResponse<Trade>> CreateAsync(long companyId, TradeCreateBody body, CancellationToken cancellationToken = default)
        {
            // The trade body is serialized as given, with no envelope added here.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, $"companies/{companyId}/trades")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));

            return ToResponseAsync<Trade>(request, cancellationToken);
        }
    }
}
