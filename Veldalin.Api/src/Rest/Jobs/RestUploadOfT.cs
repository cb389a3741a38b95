/*
 * Adds a typed result to RestUpload, and defines a job that POSTs an in-memory email as multipart
 * form data. RestUploadEmail builds its own request: it computes the whole body length first and
 * sets it as ContentLength with chunking off. It then writes the parameters, the file header, the
 * email bytes and the closing boundary in that order, updating Progress after each write. The
 * length sum and the written parts must describe the same bytes, or the body will not match
 * ContentLength.
 */
using System.Collections.Generic;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestUpload<T> : RestUpload, IFetchesThing<T> where T : new()
    {
        public RestUpload(string endPoint, Dictionary<string, string> parameters, string fileParameterName, string filePath) : base(endPoint, parameters, fileParameterName, filePath) { }
        public T Result { get; private set; }
        protected override void Send()
        {
            Result = base.Send<T>();
        }
    }

    public class RestUploadEmail : RestPOST, Veldalin.Utilities.INotifiesProgress
    {
        private int _progress;
        private readonly Veldalin.Utilities.Web.FormDataHelper _helper = new Veldalin.Utilities.Web.FormDataHelper();
        /// <summary>
        /// The form field name sent in the file part's header is fixed here, whereas
        /// RestUploadSchedule takes it from the caller.
        /// </summary>
        private readonly string _fileParameterName = "[file]data";

        public RestUploadEmail(string endPoint, Dictionary<string, string> parameters, string fileName, byte[] email) : base(endPoint, parameters)
        {
            Email = email;
            FileName = fileName;
        }

        public string FileName { get; }
        public byte[] Email { get; }
        public int Progress
        {
            get => _progress;
            protected set
            {
                _progress = value;
                OnPropertyChanged(nameof(Progress));
            }
        }
        private int CalculatePercent(long position, long total)
        {
            // For example, position 512 of a total of 2048 gives 25. Convert.ToInt32 rounds to the
            // nearest integer, and halves go to the even neighbour.
            return System.Convert.ToInt32((double)position / (double)total * 100d);
        }

        private void WriteFromBytes(System.IO.Stream stream, byte[] bytes, ref long position, long totalSize)
        {
            stream.Write(bytes, 0, bytes.Length);
            position += bytes.Length;

            // Progress moves in four steps, one after each part is written, not byte by byte.
            Progress = CalculatePercent(position, totalSize);
        }

        protected override System.Net.HttpWebRequest BuildRequest(System.Action<System.Net.HttpWebRequest> authenticationCallback)
        {
            long entireBodyLength = GetEntireBodyLength();
            long num = 0;

            System.Net.HttpWebRequest request = CreateRequest(_uri);

            // Apply authentication.
            authenticationCallback(request);

            Veldalin.Utilities.Miscellaneous.ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(request, _parameters);

            // -1 equals Timeout.Infinite, so neither the connection nor the body writes time out
            // during a large upload.
            request.ReadWriteTimeout = -1;
            request.Timeout = -1;

            Veldalin.Utilities.Web.HttpRequestContent.MultipartFormData(request, _helper.Boundary);

            // Chunking is off, so the explicit length is sent. The length must be set before
            // GetRequestStream is called.
            request.SendChunked = false;
            request.ContentLength = entireBodyLength;

            using (System.IO.Stream stream = request.GetRequestStream())
            {
                WriteFromBytes(stream, _helper.GetParameterBytes(_parameters), ref num, entireBodyLength);
                WriteFromBytes(stream, _helper.GetFileHeaderPartBytes(_fileParameterName, FileName), ref num, entireBodyLength);
                WriteFromBytes(stream, Email, ref num, entireBodyLength);
                WriteFromBytes(stream, _helper.GetClosingBytes(), ref num, entireBodyLength);
            }

            return request;
        }

        /// <summary>
        /// Mirrors the write order in BuildRequest, counting each string part in UTF-8. It relies
        /// on the helper's byte methods producing the same bytes as the string parts counted here.
        /// </summary>
        private long GetEntireBodyLength()
        {
            long num = 0L;
            num += System.Text.Encoding.UTF8.GetByteCount(_helper.GetParts(_parameters));
            num += System.Text.Encoding.UTF8.GetByteCount(_helper.GetFileHeaderPart(_fileParameterName, FileName));
            num += (long)Email.Length;
            return num + System.Text.Encoding.UTF8.GetByteCount(_helper.ClosingBoundary);
        }
    }
}
