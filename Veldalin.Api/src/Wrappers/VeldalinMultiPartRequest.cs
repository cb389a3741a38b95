using System;
using System.Collections.Generic;
using Veldalin.Api.Config;

namespace Veldalin.Api.Wrappers
{
    /// <summary>
    /// A request whose body is multipart/form-data built from <see cref="Parts"/>.
    /// </summary>
    public class VeldalinMultiPartRequest : VeldalinRequest
    {
        public VeldalinMultiPartRequest(Uri baseUri, RestVersion version, string path)
            : base(baseUri, version, path)
        {
        }

        public IList<IVeldalinFormPart> Parts { get; } = new List<IVeldalinFormPart>();
    }
}
