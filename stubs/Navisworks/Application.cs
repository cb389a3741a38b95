// Stand-in for Autodesk.Navisworks.Api (Navisworks ships it; not served): the Application entry point, progress and
// file-resolution events, only the members the plug-in calls. The host program drives it through NavisworksHost.
using System;
using System.Collections.Generic;
using System.Drawing;
using Autodesk.Navisworks.Api.Plugins;

namespace Autodesk.Navisworks.Api
{
    public static class Application
    {
        private static readonly List<Bitmap> RegisteredBitmaps = new List<Bitmap>();
        private static Document _mainDocument;

        public static Document MainDocument => _mainDocument;
        public static Document ActiveDocument => _mainDocument;
        public static ApplicationGui Gui { get; } = new ApplicationGui();
        public static ApplicationOptions Options { get; } = new ApplicationOptions();
        public static ApplicationPlugins Plugins { get; } = new ApplicationPlugins();
        public static ApplicationBim360 Bim360 { get; } = new ApplicationBim360();
        public static Progress CurrentProgress { get; private set; }

        public static event EventHandler<EventArgs> Idle;
        public static event EventHandler<EventArgs> MainDocumentChanging;
        public static event EventHandler<EventArgs> MainDocumentChanged;
        public static event EventHandler<FileResolvingEventArgs> FileResolving;
        public static event EventHandler<FileInteractiveResolvingEventArgs> FileInteractiveResolving;

        public static Progress BeginProgress() => BeginProgress(string.Empty, string.Empty);
        public static Progress BeginProgress(string title) => BeginProgress(title, title);

        public static Progress BeginProgress(string title, string message)
        {
            CurrentProgress = new Progress(title, message);
            return CurrentProgress;
        }

        public static void EndProgress() => CurrentProgress = null;

        /// <summary>Registers a bitmap for Graphics.Bitmap and returns its index.</summary>
        public static int RegisterBitmap(Bitmap bitmap)
        {
            RegisteredBitmaps.Add(bitmap);
            return RegisteredBitmaps.Count - 1;
        }

        internal static Bitmap GetRegisteredBitmap(int index) => index >= 0 && index < RegisteredBitmaps.Count ? RegisteredBitmaps[index] : null;

        internal static void SetMainDocument(Document document)
        {
            MainDocumentChanging?.Invoke(null, EventArgs.Empty);
            _mainDocument = document;
            MainDocumentChanged?.Invoke(null, EventArgs.Empty);
        }

        internal static void RaiseIdle() => Idle?.Invoke(null, EventArgs.Empty);

        /// <summary>Asks the handlers where a missing file reference is; null when none resolves it.</summary>
        internal static string ResolveFile(string fileReference, bool toOpen)
        {
            var args = new FileResolvingEventArgs(fileReference, toOpen);
            FileResolving?.Invoke(null, args);
            if (args.Handled)
                return args.ResolvedFileName;
            var interactive = new FileInteractiveResolvingEventArgs(fileReference);
            FileInteractiveResolving?.Invoke(null, interactive);
            return interactive.Handled && interactive.Response == FileResolutionResponse.Resolved ? interactive.ResolvedFileName : null;
        }
    }

    public class ApplicationGui
    {
        public MainWindowHandle MainWindow { get; } = new MainWindowHandle();
    }

    public class MainWindowHandle : System.Windows.Forms.IWin32Window
    {
        /// <summary>
        /// The handle stays zero unless set, unlike Navisworks, where it is the handle of the main
        /// window.
        /// </summary>
        public IntPtr Handle { get; set; }
    }

    public class ApplicationOptions
    {
        public GridsOptions Grids { get; } = new GridsOptions();
    }

    public class GridsOptions
    {
        public bool Enabled { get; set; } = true;
    }

    public class ApplicationBim360
    {
        public bool HasAnyBim360ModelOpen { get; set; }
    }

    public class Progress : IDisposable
    {
        public Progress() : this(string.Empty, string.Empty) { }

        internal Progress(string title, string message)
        {
            Title = title;
            Message = message;
        }

        public string Title { get; }
        public string Message { get; private set; }
        public double Fraction { get; private set; }
        public bool IsCanceled { get; private set; }

        /// <summary>Returns false once the user has cancelled.</summary>
        public bool Update(double fraction)
        {
            Fraction = fraction;
            return !IsCanceled;
        }

        public bool Update(double fraction, string message)
        {
            Message = message;
            return Update(fraction);
        }

        public void Cancel() => IsCanceled = true;

        public void Dispose() { }
    }

    public class FileResolvingEventArgs : EventArgs
    {
        public FileResolvingEventArgs(string fileReference, bool resolveToOpen)
        {
            FileReference = fileReference;
            ResolveToOpen = resolveToOpen;
        }

        public string FileReference { get; }
        public bool ResolveToOpen { get; }
        public bool Handled { get; set; }
        public string ResolvedFileName { get; set; }
    }

    public enum FileResolutionResponse
    {
        Resolved,
        Skip,
        Cancel,
    }

    public class FileInteractiveResolvingEventArgs : EventArgs
    {
        public FileInteractiveResolvingEventArgs(string fileReference) => FileReference = fileReference;

        public string FileReference { get; }
        public bool Handled { get; set; }
        public FileResolutionResponse Response { get; set; } = FileResolutionResponse.Skip;
        public string ResolvedFileName { get; set; }
    }

    /// <summary>Resolves file references the way the host does when a document names a file that moved.</summary>
    public class FileReferenceResolver : IDisposable
    {
        public FileReferenceResolution Resolve(string fileReference, bool toOpen) => new FileReferenceResolution(
            NavisworksHost.TryGetLocalFile(fileReference, out var local) ? local : Application.ResolveFile(fileReference, toOpen));

        public void Dispose() { }
    }

    public class FileReferenceResolution
    {
        internal FileReferenceResolution(string fileNameToOpen) => FileNameToOpen = fileNameToOpen;

        public string FileNameToOpen { get; }
        public bool IsResolved => FileNameToOpen != null;
    }
}
