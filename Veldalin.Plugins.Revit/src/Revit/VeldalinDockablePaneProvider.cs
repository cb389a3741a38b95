using System;
using System.Windows.Controls;
using System.Windows.Forms;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using CommunityToolkit.Mvvm.Messaging;
using Document = Autodesk.Revit.DB.Document;

namespace Veldalin.Plugins.Revit;

/// <summary>
/// Base provider for a docked pane hosting one T panel; it tears down and restarts the panel's web
/// view as views, documents and pane visibility change.
/// </summary>
public abstract class VeldalinDockablePaneProvider<T>: IDisposable, IDockablePaneProvider, IFrameworkElementCreator where T: VeldalinPanel, new()
{
    private bool _disposedValue;
    private Document _document;

    private T _panel;

    protected abstract PanelType PanelType { get; }

    protected VeldalinDockablePaneProvider(UIApplication app)
    {
        PluginHost.Messenger.RegisterAll(this);

        app.ViewActivating      += HandleApplicationViewActivating;
        app.ViewActivated       += HandleApplicationViewActivated;
        app.DockableFrameVisibilityChanged += HandleDockableFrameVisibilityChanged;
    }

    public System.Windows.FrameworkElement CreateFrameworkElement()
    {
        // Destroy the web view instance if exists.
        if (_panel is { } panel)
        {
            panel.UninitializeWebView();
            _panel = null;
        }

        // Any earlier panel's web view is released first, so a repeated creation request never
        // leaves two live web views.
        _panel = CreatePanel();

        var dockPanel = new DockPanel();
        dockPanel.Children.Add(_panel);

        return new Page
        { 
            Content = dockPanel
        };
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public void SetupDockablePane(DockablePaneProviderData data)
    {
        data.FrameworkElementCreator  = this;
        data.InitialState             = new DockablePaneState()
        {
            DockPosition = DockPosition.Right,
            MinimumWidth = 360,
        };
        // The pane stays hidden until shown explicitly.
        data.VisibleByDefault = false;
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!_disposedValue)
        {
            if (disposing)
            {
                switch (_panel)
                {
                    // ReSharper disable once MergeIntoPattern
                    case VeldalinPanel panel:
                        panel.UninitializeWebView();
                        break;
                }

                PluginHost.Messenger.UnregisterAll(this);
            }

            // Later calls do nothing, so the web view is released and the messenger unregistered
            // only once.
            _disposedValue = true;
        }
    }

    protected virtual void OnApplicationViewActivated(UIApplication app) { }

    private void HandleApplicationViewActivating(object sender, ViewActivatingEventArgs e)
    {
        // The application maintains a single Document object for each model file opened
        // within the current Revit session, and all the elements of each file are stored within this
        // single document object. So we can check the best by comparing docs in two views.
        RegisterDocument(e.NewActiveView.Document);
        // A null document, or a title differing from the current view's, means the active document
        // is changing, so the web view is stopped before the switch.
        if (e.NewActiveView.Document is null ||
            e.CurrentActiveView?.Document.Title != e.NewActiveView.Document.Title)
        {
            switch (_panel)
            {
                // ReSharper disable once MergeIntoPattern
                case VeldalinPanel panel:
                    panel.UninitializeWebView();
                    break;
            }
        }
    }
        
    private void HandleApplicationViewActivated(object sender, ViewActivatedEventArgs e)
    {
        // Subclasses can hook this to know when views have changed.
        var uiApp = sender as UIApplication;
        OnApplicationViewActivated(uiApp);

        // Restarts the web view after a document change; a null previous view, as on the first
        // activation, also counts as a change.
        if (e.PreviousActiveView?.Document.Title != e.CurrentActiveView.Document.Title)
        {
            switch (_panel)
            {
                // ReSharper disable once MergeIntoPattern
                case VeldalinPanel panel:
                    panel.InitializeWebView();
                    break;
            }
        }
    }

    private void HandleDockableFrameVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs e)
    {
        if (e.DockableFrameShown)
        {
            switch (_panel)
            {
                // ReSharper disable once MergeIntoPattern
                case VeldalinPanel panel:
                    panel.InitializeWebView();
                    break;
            }
        }

        // Sent on both show and hide; the message carries only the panel type.
        PluginHost.Messenger.Send(new PanelVisibilityChangedMessage { PanelType = PanelType });
    }

    private void HandleDocumentClosing(object sender, DocumentClosingEventArgs e)
    {
        // When only opened document is closed.
        if (e.Document.Application.Documents.Size == 1)
        {
            // The closing document is still counted here, so a size of 1 means the last document
            // is closing.
            _document.DocumentClosing -= HandleDocumentClosing;
            _document = null;

            switch (_panel)
            {
                // ReSharper disable once MergeIntoPattern
                case VeldalinPanel panel:
                    panel.UninitializeWebView();
                    break;
            }
        }
    }

    private void RegisterDocument(Document document)
    {
        // Clean up old document.
        if (_document is not null)
        {
            // HandleDocumentClosing doesn't seem to be getting called when all Revit documents are being closed.
            // @see https://forums.autodesk.com/t5/revit-api-forum/documentclosing-event-handler-isn-t-called/m-p/10782292
            _document.DocumentClosing -= HandleDocumentClosing;
        }

        // Only one document is tracked at a time; the old handler is detached first so no document
        // keeps it.
        _document = document;

        // Register new document.
        if (_document is not null)
        {   
            _document.DocumentClosing += HandleDocumentClosing;
        }
    }

    private static T CreatePanel()
    {
        return Activator.CreateInstance<T>();
    }
}
