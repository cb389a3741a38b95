namespace Veldalin.Api.Models
{
    /// <summary>
    /// The response schema for Veldalin.Api sync operations
    /// </summary>
    /// <typeparam name="T">The server type to sync as</typeparam>
    public class SyncResponse<T>
    {
        /// <summary>
        /// Either list may be null when the key is absent, so check before enumerating.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("entities")]
        public System.Collections.Generic.IList<T> Entities
        {
            get;
            set;
        }

        /// <summary>
        /// Holds per-entity failures, so a response can carry both synced entities and errors.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("errors")]
        public System.Collections.Generic.IList<Veldalin.Api.Models.Error> Errors
        {
            get;
            set;
        }
    }
}
