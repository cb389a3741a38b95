/*
 * Adds a typed result to the schedule upload. The overridden Send goes through Send<T>, so the
 * JSON reply is deserialized into Result, and a failure is recorded and rethrown.
 */
using System.Collections.Generic;
using Veldalin.Api.OAuth;
using Veldalin.Utilities.Web;
using Veldalin.Utilities;
using Veldalin.Api.Rest.OAuth;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestUploadSchedule<T> : RestUploadSchedule, IFetchesThing<T> where T : new()
    {
        public RestUploadSchedule(string endPoint, Dictionary<string, string> parameters, string fileParameterName, string filePath) : base(endPoint, parameters, fileParameterName, filePath) { }
        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }
}
