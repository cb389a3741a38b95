using System.IO;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// A file sent as multipart form fields "file[...]"; <see cref="Data"/> is the file's content.
    /// </summary>
    public class FileBody
    {
        public long? ParentId { get; set; }

        public string Name { get; set; }

        public bool? IsTracked { get; set; }

        public bool? ExplicitPermissions { get; set; }

        public string Description { get; set; }

        public bool? UniqueName { get; set; }

        public string UploadUuid { get; set; }

        public FileStream Data { get; set; }
    }
}
