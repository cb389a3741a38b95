/*
 * Downloads a URI to a local file as a job. The constructors build the URI from an endpoint,
 * optionally with a member id, and add the parameters as a query string. DoWork starts an
 * asynchronous download and blocks on an AutoResetEvent until the completion handler signals it. A
 * bearer token is attached only when the host is one of the listed domains or a subdomain of one.
 * On error the file at FilePath is deleted and the error is stored in Exception; on success the
 * file name is taken from the client.
 */
using Veldalin.Api.Rest.Constants;
using Veldalin.Api.Rest.OAuth;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Veldalin.Api.OAuth;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Queueing;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestDownload : DownloadingJob
    {
        private static readonly IEnumerable<string> _allowListHosts = new[]
        {
            "vendor.example"
            ,"vendor-gov.example"
            ,"vendor-con.example"
            ,"vendor-qa.example"
        };
        public RestDownload(string endpoint, Dictionary<string, string> parameters, string filePath) : base(_CreateUri(endpoint, parameters), filePath, parameters){}
        public RestDownload(string endpoint, int id, Dictionary<string, string> parameters, string filePath) : base(_CreateUri(endpoint, id, parameters), filePath, parameters){}
        public RestDownload(Uri uri, string filePath) : base(uri, filePath){}

        private static Uri _CreateUri(string endpoint, Dictionary<string, string> parameters)
        {
            var uri = ServerInfo.ApiUri(endpoint);
            return new UriBuilder(uri)
            {
                Query = _BuildQueryString(parameters)
            }.Uri;
        }

        private static Uri _CreateUri(string endpoint, int id, Dictionary<string, string> parameters)
        {
            var uri = ServerInfo.ApiMemberUri(endpoint, id);
            return new UriBuilder(uri)
            {
                Query = _BuildQueryString(parameters)
            }.Uri;
        }

        /// <summary>
        /// The collection's ToString URL-encodes keys and values: {"a":"1 2","b":"x"} gives
        /// "a=1+2&amp;b=x".
        /// </summary>
        private static string _BuildQueryString(Dictionary<string, string> parameters)
        {
            var builder = HttpUtility.ParseQueryString(string.Empty);
            foreach (var keyValue in parameters)
            {
                builder.Add(keyValue.Key, keyValue.Value);
            }

            return builder.ToString();
        }

        protected override void DoWork()
        {
            // Starting unsignalled makes WaitOne block until _Completed calls Set.
            var handle = new AutoResetEvent(initialState: false);
            using (var client = new HttpWebClient())
            {
                var uri = Uri;

                client.DownloadProgressChanged += _DownloadProgressChanged;
                client.DownloadFileCompleted += (sender, e) => _Completed(client, handle, e);
                Cancelled += (sender, e) => _Cancelled(client, FilePath);

                // Authorization is awaited synchronously, because the header must be on the client
                // before DownloadFileAsync sends the request.
                _AddAuthorization(uri, client).GetAwaiter().GetResult();

                client.DownloadFileAsync(uri, FilePath);
                // The job thread waits here until _Completed sets the handle, and only then is the
                // client disposed.
                handle.WaitOne();
            }
        }

        private void _Completed(HttpWebClient client, AutoResetEvent handle, AsyncCompletedEventArgs e)
        {
            // On error, any file already written at FilePath is removed, so a failed download
            // leaves nothing behind.
            if (e.Error != null)
            {
                if (File.Exists(FilePath))
                {
                    File.Delete(FilePath);
                }
                Exception = e.Error;
            }
            else
            {
                _ExtractDownloadedFileName(client);
            }
            handle.Set();
        }

        private async Task _AddAuthorization(Uri uri, HttpWebClient webClient)
        {
            if (!_IsAllowListHost(uri.Host))
            {
                return;
            }
            var session = await OAuthInfo.SessionService.GetSession(force: false).ConfigureAwait(continueOnCapturedContext: false);
            var accessToken = session.AccessToken;
            // A blank token leaves the request without an Authorization header rather than sending
            // "Bearer " with nothing after it.
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                return;
            }
            webClient.Headers.Set(HttpRequestHeader.Authorization, $"Bearer {accessToken}");
        }

        private static bool _IsAllowListHost(string host)
        {
            // Matches the exact domain or a "." plus domain suffix, so "files.vendor.example"
            // qualifies but "othervendor.example" does not.
            return _allowListHosts.Any(allowed => host == allowed || host.EndsWith("." + allowed));
        }

        private void _DownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e)
        {
            _ProgressChanged(e);
        }
    }
}
