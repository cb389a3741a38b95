/*
 * Builds a HeatMapLog when constructed, using the active document's file name, the machine name
 * and the plugin host's product details. It then fills the log's two duration fields from
 * stopwatch timings. Each Start method creates a new Stopwatch, so each Stop call needs its
 * matching Start first, or its field is still null.
 */
using System;
using System.Diagnostics;
using System.IO;
using Autodesk.Navisworks.Api;

namespace Veldalin.Plugins.Navisworks.ClashManager.HeatMap.Logging
{
    public class HeatMapLogger
    {
        private Stopwatch _usageTimer;
        private Stopwatch _executionTimer;

        public HeatMapLogger()
        {
            // Company and User start as empty strings, and nothing in this class sets them later.
            HeatMapLog = new HeatMapLog
            {
                ModelName = Path.GetFileName( Autodesk.Navisworks.Api.Application.ActiveDocument.FileName ),
                LoggingComputerName = Environment.MachineName,
                Company = "",
                User = "",
                ProductName = PluginHost.ProductName,
                ProductVersion = PluginHost.ProductVersion
            };
        }

        public HeatMapLog HeatMapLog { get; private set; }

        public void StartUsageTimer()
        {
            _usageTimer = new Stopwatch();
            _usageTimer.Start();
        }

        public void StopUsageTimer()
        {
            _usageTimer.Stop();
            // The elapsed milliseconds are cast to int. Beyond int.MaxValue milliseconds, about
            // 24.8 days, the value wraps around in an unchecked context.
            HeatMapLog.DurationOfUse = (int)_usageTimer.ElapsedMilliseconds;
        }

        public void StartExecutionTimer()
        {
            _executionTimer = new Stopwatch();
            _executionTimer.Start();
        }

        public void StopExecutionTimer()
        {
            _executionTimer.Stop();
            HeatMapLog.DurationOfExecution = (int)_executionTimer.ElapsedMilliseconds;
        }
    }
}
