namespace Veldalin.Plugins
{
  using System.Net;
  using System.Net.Http;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  /// Handles non 2xx responses from HttpWebRequest.
  /// HttpWebRequest will throw an exception for non 2xx responses.
  /// The status code is located in the inner exception.
  /// If the status code is not in the 200-299 range then
  /// we will create a HttpResponseMessage from the WebResponse
  /// via HttpWebRequest.
  /// This is used to maintain the same status codes as
  /// other framework versions.
  /// </summary>
  public class HttpRequestExceptionHandler : HttpClientHandler
  {
    public HttpRequestExceptionHandler()
    {
#if NETFRAMEWORK
      AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
#else
      AutomaticDecompression = DecompressionMethods.All;
#endif
    }

    protected override async Task<HttpResponseMessage> SendAsync(
      HttpRequestMessage request,
      CancellationToken cancellationToken)
    {
      try
      {
        return await base.SendAsync(request, cancellationToken)
          .ConfigureAwait(false);
      }
      catch (HttpRequestException ex)
      {
        // Only failures that carry an HTTP response become a message. Timeouts and connection
        // errors are still thrown.
        if (ex.InnerException is System.Net.WebException webEx
            && webEx.Response is HttpWebResponse webResponse)
        {
          return CreateResponseMessage(webResponse, request);
        }

        throw;
      }
    }

    private static HttpResponseMessage CreateResponseMessage(
      HttpWebResponse webResponse,
      HttpRequestMessage request)
    {
      var responseMessage = new HttpResponseMessage(webResponse.StatusCode)
      {
        Content = new StreamContent(webResponse.GetResponseStream()),
        ReasonPhrase = webResponse.StatusDescription,
        RequestMessage = request,
        Version = webResponse.ProtocolVersion
      };

      // Ensure the request URI is set to the response URI.
      request.RequestUri = webResponse.ResponseUri;

      // ContentLength is -1 when unknown, so the header is set only for a real length.
      if (webResponse.ContentLength >= 0)
      {
        responseMessage.Content.Headers.ContentLength = webResponse.ContentLength;
      }

      for (int i = 0; i < webResponse.Headers.Count; ++i)
      {
        var name = webResponse.Headers.GetKey(i);

        // Content-Length is skipped because it was already set from the property above, and a
        // second value would conflict.
        if (!string.Equals(name, "Content-Length", System.StringComparison.OrdinalIgnoreCase))
        {
          var values = webResponse.Headers.GetValues(i);

          // Headers the response collection rejects, such as content headers, are added to the
          // content instead.
          if (!responseMessage.Headers.TryAddWithoutValidation(name, values))
          {
            responseMessage.Content.Headers.TryAddWithoutValidation(name, values);
          }
        }
      }

      return responseMessage;
    }
  }
}
