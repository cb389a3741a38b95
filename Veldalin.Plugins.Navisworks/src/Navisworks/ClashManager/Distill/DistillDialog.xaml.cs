/*
 * Lists the active document's clash tests, each wrapped with its stored distill settings. The
 * ticked ones go through the Distiller in turn: classify, optionally extract resolved clashes,
 * distill, then copy back. Afterwards all settings are saved to the Navisworks database and the
 * window closes. A usage timer runs from construction until the window closes, and the log is then
 * handed to the plugin.
 */
using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Clash;
using Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging;
using Veldalin.Plugins.Navisworks.ClashManager.Settings;
using Veldalin.Plugins.Navisworks.ClashManager.Viewpoints;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    /// <summary>
    /// Lists the document's clash tests; Distill groups the results of the ticked ones with their stored distill settings,
    /// writes the groups back to Clash Detective and sends a usage log through <see cref="DistillPlugin.DistillLogs"/>.
    /// </summary>
    public partial class DistillDialog : Window
    {
        private readonly DistillSettings _settings;
        private readonly List<ClashTestViewModel> _tests;
        private readonly DistillLogger _logger = new DistillLogger();

        public DistillDialog()
        {
            InitializeComponent();

            _settings = DistillUtil.GetDistillSettingsFromNavisworkDatabase();
            // Only ClashTest entries are listed; GetClashTestSetting matches stored settings by
            // display name.
            _tests = Application.ActiveDocument.GetClash().TestsData.Tests.OfType<ClashTest>()
                .Select(test => new ClashTestViewModel(test, DistillUtil.GetClashTestSetting(test.DisplayName, _settings)))
                .ToList();
            TestList.ItemsSource = _tests;

            _logger.StartDistillUsageTimer();
            // Runs on every close, after Distill or on cancel, so the timer always stops.
            Closed += (_, _) => PublishLog();
        }

        private void DistillClick(object sender, RoutedEventArgs e)
        {
            // Read once for all tests; if the model has no settings, a default SettingsModel
            // decides.
            var extractResolved = (SettingsModel.GetSettingsForActiveModel() ?? new SettingsModel()).ExtractResolvedClashes;

            foreach (var test in _tests.Where(x => x.IsSelected))
            {
                var watch = Stopwatch.StartNew();
                // The before counts come from the classified result, ahead of extraction and
                // distilling.
                var distiller = new Distiller(test.DisplayName, test.Settings, test.NavisClashTest.MergeComposites);
                var distillate = distiller.ClassifyTestResults(test.NavisClashTest);
                var log = new DistillationLog
                {
                    TestName = test.DisplayName,
                    NumIndividualClashesBefore = distillate.IndividualClashes.Count,
                    NumClashGroupsBefore = distillate.ClashGroups.Count,
                };

                if (extractResolved)
                {
                    distillate = distiller.ExtractResolvedClashes(distillate);
                }

                // A fresh cache for each test, passed by ref so that Distill can fill or replace
                // it.
                var cachedSetItems = new Dictionary<SelectionSet, ModelItemCollection>();
                distillate = distiller.Distill(distillate, out var maxGroupNumber, ref cachedSetItems);
                // A null distillate skips the test: nothing is copied or logged, and its settings
                // are not updated.
                if (distillate == null)
                {
                    continue;
                }

                // Execution time covers classify, extraction and distill; the restart makes the
                // copy timed on its own.
                log.DurationOfExecution = (int)watch.ElapsedMilliseconds;
                watch.Restart();
                distiller.CopyDistillateToClashDetective(test.NavisClashTest, distillate);
                log.DurationOfCopy = (int)watch.ElapsedMilliseconds;
                log.NumIndividualClashesAfter = distillate.IndividualClashes.Count;
                log.NumClashGroupsAfter = distillate.ClashGroups.Count;
                _logger.AddDistillationLog(log);

                // The numbering continues from here on the next run; a test without stored settings gets them now.
                test.Settings.MaxNumberUsed = maxGroupNumber;
                if (!_settings.TestSettings.Contains(test.Settings))
                {
                    _settings.TestSettings.Add(test.Settings);
                }
            }

            // Settings are saved even when no test was ticked or every ticked test was skipped.
            DistillUtil.SaveDistillSettingsToNavisworksDatabase(_settings);
            Close();
        }

        private void PublishLog()
        {
            _logger.StopDistillUsageTimer();
            // The log reaches the plugin only when its record is found and at least one test was
            // distilled.
            if (PluginHost.GetPluginRecord("Veldalin.Plugins.Navisworks.Distill") is DistillPlugin plugin && _logger.DistillLog.DistilledTests.Count > 0)
            {
                plugin.DistillLogs.Add(_logger.DistillLog);
            }
        }
    }
}
