/*
 * Sends GET jobs to a collection, a member ("endpoint/id") or a member action
 * ("endpoint/id/action"). Each constructor picks HttpRequest.GET as the factory, which
 * RestBodilessBase calls with the URI and the parameters, so no body is written. The generic form
 * overrides Send to deserialize the JSON reply into Result, and it rethrows on failure where the
 * untyped job only records the error.
 */
using Veldalin.Utilities.Web;
using System.Collections.Generic;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestGET : RestBodilessBase
    {
        public RestGET(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters)
        {
            CreateRequest = HttpRequest.GET;
        }

        public RestGET(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters)
        {
            CreateRequest = HttpRequest.GET;
        }

        public RestGET(string endPoint, long id, string action, Dictionary<string, string> parameters) : base(endPoint, id, action, parameters)
        {
            CreateRequest = HttpRequest.GET;
        }
    }

    public class RestGET<T> : RestGET, IFetchesThing<T> where T : new()
    {
        public RestGET(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters) { }
        public RestGET(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters) { }
        public RestGET(string endPoint, long id, string action, Dictionary<string, string> parameters) : base(endPoint, id, action, parameters) { }
        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }
}
