/*
 * Collects usage statistics for one Orient session. OrientLogger fills an OrientLog record with
 * the machine name and host product details when it is constructed, then adds elapsed times and
 * counts as callers invoke its methods. Each Start timer call must come before its matching Stop
 * call, because Stop reads the Stopwatch that Start created.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Autodesk.Navisworks.Api;
using System.Web.UI.WebControls;
using Autodesk.Navisworks.Api.Plugins;

namespace Veldalin.Plugins.Navisworks.ClashManager.Orient.Logging
{
  public class OrientLog
  {
    public OrientLog()
    {

    }
    public string LoggingComputerName { get; set; }
    public string ModelName { get; set; }
    public int DurationOfUse { get; set; }
    public int DurationOfExecution { get; set; }
    public int NumModelItems { get; set; }
    public int NumUniqueModels { get; set; }
    public string User { get; set; }
    public string Company { get; set; }
    public string ProductName { get; set; }
    public string ProductVersion { get; set; }
  }

  public class OrientLogger
  {
    private Stopwatch _usageTimer;
    private Stopwatch _executionTimer;
    public OrientLog OrientLog { get; private set; }

    public OrientLogger()
    {
      // Company and User start as empty strings, and no method in this class sets them later.
      OrientLog = new OrientLog()
      {
        LoggingComputerName = Environment.MachineName,
        Company = "",
        User = "",
        ProductName = PluginHost.ProductName,
        ProductVersion = PluginHost.ProductVersion
      };
    }

    public void StartUsageTimer()
    {
      // A new Stopwatch is made on every call, so starting again throws away any earlier usage
      // timing.
      _usageTimer = new Stopwatch();
      _usageTimer.Start();

    }

    public void StopUsageTimer()
    {
      _usageTimer.Stop();
      // The cast to int holds durations up to int.MaxValue milliseconds, which is about 24.8 days.
      OrientLog.DurationOfUse = (int)_usageTimer.ElapsedMilliseconds;
    }

    public void StartExecutionTimer()
    {
      _executionTimer = new Stopwatch();
      // Only the file name is kept, with the directory removed, so C:\Projects\Site.nwd is logged
      // as Site.nwd. It is captured when execution starts.
      OrientLog.ModelName = Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName);
      _executionTimer.Start();
    }

    public void StopExecutionTimer()
    {
      _executionTimer.Stop();
      OrientLog.DurationOfExecution = (int)_executionTimer.ElapsedMilliseconds;
    }

    public void SetNumberOfUniqueModels(int count)
    {
      OrientLog.NumUniqueModels = count;
    }

    public void SetNumberOfModelItems(int count)
    {
      OrientLog.NumModelItems = count;
    }     
  }
}
