/*
 * Holds a file or folder item from JSON together with its ancestor folders.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Api.Models
{
    public class SelfAndAncestors
    {
        [JsonProperty("file_self")]
        public File FileSelf { get; set; }

        [JsonProperty("folder_self")]
        public Folder FolderSelf { get; set; }

        /// <summary>
        /// Json.NET fills this private field through the attribute, and it starts empty, so
        /// Ancestors is empty when the key is absent.
        /// </summary>
        [JsonProperty("ancestors")]
        private List<Folder> _ancestors = new List<Folder>();

        public IEnumerable<Folder> Ancestors
        {
            get { return _ancestors; }
        }
    }
}
