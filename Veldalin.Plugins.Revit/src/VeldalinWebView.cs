/*
 * Hosts the plugin's web pages in a WPF WebView2 control and gives them five host objects for
 * camera, document, elements, host and session access. The constructor starts an asynchronous
 * setup that creates the environment, applies settings, adds the host objects and then checks
 * authentication. If the user is signed out, the control clears cookies and navigates to the
 * authorize URL. Otherwise it raises Ready, as it also does after an OAuth callback has been
 * exchanged for a token and after any network change. Each navigation clears script subscriptions
 * and then adds or removes the host objects depending on the target URI. A failed navigation leads
 * to a local error page.
 */
using System.Net.NetworkInformation;
using System.Text;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Veldalin.Plugins;

public class VeldalinWebView : WebView2, IRecipient<AuthenticationChangedMessage>
{
    /// <summary>
    /// These instances live as long as the control. The same objects are re-added on every
    /// navigation to a plugin page and are disposed only in Dispose.
    /// </summary>
    private readonly CameraHostObject _cameraHostObject = new CameraHostObject();
    private readonly DocumentHostObject _documentHostObject = new DocumentHostObject();
    private readonly ElementsHostObject _elementsHostObject = new ElementsHostObject();
    private readonly HostHostObject _hostHostObject = new HostHostObject();
    private readonly SessionHostObject _sessionHostObject = new SessionHostObject();

    public VeldalinWebView()
    {
        // InitializeAsync is async void, so the constructor returns before CoreWebView2 exists.
        // Until setup finishes, calls that use CoreWebView2?. do nothing.
        InitializeAsync();

        PluginHost.Messenger.RegisterAll(this);

        // Both network events share one handler, and that handler marshals to the dispatcher
        // before raising Ready.
        NetworkChange.NetworkAddressChanged += HandleNetworkChanged;
        NetworkChange.NetworkAvailabilityChanged += HandleNetworkChanged;
    }

    public void Receive(AuthenticationChangedMessage message)
    {
        // A sign-in or sign-out re-runs the check, which ends either on the authorize page or in
        // Ready.
        CheckAuthStatus();
    }

    protected override void Dispose(bool disposing)
    {
        PluginHost.Messenger.UnregisterAll(this);

        NetworkChange.NetworkAddressChanged -= HandleNetworkChanged;
        NetworkChange.NetworkAvailabilityChanged -= HandleNetworkChanged;

        // The host objects are disposed before base.Dispose, while the control is still usable.
        _cameraHostObject.Dispose();
        _documentHostObject.Dispose();
        _elementsHostObject.Dispose();
        _hostHostObject.Dispose();
        _sessionHostObject.Dispose();

        try
        {
            base.Dispose(disposing);
        }
        catch (InvalidCastException)
        {
            // this happens when WebView2 is disposed (Dispose or Revit shutdown)
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private void AddShims()
    {
        // These names are the ones script uses to reach the objects, and RemoveShims must remove
        // the same five names.
        CoreWebView2.AddHostObjectToScript("camera", _cameraHostObject);
        CoreWebView2.AddHostObjectToScript("document", _documentHostObject);
        CoreWebView2.AddHostObjectToScript("elements", _elementsHostObject);
        CoreWebView2.AddHostObjectToScript("host", _hostHostObject);
        CoreWebView2.AddHostObjectToScript("session", _sessionHostObject);
    }

    private void RemoveShims()
    {
        CoreWebView2.RemoveHostObjectFromScript("camera");
        CoreWebView2.RemoveHostObjectFromScript("document");
        CoreWebView2.RemoveHostObjectFromScript("elements");
        CoreWebView2.RemoveHostObjectFromScript("host");
        CoreWebView2.RemoveHostObjectFromScript("session");
    }

    private void CheckAuthStatus()
    {
        Dispatcher?.SafeInvoke(async () =>
        {
            var isAuthenticated = await PluginHost.Api.IsAuthenticated();

            if (!isAuthenticated)
            {
                // Returning here keeps Ready from being raised while the user is signed out.
                NavigateToAuthPage();

                return;
            }

            OnReady();
        });
    }

    private void ConfigureWebViewSettings()
    {
        // customize default CoreWebView2Settings (https://learn.microsoft.com/en-us/microsoft-edge/webview2/reference/
        // winrt/microsoft_web_webview2_core/corewebview2settings)
        CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;
        // These settings turn off the browser's own menus, dialogs, dev tools, zoom, status bar
        // and error page.
        CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
        CoreWebView2.Settings.AreDefaultScriptDialogsEnabled = false;
        CoreWebView2.Settings.AreDevToolsEnabled = false;
        CoreWebView2.Settings.IsPinchZoomEnabled = false;
        CoreWebView2.Settings.IsStatusBarEnabled = false;
        CoreWebView2.Settings.IsSwipeNavigationEnabled = false;
        CoreWebView2.Settings.IsZoomControlEnabled = false;
        CoreWebView2.Settings.IsBuiltInErrorPageEnabled = false;

        // The handlers are attached only once, here, after the core has been created.
        CoreWebView2.NavigationCompleted += HandleNavigationCompleted;
        CoreWebView2.NavigationStarting += HandleNavigationStarting;
        CoreWebView2.ProcessFailed += HandleProcessFailed;
    }

    private void HandleNavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
    {
        try
        {
            // if navigation failed and the failure is not due to user cancellation (e.g. user navigated to a different 
            // page, user opened a different project), navigate to error page
            if (e.IsSuccess || e.WebErrorStatus is CoreWebView2WebErrorStatus.ConnectionAborted)
            {
                return;
            }

            NavigateToErrorPage();
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private async void HandleNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
    {
        try
        {
            PluginHost.Log.Debug("Navigation starting: {0}", e.Uri);

            // Subscriptions made by the previous page are cleared before the new page can make its
            // own.
            _cameraHostObject.UnsubscribeAll();
            _documentHostObject.UnsubscribeAll();
            _elementsHostObject.UnsubscribeAll();
            _hostHostObject.UnsubscribeAll();
            _sessionHostObject.UnsubscribeAll();

            // Only the plugin's own pages get the host objects; any other page, such as a followed
            // link, loads without them.
            if (e.Uri.StartsWith(new VeldalinUriBuilder("/").Build(), StringComparison.OrdinalIgnoreCase))
            {
                AddShims();
            }
            else
            {
                RemoveShims();
            }

            // if navigating to callback URL, exchange authorization code for access_token
            if (!e.Uri.StartsWith(PluginHost.Api.CallbackUrl, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var authorizationCode = OAuthUtility.ParseAuthorizationCode(e.Uri);

            if (string.IsNullOrEmpty(authorizationCode))
            {
                // If no code can be parsed, nothing more happens and Ready is not raised.
                return;
            }

            // ConfigureAwait(true) resumes on the UI thread, so OnReady and its handlers run
            // there.
            await PluginHost.Api.GetAccessToken(authorizationCode).ConfigureAwait(true);

            OnReady();
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private void HandleNetworkChanged(object sender, EventArgs e)
    {
        Dispatcher?.SafeInvoke(() =>
        {
            try
            {
                // A network change raises Ready without checking authentication again.
                OnReady();
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        });
    }

    private void HandleProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
    {
        var stringBuilder = new StringBuilder();

        stringBuilder.AppendLine($"Process kind: {e.ProcessFailedKind}");
        stringBuilder.AppendLine($"Reason: {e.Reason}");
        stringBuilder.AppendLine($"Exit code: {e.ExitCode}");
        stringBuilder.AppendLine($"Process description: {e.ProcessDescription}");

        // A failed browser process is only logged as a warning, and nothing here recreates it.
        PluginHost.Log.Warn(stringBuilder.ToString());
    }

    private async void InitializeAsync()
    {
        try
        {
            // Settings and shims need CoreWebView2, so they must follow this await. Shims are
            // added before CheckAuthStatus can navigate.
            await InitializeEnvironment().ConfigureAwait(true);

            ConfigureWebViewSettings();

            AddShims();

            CheckAuthStatus();
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private async Task InitializeEnvironment()
    {
        // Cookies and other browser data persist in this folder under local application data
        // between sessions. That is why NavigateToAuthPage deletes the cookies explicitly.
        var userDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Veldalin Technologies");

        var options = new CoreWebView2EnvironmentOptions { AllowSingleSignOnUsingOSPrimaryAccount = true };

        // A null browser folder makes WebView2 use the installed runtime.
        var environment = await CoreWebView2Environment.CreateAsync(null, userDataFolder, options).ConfigureAwait(true);

        await EnsureCoreWebView2Async(environment).ConfigureAwait(true);
    }

    private void OnReady()
    {
        Ready?.Invoke(this, EventArgs.Empty);
    }

    private void NavigateToAuthPage()
    {
        CoreWebView2?.CookieManager.DeleteAllCookies();

        TryNavigate(PluginHost.Api.AuthorizeUrl);
    }

    private void NavigateToErrorPage()
    {
        // GetFullPath collapses the two "..". For example, X\Y\Z becomes X\WebView\error.html.
        var path = Path.Combine(AssemblyLoader.AssemblyPath, "..", "..", "WebView", "error.html");

        TryNavigate(@"file://" + Path.GetFullPath(path));
    }

    internal void TryNavigate(string uri)
    {
        try
        {
            // If the core has not been created yet, this does nothing, and any navigation error is
            // logged rather than thrown.
            CoreWebView2?.Navigate(uri);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Warn(ex);
        }
    }

    /// <summary>
    /// Ready carries no data, so handlers have to read any state they need themselves.
    /// </summary>
    public event EventHandler<EventArgs> Ready;
}
