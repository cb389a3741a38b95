/*
 * Fetches a result with a JSON POST. The request is built the same way as the survey post: create
 * the request, authenticate it through the callback, then write the body. The body is the string
 * parameters serialized as they are, with no fields added. The whole response body is read and
 * deserialized into the type argument, which becomes the job's result.
 */
using Newtonsoft.Json;
using Veldalin.Utilities.Constants.Http;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Queueing;
using Veldalin.Utilities.Web;
using Veldalin.Api.Rest.Jobs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace Veldalin.Api.Jobs
{
    /// <summary>
    /// ShowNpsSurvey is a type parameter here, not a concrete type, so the caller's type argument
    /// decides what the JSON becomes.
    /// </summary>
    public class ShowNpsSurveyRequest<ShowNpsSurvey> : JobTask<ShowNpsSurvey>
    {
        private readonly Uri _uri;
        private Dictionary<string, string> _stringParameters = new Dictionary<string, string>();

        public ShowNpsSurveyRequest(Uri uri)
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

        protected override async Task<ShowNpsSurvey> DoWorkAsync()
        {
                // The body is read fully into a string, and both reader and response are disposed
                // before the result returns.
                using (WebResponse webResponse = await HttpWebRequestShared.SendGetResponseAsync(RequestBuilder))
                using (StreamReader streamReader = new StreamReader(webResponse.GetResponseStream()))
                    return JsonConvert.DeserializeObject<ShowNpsSurvey>(streamReader.ReadToEnd());
        }

        private HttpWebRequest RequestBuilder(Action<HttpWebRequest> authenticationCallback)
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
            request.ReadWriteTimeout = -1;
            // -1 means infinite, so the request never times out.
            request.Timeout = -1;

            return request;
        }

        private void WriteRequestBody(WebRequest request)
        {
            using (Stream requestStream = request.GetRequestStream())
            {
                // No contract resolver is used, so keys keep their exact case, and an empty
                // dictionary is sent as {}.
                string requestBody = JsonConvert.SerializeObject(StringParameters);

                byte[] encodedData = Encoding.UTF8.GetBytes(requestBody);
                requestStream.Write(encodedData, 0, encodedData.Length);
            }
        }
    }
}
