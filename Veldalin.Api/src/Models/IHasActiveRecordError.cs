using System.Collections.Generic;

namespace Veldalin.Api.Models
{
    /// <summary>
    /// Interface for errors by field.
    /// </summary>
    public interface IHasActiveRecordError
    {
        /// <summary>
        /// Maps each field name to the error messages reported for that field.
        /// </summary>
        Dictionary<string, string[]> Errors { get; set; }
    }
}
