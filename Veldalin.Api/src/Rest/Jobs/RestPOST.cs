/*
 * Sends POST jobs to a collection endpoint. The parameters become the request body through
 * RestBodyBase's WriteBody, and the generic form stores the deserialized JSON reply in Result.
 */
using Veldalin.Utilities.Web;
using System.Collections.Generic;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestPOST : RestBodyBase
    {
        public RestPOST(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters)
        {
            CreateRequest = HttpRequest.POST;
        }
    }

    public class RestPOST<T> : RestPOST, IFetchesThing<T> where T : new()
    {
        public RestPOST(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters) { }

        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }
}
