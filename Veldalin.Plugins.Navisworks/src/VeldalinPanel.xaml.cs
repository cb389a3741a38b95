using System;
using System.Windows;
using System.Windows.Controls;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Core;
using VeldalinWebView = Veldalin.Plugins.VeldalinWebView;

namespace Veldalin.Plugins
{
  /// <summary>
  /// Base class for Veldalin-built plugins. Exposes a VeldalinWebView which is initialized and
  /// disposed with the control. This base class also registers the panel with Veldalin messaging
  /// while it is loaded.
  /// </summary>
  public abstract partial class VeldalinPanel : UserControl, IDisposable
  {
    private bool _disposedValue;

    private bool _recreateWebViewOnLoad;

    protected VeldalinWebView _webView1;

    protected VeldalinPanel()
    {
      InitializeComponent();
    }

    /// <summary>
    /// This is called when the WebView2 control has been initialized and is ready for
    /// interaction.
    /// </summary>
    /// <param name="sender">The sender object.</param>
    /// <param name="e">Not used.</param>
    protected abstract void HandleWebViewReady( object sender, EventArgs e );

    /// <summary>
    /// Public convenience function that disposes a VeldalinWebView.
    /// </summary>
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }

    /// <summary>
    /// Convenience function that can be called in the constructor to create a Veldalin WebView
    /// within the plugin.
    /// </summary>
    public void InitializeWebView()
    {
      // A second call while a control exists does nothing, so the panel never holds more than one
      // browser.
      if ( _webView1 is null )
      {
        _webView1 = new VeldalinWebView();
        _webView1.CoreWebView2InitializationCompleted += HandleWebViewInitializationCompleted;
        _webView1.Ready += HandleWebViewReady;

        PageRoot.Children.Add( _webView1 );
      }
    }

    /// <summary>
    /// Convenience function that removes the Veldalin WebView from the plugin and disposes it.
    /// </summary>
    public void UninitializeWebView()
    {
      if ( _webView1 is not null )
      {
        // Take the control out of the visual tree before disposing it, so the page never shows a
        // disposed browser.
        PageRoot.Children.Remove( _webView1 );
        _webView1.Dispose();
        _webView1 = null;
      }
    }

    /// <summary>
    /// This virtual method allows the implementation to handle freeing resources.
    /// </summary>
    /// <param name="disposing">True to dispose of resources; otherwise, false.</param>
    protected virtual void Dispose( bool disposing )
    {
      // Repeated Dispose calls do nothing after the first.
      if ( !_disposedValue )
      {
        if ( disposing )
        {
          _webView1?.Dispose();
          _webView1 = null;
        }

        _disposedValue = true;
      }
    }

    private void HandleWebViewInitializationCompleted(
      object sender,
      CoreWebView2InitializationCompletedEventArgs e
    )
    {
      // The handler is one-shot, so it is detached at once; a control rebuilt after a process
      // failure attaches its own handler in InitializeWebView.
      _webView1.CoreWebView2InitializationCompleted -= HandleWebViewInitializationCompleted;
      // This will be true if the WebView2 runtime is installed and initialization succeeded.
      if ( e.IsSuccess )
      {
        // Handles recovery of issues with the external WebView2 process.
        _webView1.CoreWebView2.ProcessFailed += HandleWebViewProcessFailed;
      }
      else if ( e.InitializationException is not null )
      {
        // Used for logging an issue with WebView2 initialization.
        PluginHost.Log.Warn( e.InitializationException );
      }
    }

    private void HandleWebViewProcessFailed(
      object sender,
      CoreWebView2ProcessFailedEventArgs e
    )
    {
      // Reload the browser view if only a render process has exited.
      if ( e.ProcessFailedKind is CoreWebView2ProcessFailedKind.RenderProcessExited or
           CoreWebView2ProcessFailedKind.FrameRenderProcessExited )
      {
        // A render process exit leaves the browser process alive, so reloading the page is enough.
        _webView1.CoreWebView2.Reload();
      }
      else
      {
        // Full recovery for the other cases can be encapsulated here.
        UninitializeWebView();
        // Order matters: UninitializeWebView sets the field to null, and only then does
        // InitializeWebView build a new control instead of doing nothing.
        InitializeWebView();
      }
    }

    private void HandlePanelUnloaded( object sender, RoutedEventArgs e )
    {
      // This undoes RegisterAll from HandlePanelLoaded, so the messenger keeps no registrations
      // for a panel that is not shown.
      PluginHost.Messenger.UnregisterAll( this );
      _recreateWebViewOnLoad = _webView1 is not null;
      UninitializeWebView();
    }

    private void HandlePanelLoaded( object sender, RoutedEventArgs e )
    {
      PluginHost.Messenger.RegisterAll( this );
      if ( _recreateWebViewOnLoad && !_disposedValue )
      {
        _recreateWebViewOnLoad = false;
        InitializeWebView();
      }
    }
  }
}
