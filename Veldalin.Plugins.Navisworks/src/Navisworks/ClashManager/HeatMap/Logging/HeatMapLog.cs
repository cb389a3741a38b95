/*
 * Data record for one heat map usage log entry. It holds the machine, user, company and model
 * names, the product name and version, and the usage and execution durations in milliseconds.
 */
namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap.Logging
{
    public class HeatMapLog
    {
        public string LoggingComputerName { get; set; }
        public string User { get; set; }
        public string Company { get; set; }
        public string ModelName { get; set; }
        public int DurationOfUse { get; set; }
        public int DurationOfExecution { get; set; }
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
    }
}
