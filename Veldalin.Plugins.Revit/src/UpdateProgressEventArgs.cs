/*
 * Event data holding the download percentage that UpdateManager reports with each progress event.
 */
using System;

namespace Veldalin.Plugins;

class UpdateProgressEventArgs : EventArgs
{
    public UpdateProgressEventArgs(int progress)
    {
        Progress = progress;
    }

    public int Progress { get; set; }
}
