/*
 * Provides the Navisworks plugin that opens the Distill dialog and publishes Distill performance
 * logs in the background. The constructor creates a blocking queue of DistillLog records and
 * starts a background task that takes each record in turn and writes it to the plugin host log.
 * Execute clears the clash selection and keeps a progress indicator up while it builds the dialog.
 * It then parents the dialog to the Navisworks main window and shows it modally.
 */
using System.Drawing.Drawing2D;
using System.Linq;

using Autodesk.Navisworks.Api;
using Autodesk.Navisworks.Api.Plugins;
using Application = Autodesk.Navisworks.Api.Application;
using System.Windows.Interop;
using System.Windows;
using Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging;
using System.Collections.Concurrent;
using BlockingCollection = System.Collections.Concurrent.BlockingCollection<Veldalin.Plugins.Navisworks.ClashManager.Distill.Logging.DistillLog>;

namespace Veldalin.Plugins.Navisworks.ClashManager.Distill
{
    [Plugin("Veldalin.Plugins.Navisworks.Distill", "PRCR")]
    public class DistillPlugin : CustomPlugin
    {
        /// <summary>
        /// The background loop keeps the instance it was handed, so a collection assigned here
        /// later is never drained by it.
        /// </summary>
        public BlockingCollection DistillLogs { get; set; }

        public DistillPlugin()
        {
            DistillLogs = new BlockingCollection();
            // Run background task to publish DistillLogs after construction
            System.Threading.Tasks.Task.Run(() => PublishLogs(DistillLogs));
        }

        public int Execute(params string[] parameters)
        {
            ClashDetective.DeselectAnySelectedClashes();

            Application.BeginProgress("Loading", "Analyzing Clash Tests");

            DistillDialog dialog;
            try
            {
                dialog = new DistillDialog();
                dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

                WindowInteropHelper f = new WindowInteropHelper(dialog);
                // Setting the native owner lets CenterOwner place the dialog over the Navisworks
                // window and keeps it tied to that window.
                f.Owner = Application.Gui.MainWindow.Handle;
            }
            finally
            {
                // This sits in finally so the progress indicator closes even if building the
                // dialog throws.
                Application.EndProgress();
            }

            dialog.ShowInTaskbar = false;
            dialog.ShowDialog();

            return 0;
        }

        public void PublishLogs(BlockingCollection bin)
        {
            // Take blocks until an item arrives, so the loop ends only once adding is marked
            // complete and the queue is empty.
            while (!bin.IsCompleted)
            {
                var data = bin.Take();
                PluginHost.Log.Info("Distill performance log {@data}", new object[] { data });
            }
        }
    }
}
