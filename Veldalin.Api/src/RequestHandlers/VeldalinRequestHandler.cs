/*
 * Turns each request into an HttpRequestMessage, sends it over one shared HttpClient and fills a
 * VeldalinResponse with the status, the headers, rate-limit and paging figures and a masked
 * snapshot of what was sent. BuildMessage takes the body from BuildContent and passes any bearer
 * token to AddAuthorization. ExecuteAsync waits only for the headers, so a successful download
 * streams its body straight to a file, while any other reply is read whole into ContentString.
 * Disposing the handler disposes the client and, through it, the message handler.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api.RequestHandlers
{
    /// <summary>
    /// Sends <see cref="IVeldalinRequest"/>s with an <see cref="HttpClient"/> over the given
    /// message handler and reads status, headers and body into a <see cref="VeldalinResponse{T}"/>.
    /// The body is left for the caller to parse.
    /// </summary>
    public class VeldalinRequestHandler : IRequestHandler
    {
        /// <summary>
        /// Both are compared case-insensitively in BuildMessage and Snapshot; the prefix's trailing
        /// space is stripped with it, so "Bearer abc" yields the token "abc".
        /// </summary>
        private const string AuthorizationHeader = "Authorization";
        private const string BearerPrefix = "Bearer ";

        private readonly HttpClient _client;

        /// <summary>
        /// A null handler falls back to a plain HttpClientHandler; passing true makes the client
        /// own and dispose whichever handler it gets.
        /// </summary>
        public VeldalinRequestHandler(HttpMessageHandler handler)
        {
            // Each request sets its own timeout through a cancellation token.
            _client = new HttpClient(handler ?? new HttpClientHandler(), true) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        }

        /// <summary>
        /// The untyped form runs the generic path with object as T, so both forms read the reply
        /// the same way.
        /// </summary>
        public async Task<IVeldalinResponse> ExecuteAsync(IVeldalinRequest request, CancellationToken cancellationToken)
        {
            return await ExecuteAsync<object>(request, cancellationToken).ConfigureAwait(false);
        }

        public async Task<IVeldalinResponse<T>> ExecuteAsync<T>(IVeldalinRequest request, CancellationToken cancellationToken) where T : class
        {
            // Linked to the caller's token, so either the caller's cancel or the request's own
            // timeout stops the send; disposing it also ends the CancelAfter timer.
            using (var timeout = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken))
            using (var message = BuildMessage(request))
            {
                // A zero or negative Timeout sets no limit beyond the caller's token, because the
                // client's own timeout is infinite.
                if (request.Timeout > TimeSpan.Zero)
                {
                    timeout.CancelAfter(request.Timeout);
                }

                // ResponseHeadersRead returns once the headers arrive and leaves the body unread,
                // so a large download can be copied to disk without being held in memory.
                using (var reply = await _client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, timeout.Token).ConfigureAwait(false))
                {
                    var response = new VeldalinResponse<T>
                    {
                        StatusCode = reply.StatusCode,
                        Status = VeldalinResponse.ToStatus(reply.StatusCode),
                        Headers = reply.Headers,
                        RequestSnapshot = Snapshot(request, message),
                    };
                    ReadFigures(reply, response);

                    // Only a 2xx download is written to its file; a failed download falls through
                    // to the branch below, so its error body still lands in ContentString.
                    if (request is VeldalinDownloadRequest download && reply.IsSuccessStatusCode)
                    {
                        using (var file = new FileStream(download.LocalPath, FileMode.Create, FileAccess.Write, FileShare.None))
                        {
                            await reply.Content.CopyToAsync(file).ConfigureAwait(false);
                        }
                    }
                    else if (reply.Content != null)
                    {
                        response.ContentString = await reply.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }

                    return response;
                }
            }
        }

        public void Dispose()
        {
            _client.Dispose();
        }

        /// <summary>
        /// The verb is the enum name in upper case, e.g. Put becomes PUT. Each header is first
        /// offered to the request headers. Headers the request collection rejects, such as
        /// Content-Type, go to the content headers instead and are dropped when there is no body.
        /// </summary>
        private static HttpRequestMessage BuildMessage(IVeldalinRequest request)
        {
            var message = new HttpRequestMessage(new HttpMethod(request.Method.ToString().ToUpperInvariant()), request.Uri)
            {
                Content = BuildContent(request),
            };

            // The request's own AccessToken wins; a bearer Authorization header fills in only when
            // none was set.
            string token = request.AccessToken;
            foreach (var header in request.HttpHeaders)
            {
                if (string.Equals(header.Key, AuthorizationHeader, StringComparison.OrdinalIgnoreCase)
                    && header.Value.StartsWith(BearerPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    // A bearer token goes through AddAuthorization below, which sends it only to
                    // allowed hosts. Other schemes (a signed URL's own) are sent as given.
                    token = token ?? header.Value.Substring(BearerPrefix.Length);
                }
                else if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value))
                {
                    message.Content?.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }

            message.AddAuthorization(token);
            return message;
        }

        /// <summary>
        /// The body is chosen in a fixed priority: multipart with at least one part, then binary,
        /// then a string Payload, then form parameters, else none. So a request with both Payload
        /// and PayloadParameters sends only the Payload.
        /// </summary>
        private static HttpContent BuildContent(IVeldalinRequest request)
        {
            if (request is VeldalinMultiPartRequest multiPart && multiPart.Parts.Count > 0)
            {
                var content = new MultipartFormDataContent();
                // ToDictionary throws if two string parts share a name.
                content.AddParameters(multiPart.Parts.OfType<VeldalinStringFormPart>().ToDictionary(p => p.Name, p => p.Value));
                foreach (var part in multiPart.Parts.OfType<VeldalinFileFormPart>())
                {
                    var fileContent = new StreamContent(part.Value);
                    fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                    content.Add(fileContent, part.Name, part.FileName ?? Path.GetFileName(part.Value.Name));
                }

                return content;
            }

            if (request is VeldalinBinaryRequest binary)
            {
                // A null Content still sends an empty body rather than none.
                return new ByteArrayContent(binary.Content ?? new byte[0]);
            }

            if (request.Payload != null)
            {
                var content = new StringContent(request.Payload, Encoding.UTF8);
                content.Headers.ContentType = new MediaTypeHeaderValue(request.ContentType ?? "application/json") { CharSet = "utf-8" };
                return content;
            }

            if (request.PayloadParameters.Count > 0)
            {
                return new FormUrlEncodedContent(request.PayloadParameters);
            }

            return null;
        }

        /// <summary>
        /// Rate-limit figures from X-Rate-Limit-Limit / -Remaining / -Reset (Unix seconds), paging
        /// figures from Total and Per-Page. Missing or malformed headers leave the figure at 0.
        /// </summary>
        private static void ReadFigures(HttpResponseMessage reply, VeldalinResponse response)
        {
            response.RateLimitCount = (int)HeaderNumber(reply, "X-Rate-Limit-Limit");
            response.RateLimitRemaining = (int)HeaderNumber(reply, "X-Rate-Limit-Remaining");
            var reset = HeaderNumber(reply, "X-Rate-Limit-Reset");
            if (reset > 0)
            {
                response.RateLimitResetTime = DateTimeOffset.FromUnixTimeSeconds(reset);
            }

            // Total and Per-Page drive PaginationHelper's stop test: with Total at 0, a page
            // shorter than Per-Page ends the loop.
            response.TotalRecords = (int)HeaderNumber(reply, "Total");
            response.PageSize = (int)HeaderNumber(reply, "Per-Page");
        }

        /// <summary>
        /// Only the reply's own headers are searched, not the content headers, and only the first
        /// value is parsed; e.g. "Total: 250" gives 250, while "abc" or a missing header gives 0.
        /// </summary>
        private static long HeaderNumber(HttpResponseMessage reply, string name)
        {
            if (reply.Headers.TryGetValues(name, out var values)
                && long.TryParse(values.FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
            {
                return number;
            }

            return 0;
        }

        /// <summary>
        /// Lists only the request headers, not content headers such as Content-Type, and joins
        /// repeated values with ", ". Authorization always shows as "Bearer ***" whatever its
        /// scheme. Body comes from Payload alone, not from multipart, binary or form content.
        /// </summary>
        private static VeldalinRequestSnapshot Snapshot(IVeldalinRequest request, HttpRequestMessage message)
        {
            var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (var header in message.Headers)
            {
                headers[header.Key] = string.Equals(header.Key, AuthorizationHeader, StringComparison.OrdinalIgnoreCase)
                    ? BearerPrefix + "***"
                    : string.Join(", ", header.Value);
            }

            return new VeldalinRequestSnapshot
            {
                Method = message.Method.Method,
                Url = message.RequestUri,
                Headers = headers,
                Body = request.Payload,
            };
        }
    }
}
