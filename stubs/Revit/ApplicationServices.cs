// Stand-in for Autodesk.Revit.ApplicationServices and the event arguments of Autodesk.Revit.DB.Events and
// Autodesk.Revit.UI.Events (RevitAPI.dll and RevitAPIUI.dll ship with Revit; not served): only the members the plug-in
// calls. Host side (not in Revit's API): the public Application constructor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.ApplicationServices
{
    public class Application
    {
        private readonly List<Document> _documents = new();

        public Application() => Documents = new DocumentSet(_documents);

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened;
        public event EventHandler<DocumentChangedEventArgs> DocumentChanged;

        /// <summary>
        /// Fixed strings, whatever the host is; Revit reports the version and build that are
        /// actually running.
        /// </summary>
        public string VersionNumber => "2025";
        public string VersionName => "Autodesk Revit 2025";
        public string VersionBuild => "25.0.0.0";
        public DocumentSet Documents { get; }
        internal UI.UIApplication UIApplication { get; set; }

        /// <summary>Opens a project file (or a cloud path "Autodesk Docs://..."); a missing local file opens as a new, empty model at that path.</summary>
        public Document OpenDocumentFile(string fileName)
        {
            var document = new Document(this, fileName);
            _documents.Add(document);
            DocumentOpened?.Invoke(this, new DocumentOpenedEventArgs(document, RevitAPIEventStatus.Succeeded));
            return document;
        }

        /// <summary>
        /// The template file name is ignored and the new model always starts empty, named from the
        /// count of open documents (with two open it is Project3); Revit builds the new project
        /// from the template file it is given.
        /// </summary>
        public Document NewProjectDocument(string templateFileName)
        {
            var document = new Document(this, null) { UntitledName = "Project" + (_documents.Count + 1) };
            _documents.Add(document);
            return document;
        }

        internal void Remove(Document document) => _documents.Remove(document);
        internal void RaiseDocumentChanged(DocumentChangedEventArgs e) => DocumentChanged?.Invoke(this, e);
    }

    public class ControlledApplication
    {
        private readonly Application _application;
        internal ControlledApplication(Application application) => _application = application;

        public string VersionNumber => _application.VersionNumber;
        public string VersionName => _application.VersionName;
        public string VersionBuild => _application.VersionBuild;

        public event EventHandler<DocumentOpenedEventArgs> DocumentOpened
        {
            add => _application.DocumentOpened += value;
            remove => _application.DocumentOpened -= value;
        }
    }

    public class DocumentSet : IEnumerable<Document>
    {
        private readonly List<Document> _documents;
        internal DocumentSet(List<Document> documents) => _documents = documents;
        public int Size => _documents.Count;
        public bool IsEmpty => _documents.Count == 0;
        public IEnumerator<Document> GetEnumerator() => _documents.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public class DocumentOpenedEventArgs : EventArgs
    {
        internal DocumentOpenedEventArgs(Document document, RevitAPIEventStatus status) { Document = document; Status = status; }
        public Document Document { get; }
        public RevitAPIEventStatus Status { get; }
    }

    public class DocumentClosingEventArgs : EventArgs
    {
        internal DocumentClosingEventArgs(Document document) => Document = document;
        public Document Document { get; }
    }

    public class DocumentChangedEventArgs : EventArgs
    {
        private readonly UpdaterData _data;
        private readonly string _transactionName;

        internal DocumentChangedEventArgs(Transaction transaction)
        {
            _data = new UpdaterData(transaction);
            _transactionName = transaction.Name;
        }

        public Document GetDocument() => _data.GetDocument();
        public ICollection<ElementId> GetAddedElementIds() => _data.GetAddedElementIds();
        public ICollection<ElementId> GetModifiedElementIds() => _data.GetModifiedElementIds();
        public ICollection<ElementId> GetDeletedElementIds() => _data.GetDeletedElementIds();
        public ICollection<string> GetTransactionNames() => new List<string> { _transactionName };
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }

    public class ThemeChangedEventArgs : EventArgs { }

    public class ViewActivatingEventArgs : EventArgs
    {
        internal ViewActivatingEventArgs(View currentActiveView, View newActiveView) { CurrentActiveView = currentActiveView; NewActiveView = newActiveView; }
        public View CurrentActiveView { get; }
        public View NewActiveView { get; }
        public Document Document => NewActiveView.Document;
    }

    public class ViewActivatedEventArgs : EventArgs
    {
        internal ViewActivatedEventArgs(View previousActiveView, View currentActiveView) { PreviousActiveView = previousActiveView; CurrentActiveView = currentActiveView; }
        public View PreviousActiveView { get; }
        public View CurrentActiveView { get; }
        public Document Document => CurrentActiveView.Document;
    }

    public class DockableFrameVisibilityChangedEventArgs : EventArgs
    {
        internal DockableFrameVisibilityChangedEventArgs(DockablePaneId paneId, bool shown) { PaneId = paneId; DockableFrameShown = shown; }
        public DockablePaneId PaneId { get; }
        public bool DockableFrameShown { get; }
    }
}
