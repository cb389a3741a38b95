using Autodesk.Navisworks.Api.ComApi;
using System.Collections.Generic;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging
{
    /// <summary>
    /// A log of the clash distillation process
    /// </summary>
    public class DistillLog
    {
        /// <summary>
        /// DistilledTests starts empty so callers can add to it without a null check.
        /// </summary>
        public DistillLog()
        {
            DistilledTests = new List<DistillationLog>();
        }

        /// <summary>
        /// Name of the computer the distill ran on
        /// Not for phishing, this data originates from .NET classes that query the computer.
        /// </summary>
        public string LoggingComputerName { get; set; }

        /// <summary>
        /// Name of the current user.
        /// Not for phishing, this data originates from .NET classes that query the computer.
        /// </summary>
        public string User { get; set; }

        /// <summary>
        /// Name of the user's company.
        /// Not for phishing, this data originates from .NET classes that query the computer.
        /// </summary>
        public string Company { get; set; }

        /// <summary>
        /// Name of the Execution model
        /// </summary>
        public string ModelName { get; set; }

        /// <summary>
        /// Collection of DistillLogs created from individual test distillations
        /// </summary>
        public List<DistillationLog> DistilledTests { get; set; }

        /// <summary>
        /// Times in miliseconds
        /// </summary>
        public int DurationOfUse { get; set; }
        /// <summary>
        /// Filled from PluginHost when the log is created.
        /// </summary>
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }
}
