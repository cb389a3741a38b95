/*
 * Provides the base jobs for REST calls. Each job holds a target URI and a parameter dictionary,
 * and running it calls Send, which hands BuildRequest as a factory to
 * HttpWebRequestShared.SendGetResponse. The subclasses differ in how BuildRequest builds the
 * request: RestBodilessBase passes the parameters to its request factory, while RestBodyBase
 * writes them into the body through WriteBody. Send only records a failure in Exception, while
 * Send<T> deserializes the JSON reply, or records the failure and rethrows.
 */
using Veldalin.Api.Rest.Constants;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Queueing;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace Veldalin.Api.Rest.Jobs
{
    public abstract class RestBase : Job
    {
        /// <summary>
        /// Set exactly once, by whichever protected constructor runs, from the endpoint through
        /// ServerInfo.
        /// </summary>
        protected readonly Uri _uri;

        /// <summary>
        /// Defaults to a form-url-encoded body writer. Only RestBodyBase uses it, and it clears the
        /// writer after the first use.
        /// </summary>
        private Action<WebRequest, Dictionary<string, string>> _writeBody = Veldalin.Utilities.Web.HttpRequestContent.XWwwFormUrlEncoded;
        protected abstract HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback);

        /// <summary>
        /// The empty default stays when a caller passes null, so subclasses read _parameters
        /// without null checks. A non-null dictionary is stored by reference, not copied, so later
        /// changes by the caller reach the request.
        /// </summary>
        protected readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();
        /// <summary>
        /// Every other constructor chains here first, so the null rule above holds for all of them.
        /// </summary>
        private RestBase(Dictionary<string, string> parameters)
        {
            if (parameters == null)
            {
                return;
            }
            _parameters = parameters;
        }
        protected RestBase(string endPoint, Dictionary<string, string> parameters) : this(parameters)
        {
            _uri = ServerInfo.ApiUri(endPoint);
        }

        protected RestBase(string endPoint, long id, Dictionary<string, string> parameters) : this(parameters)
        {
            _uri = ServerInfo.ApiMemberUri(endPoint, id);
        }

        protected RestBase(string endPoint, long id, string action, Dictionary<string, string> parameters) : this(parameters)
        {
            _uri = ServerInfo.ApiMemberUri(endPoint, id, action);
        }
        /// <summary>
        /// A replacement writer must be set before the job runs, because RestBodyBase reads it
        /// while building the request.
        /// </summary>
        public Action<WebRequest, Dictionary<string, string>> WriteBody
        {
            get
            {
                return this._writeBody;
            }
            set
            {
                this._writeBody = value;
            }
        }

        protected override void DoWork()
        {
            // The base work runs first, then the blocking send, so the job ends only after the
            // response or the failure.
            base.DoWork();
            Send();
        }

        /// <summary>
        /// Blocking send, so the job finishes only once the request has; failures are caught here
        /// and stored in Exception.
        /// </summary>
        protected virtual void Send()
        {
            try
            {
                // BuildRequest is passed as a delegate rather than called here, so SendGetResponse
                // supplies the authentication callback when it creates the request.
                using (WebResponse response = HttpWebRequestShared.SendGetResponse(BuildRequest))
                {
                    // Don't bother reading a response: the result is always uninteresting for REST,
                    // and calling GetResponseStream() drains a chunked transfer (all 0x0-terminated 
                    // chunks) before it lets us return the response, which may take a while.
                }
            }
            catch (Exception e)
            {
                // The job completes without throwing, so callers must check Exception to learn
                // that the call failed.
                Exception = e;
            }
        }

        protected virtual T Send<T>() where T : new()
        {
            try
            {
                using (WebResponse response = HttpWebRequestShared.SendGetResponse(BuildRequest))
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    // Local handling converts parsed DateTime values to the machine's time zone,
                    // so a timestamp sent with a UTC offset comes back as local time.
                    var settings = new Newtonsoft.Json.JsonSerializerSettings
                    {
                        DateTimeZoneHandling = Newtonsoft.Json.DateTimeZoneHandling.Local
                    };
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(reader.ReadToEnd(), settings);
                }
            }
            catch (Exception e)
            {
                Exception = e;
                // Unlike Send(), this rethrows, so a typed subclass never assigns a Result from a
                // failed call.
                throw;
            }
        }
    }

    public abstract class RestBodilessBase : RestBase
    {
        public RestBodilessBase(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters) { }
        public RestBodilessBase(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters) { }
        public RestBodilessBase(string endPoint, long id, string action, Dictionary<string, string> parameters) : base(endPoint, id, action, parameters) { }
        protected Func<Uri, Dictionary<string, string>, HttpWebRequest> CreateRequest { get; set; }

        protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
        {
            var request = CreateRequest(_uri, _parameters);
            authenticationCallback(request);
            ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(request, _parameters);
            return request;
        }
    }

    public abstract class RestBodyBase : RestBase
    {
        public RestBodyBase(string endPoint, Dictionary<string, string> parameters) : base(endPoint, parameters) { }
        public RestBodyBase(string endPoint, long id, Dictionary<string, string> parameters) : base(endPoint, id, parameters) { }
        protected Func<Uri, HttpWebRequest> CreateRequest { get; set; }

        protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
        {
            var request = CreateRequest(_uri);
            authenticationCallback(request);
            ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(request, _parameters);
            // The authentication and company headers are applied first, because HttpWebRequest
            // rejects header changes once its request stream has been opened.
            WriteBody(request, _parameters);
            // Dropping the delegate releases whatever it captured once the body has been written.
            WriteBody = null; // Free memory.
            return request;
        }
    }
}
