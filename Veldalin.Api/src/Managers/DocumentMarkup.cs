/*
 * Asks the Veldalin API for a downloadable PDF of document markup. It posts a serialized
 * CreateDocumentMarkupPdfRequest on version 1.0 and reads the reply as
 * CreateDocumentMarkupPdfResponse.
 */
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Extensions;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Api.Wrappers;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Api.Managers
{
    public class DocumentMarkup : BaseManager, IDocumentMarkup
    {
        public DocumentMarkup(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth) : base(config, service, converter, auth) { }

        public Task<IVeldalinResponse<CreateDocumentMarkupPdfResponse>> CreateDownloadablePdfAsync(CreateDocumentMarkupPdfRequest body, CancellationToken cancellationToken = default)
        {
            // No company or project id is added to the path or parameters; the only input sent is
            // the serialized body.
            var request = new VeldalinRequest(Config.VeldalinApiUri, RestVersion.V1_0, "document_markup_downloadable_pdfs/find_or_create")
                .Method(RequestMethod.Post)
                .Payload(Converter.Serialize(body));
            return ToResponseAsync<CreateDocumentMarkupPdfResponse>(request, cancellationToken);
        }
    }
}
