/*
 * Posts an NPS survey as a queued job and ignores the reply. DoWorkAsync passes RequestBuilder to
 * HttpWebRequestShared.SendGetResponseAsync, which calls it with an authentication callback.
 * RequestBuilder creates a JSON POST request, lets the callback authenticate it, and then writes
 * the body. The body is the string parameters plus score, comment and device from NpsSurvey,
 * serialized with camel-case names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Veldalin.Api.Models;
using Veldalin.Utilities.Constants.Http;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Queueing;
using Veldalin.Utilities.Web;
using Veldalin.Api.Rest.Jobs;

namespace Veldalin.Api.Jobs
{
    public class NpsSurveyRequest : JobTask
    {
        public NpsSurvey NpsSurvey { get; set; }

        private readonly Uri _uri;
        /// <summary>
        /// Never null, because the setter ignores null, so CreateRequest and WriteRequestBody can
        /// use it without checks.
        /// </summary>
        private Dictionary<string, string> _stringParameters = new Dictionary<string, string>();
        

        public NpsSurveyRequest(Uri uri)
        {
            _uri = uri;
        }

        public Dictionary<string, string> StringParameters
        {
            get { return _stringParameters; }
            set
            {
                if (value == null)
                {
                    return;
                }

                _stringParameters = value;
            }
        }

        /// <summary>
        /// The response is disposed unread, and nothing from it is returned.
        /// </summary>
        protected override async Task DoWorkAsync()
        {
            using (await HttpWebRequestShared.SendGetResponseAsync(RequestBuilder)) ;
        }

        /// <summary>
        /// HttpWebRequest headers cannot change once GetRequestStream is called, so the callback
        /// must run before the body is written.
        /// </summary>
        private HttpWebRequest RequestBuilder (Action<HttpWebRequest> authenticationCallback)
        {
            HttpWebRequest request = CreateRequest();
            authenticationCallback(request);
            WriteRequestBody(request);

            return request;
        }

        private HttpWebRequest CreateRequest()
        {
            HttpWebRequest request = HttpRequest.POST(_uri);
            ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(request, _stringParameters);

            request.Proxy = WebProxyFactory.Create();
            request.Accept = ContentTypes.ApplicationJson;
            request.ContentType = ContentTypes.ApplicationJson;
            // -1 means infinite, so neither the request nor stream reads and writes time out.
            request.ReadWriteTimeout = -1;
            request.Timeout = -1;

            return request;
        }

        private void WriteRequestBody(WebRequest request)
        {
            using (Stream requestStream = request.GetRequestStream())
            {
                // Add throws if these keys already exist, either from the caller's dictionary or
                // from a second run on the same instance.
                _stringParameters.Add("score", NpsSurvey.Score);
                _stringParameters.Add("comment", NpsSurvey.Comment);
                _stringParameters.Add("device", NpsSurvey.Device);

                // This resolver also camel-cases dictionary keys, so a key "CompanyId" is sent as
                // "companyId".
                string requestBody = JsonConvert.SerializeObject(_stringParameters, new JsonSerializerSettings() { ContractResolver = new CamelCasePropertyNamesContractResolver() });

                byte[] encodedData = Encoding.UTF8.GetBytes(requestBody);
                requestStream.Write(encodedData, 0, encodedData.Length);
            }
        }
    }
}
