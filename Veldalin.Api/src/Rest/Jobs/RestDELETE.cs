/*
 * Sends DELETE jobs to a single member URI ("endpoint/id"). Because the job derives from
 * RestBodyBase, its parameters are written into the request body, and the generic form
 * deserializes the reply into Result.
 */
using Veldalin.Utilities.Web;
using System.Collections.Generic;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestDELETE : RestBodyBase
    {
        public RestDELETE(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters)
        {
            CreateRequest = HttpRequest.DELETE;
        }

    }

    public class RestDELETE<T> : RestDELETE, IFetchesThing<T> where T : new()
    {
        public RestDELETE(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters) { }
        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }
}
