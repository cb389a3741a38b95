/*
 * Builds one session-wide DistillLog at construction. It fills in the active document's file name,
 * the machine name and the host product name and version, and leaves company and user empty. A
 * caller starts and then stops the usage timer to record elapsed milliseconds, and appends each
 * per-test DistillationLog as it is produced.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Bugsnag;
using LaunchDarkly.Sdk;
using Veldalin.Plugins.Navisworks.ClashManager.Distill;
using Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging;
using Veldalin.Plugins.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging
{
    public class DistillLogger
    {
        private Stopwatch _usageTimer;

        public DistillLogger()
        {
            DistillLog = new DistillLog()
            {
                DistilledTests = new List<DistillationLog>(),
                ModelName = Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName),
                LoggingComputerName = Environment.MachineName,
                Company = "",
                User = "",
                ProductName = PluginHost.ProductName,
                ProductVersion = PluginHost.ProductVersion
            };
        }

        public DistillLog DistillLog { get; private set; }

        public void StartDistillUsageTimer()
        {
            _usageTimer = new Stopwatch();
            _usageTimer.Start();
        }
        public void StopDistillUsageTimer()
        {
            // StartDistillUsageTimer must run first, or _usageTimer is still null here.
            _usageTimer.Stop();
            DistillLog.DurationOfUse = (int)_usageTimer.ElapsedMilliseconds;
        }

        public void AddDistillationLog(DistillationLog distillationLog)
        {
            DistillLog.DistilledTests.Add(distillationLog);
        }
    }
}
