/*
 * Records per-clash-test distillation metrics: clash and group counts before and after, execution
 * and copy durations, and a summary of the rules applied. DistillationLogger fills one
 * DistillationLog for a given test name. The caller records the starting distillate, wraps
 * execution and copying in their timers, and records the ending distillate and the test settings.
 * Each stop method needs its matching start method to have run first.
 */
using Autodesk.Navisworks.Api.ComApi;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging
{
    public class DistillationLog

    {
        public string TestName { get; set; }
        public DistillRulesForLogging DistillRules { get; set; }

        public int NumIndividualClashesBefore { get; set; }
        public int NumIndividualClashesAfter { get; set; }

        public int NumClashGroupsBefore { get; set; }
        public int NumClashGroupsAfter { get; set; }

        /// <summary>
        /// Both durations are milliseconds taken from the Stopwatch elapsed time.
        /// </summary>
        public int DurationOfExecution { get; set; }
        public int DurationOfCopy { get; set; }

        public class DistillRulesForLogging
        {
            public string[] GroupingModelNames { get; set; }
            public int Distance { get; set; }
            public bool MaintainGroups { get; set; }
            public bool IgnoreReviewed { get; set; }
            public bool IgnoreApproved { get; set; }
        }
    }

    public class DistillationLogger
    {
        private Stopwatch executionTimer;
        private Stopwatch copyExecutionTimer;

        public DistillationLogger(string testName)
        {
            DistillationLog = new DistillationLog();
            DistillationLog.TestName = testName;
        }

        public DistillationLog DistillationLog { get; private set; }

        public void AddStartingDistillate(Distillate distillate)
        {
            // The before count adds immutable and individual clashes, e.g. 5 immutable plus 20
            // individual gives 25.
            DistillationLog.NumIndividualClashesBefore = distillate.ImmutableClashes.Count + distillate.IndividualClashes.Count;
            DistillationLog.NumClashGroupsBefore = distillate.ClashGroups.Count;
        }

        public void AddEndingDistillate(Distillate distillate)
        {
            // The after count uses only ImmutableClashes, so any individual clashes left in the
            // distillate are not counted.
            DistillationLog.NumIndividualClashesAfter = distillate.ImmutableClashes.Count;
            DistillationLog.NumClashGroupsAfter = distillate.ClashGroups.Count;
        }

        public void StartExecutionTimer()
        {
            executionTimer = new Stopwatch();
            executionTimer.Start();
        }

        public void StopExecutionTimer()
        {
            // If StartExecutionTimer has not run, executionTimer is null here.
            executionTimer.Stop();
            DistillationLog.DurationOfExecution = (int)executionTimer.ElapsedMilliseconds;
        }

        public void StartCopyExecutionTimer()
        {
            copyExecutionTimer = new Stopwatch();
            copyExecutionTimer.Start();
        }

        public void StopCopyExecutionTimer()
        {
            copyExecutionTimer.Stop();
            DistillationLog.DurationOfCopy = (int)copyExecutionTimer.ElapsedMilliseconds;
        }

        public void AddClashTestModel(DistillSettings.ClashTestSettings settings)
        {
            DistillationLog.DistillRulesForLogging distillRule = new DistillationLog.DistillRulesForLogging()
            {
                Distance = (int)settings.SliderSetting,
                MaintainGroups = !settings.RegroupReviewed && !settings.RegroupNew && !settings.RegroupApproved && !settings.RegroupActive,
                IgnoreApproved = !settings.RegroupApproved,
                IgnoreReviewed = !settings.RegroupReviewed,
                GroupingModelNames = new List<string>(settings.ModelNamesMostLikelyToMove).ToArray()
            };

            DistillationLog.DistillRules = distillRule;
        }
    }
}
