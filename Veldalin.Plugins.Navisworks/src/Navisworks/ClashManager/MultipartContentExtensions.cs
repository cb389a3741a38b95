/*
 * Adds form-data parts to a MultipartContent for HTTP uploads: one text part per dictionary entry,
 * and one binary file part wrapping a stream. Each part gets its own Content-Disposition header
 * naming the field, added with TryAddWithoutValidation, so names and filenames go into the quoted
 * header exactly as given.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Veldalin.Plugins.Navisworks.ClashManager
{
        internal static class MultipartContentExtensions
        {
                /// <summary>
                /// Returns the same content so calls can chain; a null dictionary adds nothing.
                /// </summary>
                public static MultipartContent AddParameters(this MultipartContent content, IDictionary<string, string> parameters)
                {
                        if (parameters == null)
                        {
                                return content;
                        }

                        foreach (var keyValuePair in parameters)
                        {
                                var stringContent = new StringContent(keyValuePair.Value);
                                stringContent.Headers.TryAddWithoutValidation("Content-Disposition", $"form-data; name=\"{keyValuePair.Key}\"");
                                content.Add(stringContent);
                        }

                        return content;
                }

                public static void AddFile(this MultipartContent content, string name, string filename, MemoryStream stream)
                {
                        // The stream is not read here but when the request body is sent, so it
                        // must stay open and positioned at the data until then.
                        var fileContent = new StreamContent(stream);
                        fileContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
                        fileContent.Headers.TryAddWithoutValidation("Content-Disposition", $"form-data; name=\"{name}\"; filename=\"{filename}\"");
                        content.Add(fileContent);
                }
        }
}
