/*
 * Sends PUT jobs to an endpoint or to "endpoint/id", writing the parameters as the body through
 * WriteBody. RestPUT<T> routes the send through Send<T>, so a failed call records Exception and
 * rethrows instead of assigning Result.
 */
using Veldalin.Utilities.Web;
using System.Collections.Generic;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestPUT : RestBodyBase
    {
        public RestPUT(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters)
        {
            CreateRequest = HttpRequest.PUT;
        }
        public RestPUT(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters)
        {
            CreateRequest = HttpRequest.PUT;
        }
    }

    public class RestPUT<T> : RestPUT, IFetchesThing<T> where T : new()
    {
        public RestPUT(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters) { }
        public RestPUT(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters) { }
        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }
}
