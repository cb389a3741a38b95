/*
 * Uploads a new file into a project as a multipart form request. CreateFileAsync turns each
 * property of the FileBody into a form part named file[...] and attaches the parts to a
 * VeldalinMultiPartRequest for the files endpoint, with the project id as a parameter.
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
    public class Files : BaseManager, IFiles
    {
        public Files(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, IAuthRepository auth)
            : base(config, service, converter, auth)
        {
        }

        /// <summary>
        /// Create a new file
        /// </summary>
        /// <param name="projectId">Project Id</param>
        /// <param name="fileUpload">File to upload</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public Task<IVeldalinResponse<Models.File>> CreateFileAsync(long projectId, FileBody fileUpload, CancellationToken cancellationToken = default(CancellationToken))
        {
            // fileUpload must not be null, because the first property read below would throw
            // NullReferenceException. Each field goes through an IfNotNull helper that matches its
            // type: long, string, bool or stream.
            var formParts = new List<IVeldalinFormPart>();
            formParts.AddLongIfNotNull("file[parent_id]", fileUpload.ParentId);
            formParts.AddStringIfNotNull("file[name]", fileUpload.Name);
            formParts.AddBoolIfNotNull("file[is_tracked]", fileUpload.IsTracked);
            formParts.AddBoolIfNotNull("file[explicit_permissions]", fileUpload.ExplicitPermissions);
            formParts.AddStringIfNotNull("file[description]", fileUpload.Description);
            formParts.AddBoolIfNotNull("file[unique_name]", fileUpload.UniqueName);
            formParts.AddStringIfNotNull("file[upload_uuid]", fileUpload.UploadUuid);
            formParts.AddFileStreamIfNotNull("file[data]", fileUpload.Data);

            // No Method call is chained here, so the request uses whatever verb
            // VeldalinMultiPartRequest has by default.
            var request = new VeldalinMultiPartRequest(Config.VeldalinApiUri, RestVersion.V1_0, "files")
                .ProjectIdParam(projectId)
                .Parts(formParts);

            return ToResponseAsync<Models.File>(request, cancellationToken);
        }
    }
}
