/*
 * PUTs a file from disk as multipart form data, reports progress and allows up to three retries.
 * BuildRequest sets a fixed ContentLength from FormDataHelper.GetEntireBodyLength. It then streams
 * the parameter part, the file header, the file contents in blocks of up to 8 KB and the closing
 * boundary, updating Progress and raising PropertyChanged as the bytes go out. If the job is
 * aborted during the file copy, the request is aborted and returned without its closing boundary.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Veldalin.Utilities;
using Veldalin.Utilities.Miscellaneous;
using Veldalin.Utilities.Web;

namespace Veldalin.Api.Rest.Jobs
{
    public class RestUploadSchedule : RestPUT, INotifiesProgress
    {
        private readonly FormDataHelper _helper = new FormDataHelper();
        private readonly string _fileParameterName;
        private readonly string _filePath;
        private int _progress;

        public RestUploadSchedule(string endPoint, Dictionary<string, string> parameters, string fileParameterName, string filePath)
            : base(endPoint, parameters)
        {
            _fileParameterName = fileParameterName;
            _filePath = filePath;
            MaxRetries = 3;
        }

        public string FilePath
            => _filePath;

        public int Progress
        {
            get => _progress;

            protected set
            {
                _progress = value;
                OnPropertyChanged("Progress");
            }
        }

        private int CalculatePercent(long position, long total)
        {
            return Convert.ToInt32((Convert.ToDouble(position) / Convert.ToDouble(total)) * 100);
        }

        private void WriteFromBytes(Stream stream, byte[] bytes, ref long position, long totalSize)
        {
            stream.Write(bytes, 0, bytes.Length);
            position = position + bytes.Length;
            Progress = CalculatePercent(position, totalSize);
        }

        private bool WriteFromStream(Stream destination, Stream source, ref long position, long totalSize)
        {
            // end is an absolute body offset: position 300 with a 10000-byte file gives an end of
            // 10300, read as one 8192-byte block and then 1808 bytes.
            long end = position + source.Length;

            while (position < end)
            {
                // The check runs before each block, so an abort stops the copy within one block.
                if (Status == Constants.JobStatus.Aborted)
                    return false;

                int maxReadSize = (int)Math.Min(8 * 1024, end - position);
                byte[] buffer = new byte[maxReadSize];
                int readSize = source.Read(buffer, 0, maxReadSize);
                // A zero read before end means the file is shorter than the length taken when it
                // was opened. Throwing here stops a body shorter than ContentLength from being
                // sent as complete.
                if (readSize == 0)
                    throw new EndOfStreamException("The file ended before its expected length was read.");

                destination.Write(buffer, 0, readSize);
                position = position + readSize;
                Progress = CalculatePercent(position, totalSize);
            }

            return true;
        }

        protected override HttpWebRequest BuildRequest(Action<HttpWebRequest> authenticationCallback)
        {
            // Computed before the request is created, because the length must be known before the
            // stream opens. It has to equal the sum of the parts written below.
            long totalSize = _helper.GetEntireBodyLength(_filePath, _fileParameterName, _parameters);
            long position = 0;

            HttpWebRequest request = CreateRequest(_uri);
            authenticationCallback(request);
            ProjectAndCompanyIdsMapper.Singleton.TrySetCompanyIdHeader(request, _parameters);

            request.ReadWriteTimeout = -1;
            request.Timeout = -1;
            // The boundary passed here is the same one the helper writes between the parts.
            request.MultipartFormData(_helper.Boundary);
            request.SendChunked = false;
            request.ContentLength = totalSize;

            using (Stream destination = request.GetRequestStream())
            {
                WriteFromBytes(destination, _helper.GetParameterBytes(_parameters), ref position, totalSize);
                // Only the file's name, not its directory, goes into the part header.
                WriteFromBytes(destination,
                               _helper.GetFileHeaderPartBytes(_fileParameterName, Path.GetFileName(_filePath)),
                               ref position,
                               totalSize);

                // FileShare.ReadWrite lets the file open even while another process holds it open
                // for writing.
                using (FileStream source = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (!WriteFromStream(destination, source, ref position, totalSize))
                    {
                        // Aborting the request cancels the partly sent body. The request is still
                        // returned to the caller.
                        request.Abort();
                        return request;
                    }
                }

                WriteFromBytes(destination, _helper.GetClosingBytes(), ref position, totalSize);
            }

            return request;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // The event is raised only when there are subscribers.
            if (PropertyChanged == null)
                return;
            PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
