/*
 * Builds request bodies by copying header pairs onto content and by adding form fields and a file
 * as separate parts of multipart content. Each part gets its own Content-Disposition header naming
 * it.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Veldalin.Api
{
    internal static class HttpContentExtensions
    {
        public static void AddHeaders(this HttpContent content, IDictionary<string, string> headers)
        {
            if (headers != null)
            {
                foreach (KeyValuePair<string, string> h in headers)
                {
                    // Headers.Add validates each pair, so a header that does not belong on content
                    // throws; a null dictionary adds nothing.
                    content.Headers.Add(h.Key, h.Value);
                }
            }
        }

        public static void AddParameters(this MultipartContent content, IDictionary<string, string> parameters)
        {
            if (parameters != null)
            {
                foreach (KeyValuePair<string, string> h in parameters)
                {
                    var parameterContent = new StringContent(h.Value);
                    // The header is built as raw text: for example, key "title" gives form-data;
                    // name="title".
                    parameterContent.Headers.TryAddWithoutValidation("Content-Disposition", $"form-data; name=\"{h.Key}\"");
                    content.Add(parameterContent);
                }
            }
        }

        public static void AddFileStream(this MultipartContent content, string name, FileStream stream)
        {
            var fileContent = new StreamContent(stream);
            fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
            // The filename comes from stream.Name, which for a FileStream is the absolute path of
            // the opened file.
            fileContent.Headers.TryAddWithoutValidation("Content-Disposition", $"form-data; name=\"{name}\"; filename=\"{stream.Name}\"");
            content.Add(fileContent);
        }
    }
}
