using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace Veldalin.Plugins
{
    /// <summary>
    /// The web view used by the plugin to display modeless UI.
    /// </summary>
    public class VeldalinWebView : WebView2, IRecipient<AuthenticationChangedMessage>
    {
        /// <summary>
        /// These host objects live for the whole view. They are exposed to script by AddShims and
        /// disposed with the view.
        /// </summary>
        private readonly CameraHostObject _cameraHostObject = new CameraHostObject();
        private readonly DocumentHostObject _documentHostObject = new DocumentHostObject();
        private readonly ElementsHostObject _elementsHostObject = new ElementsHostObject();
        private readonly HostHostObject _hostHostObject = new HostHostObject();
        private readonly SessionHostObject _sessionHostObject = new SessionHostObject();

        /// <summary>
        /// InitializeAsync is async void, so the constructor returns before WebView2 is ready.
        /// CoreWebView2 stays null until EnsureCoreWebView2Async completes, which is why later
        /// callers use null-conditional access.
        /// </summary>
        public VeldalinWebView()
        {
            InitializeAsync();

            PluginHost.Messenger.RegisterAll(this);
            NetworkChange.NetworkAddressChanged += HandleNetworkChanged;
            NetworkChange.NetworkAvailabilityChanged += HandleNetworkChanged;
        }

        /// <summary>
        /// Event raised when the web view is ready to be displayed.
        /// </summary>
        public event EventHandler<EventArgs> Ready;

        /// <summary>
        /// Receive an authentication message indicating the authentication status has changed.
        /// </summary>
        /// <param name="message">Message containing status information.</param>
        public void Receive(AuthenticationChangedMessage message)
        {
            CheckAuthStatus();
        }

        /// <summary>
        /// Unregisters from the messenger and network events first, so that no callbacks reach a
        /// view that is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            PluginHost.Messenger.UnregisterAll(this);
            NetworkChange.NetworkAddressChanged -= HandleNetworkChanged;
            NetworkChange.NetworkAvailabilityChanged -= HandleNetworkChanged;

            _cameraHostObject.Dispose();
            _documentHostObject.Dispose();
            _elementsHostObject.Dispose();
            _hostHostObject.Dispose();
            _sessionHostObject.Dispose();

            try
            {
                // An InvalidCastException from the base WebView2 disposal is ignored; any other
                // exception is logged and does not propagate out of Dispose.
                base.Dispose(disposing);
            }
            catch (System.InvalidCastException)
            {
                // Ignore this exception.
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Add JavaScript shims to the browser view.
        /// </summary>
        private void AddShims()
        {
            CoreWebView2.AddHostObjectToScript("camera", _cameraHostObject);
            CoreWebView2.AddHostObjectToScript("document", _documentHostObject);
            CoreWebView2.AddHostObjectToScript("elements", _elementsHostObject);
            CoreWebView2.AddHostObjectToScript("host", _hostHostObject);
            CoreWebView2.AddHostObjectToScript("session", _sessionHostObject);
        }

        /// <summary>
        /// Remove the JavaScript shims from the browser view.
        /// </summary>
        private void RemoveShims()
        {
            CoreWebView2.RemoveHostObjectFromScript("camera");
            CoreWebView2.RemoveHostObjectFromScript("document");
            CoreWebView2.RemoveHostObjectFromScript("elements");
            CoreWebView2.RemoveHostObjectFromScript("host");
            CoreWebView2.RemoveHostObjectFromScript("session");
        }

        /// <summary>
        /// Check the authorization status and navigate to the login page if authorization
        /// is required. If authorization is not required, OnReady is invoked.
        /// </summary>
        private void CheckAuthStatus()
        {
            // Dispatcher can be null once the control is detached; in that case there is nothing
            // to update.
            if (Dispatcher is not { } dispatcher)
            {
                return;
            }

            // Auth checks can be triggered from messenger threads, so the work is marshalled onto
            // the UI thread before navigating.
            dispatcher.SafeInvoke(async () =>
            {
                var isAuthenticated =
                    await PluginHost.Api.IsAuthenticated();

                if (!isAuthenticated)
                {
                    NavigateToAuthPage();
                }
                else
                {
                    OnReady();
                }
            });
        }

        /// <summary>
        /// Configure the web view settings.
        /// </summary>
        private void ConfigureWebViewSettings()
        {
            // Turns off browser chrome so that the panel behaves as embedded plugin UI rather than
            // as a general browser.
            CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled =
                false;
            CoreWebView2.Settings.AreDefaultContextMenusEnabled =
                false;
            CoreWebView2.Settings.AreDefaultScriptDialogsEnabled =
                false;
            CoreWebView2.Settings.AreDevToolsEnabled =
                false;
            CoreWebView2.Settings.IsPinchZoomEnabled =
                false;
            CoreWebView2.Settings.IsStatusBarEnabled =
                false;
            CoreWebView2.Settings.IsSwipeNavigationEnabled =
                false;
            CoreWebView2.Settings.IsZoomControlEnabled =
                false;
            // With the built-in error page off, failed loads are handled by
            // HandleNavigationCompleted, which shows the plugin's own error page.
            CoreWebView2.Settings.IsBuiltInErrorPageEnabled =
                false;

            CoreWebView2.NavigationCompleted +=
                HandleNavigationCompleted;
            CoreWebView2.NavigationStarting +=
                HandleNavigationStarting;
            CoreWebView2.ProcessFailed +=
                HandleProcessFailed;
        }

        /// <summary>
        /// Handle the navigation completed event of the web view.
        /// </summary>
        /// <remarks>
        /// Used to navigate to an error page if necessary.
        /// </remarks>
        private void HandleNavigationCompleted(object sender,
            CoreWebView2NavigationCompletedEventArgs e)
        {
            try
            {
                // ConnectionAborted is excluded because an aborted navigation, such as one
                // replaced by a new navigation, is not treated as a page error.
                if (!e.IsSuccess &&
                    e.WebErrorStatus != CoreWebView2WebErrorStatus.ConnectionAborted)
                {
                    NavigateToErrorPage();
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Handle the navigation starting event of the web view.
        /// </summary>
        /// <remarks>
        /// Used primarily to determine if the OAuth token exchange needs to take place.
        /// </remarks>
        private async void HandleNavigationStarting(object sender,
            CoreWebView2NavigationStartingEventArgs e)
        {
            try
            {
                PluginHost.Log.Debug(
                    "Navigation starting: {0}", e.Uri);

                // Clears script subscriptions on every navigation so that the new page starts with
                // no callbacks from the old page.
                _cameraHostObject.UnsubscribeAll();
                _documentHostObject.UnsubscribeAll();
                _elementsHostObject.UnsubscribeAll();
                _hostHostObject.UnsubscribeAll();
                _sessionHostObject.UnsubscribeAll();

                // Only the plugin's own pages get the host objects; any other page, such as a
                // followed link, loads without them.
                if (e.Uri.StartsWith(new VeldalinUriBuilder("/").Build(), StringComparison.OrdinalIgnoreCase))
                {
                    AddShims();
                }
                else
                {
                    RemoveShims();
                }

                // A navigation to the OAuth callback URL carries the authorization code, which is
                // exchanged for a token before the view is marked ready.
                if (e.Uri.StartsWith(PluginHost.Api.CallbackUrl,
                        StringComparison.OrdinalIgnoreCase))
                {
                    var authCode = OAuthUtility.ParseAuthorizationCode(
                        e.Uri);

                    // A callback URL without a code leads to no token exchange and no Ready event.
                    if (!string.IsNullOrEmpty(authCode))
                    {
                        await PluginHost.Api.GetAccessToken(authCode)
                                        .ConfigureAwait(true);

                        OnReady();
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Handle the network availability changed event.
        /// </summary>
        /// <remarks>
        /// Used to detect changes in network accessibility and inform the web view to take corrective
        /// action if necessary.
        /// </remarks>
        private void HandleNetworkChanged(object sender, EventArgs e)
        {
            if (Dispatcher is not { } dispatcher)
            {
                return;
            }

            dispatcher.SafeInvoke(() =>
            {
                try
                {
                    if (CoreWebView2 != null)
                    {
                        CheckAuthStatus();
                    }
                }
                catch (Exception ex)
                {
                    PluginHost.Log.Error(ex);
                }
            });
        }

        /// <summary>
        /// Handle the process failed event of the web view.
        /// </summary>
        /// <remarks>
        /// Used for logging purposes only.
        /// </remarks>
        private void HandleProcessFailed(object sender,
            CoreWebView2ProcessFailedEventArgs e)
        {
            var sb = new StringBuilder();
            sb.AppendLine($"Process kind: {e.ProcessFailedKind}");
            sb.AppendLine($"Reason: {e.Reason}");
            sb.AppendLine($"Exit code: {e.ExitCode}");
            sb.AppendLine("Process description: " + e.ProcessDescription);
            PluginHost.Log.Warn(sb.ToString());
        }

        /// <summary>
        /// Initialize the web view asynchronously.
        /// </summary>
        private async void InitializeAsync()
        {
            try
            {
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

        /// <summary>
        /// Initialize the WebView2 environment.
        /// </summary>
        private async Task InitializeEnvironment()
        {
            var localAppData = Environment.GetFolderPath(
                Environment.SpecialFolder.LocalApplicationData);
            // A fixed user data folder under LocalAppData keeps cookies and sessions between runs.
            var userDataFolder = System.IO.Path.Combine(localAppData, "Veldalin Technologies");

            var options = new CoreWebView2EnvironmentOptions
            {
                AllowSingleSignOnUsingOSPrimaryAccount = true
            };

            var environment = await CoreWebView2Environment
                .CreateAsync(userDataFolder: userDataFolder, options: options)
                .ConfigureAwait(true);

            await EnsureCoreWebView2Async(environment).ConfigureAwait(true);
        }

        /// <summary>
        /// Raise the ready event.
        /// </summary>
        private void OnReady()
        {
            Ready?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Navigate to the Veldalin login page.
        /// </summary>
        private void NavigateToAuthPage()
        {
            // Cookies are cleared so that the login page does not silently reuse a previous
            // session.
            CoreWebView2?.CookieManager.DeleteAllCookies();
            TryNavigate(PluginHost.Api.AuthorizeUrl);
        }

        /// <summary>
        /// Navigate to the error page.
        /// </summary>
        private void NavigateToErrorPage()
        {
            // The path is relative to the assembly folder, two levels up, and is resolved by
            // GetFullPath before being turned into a file URI.
            var errorFile = System.IO.Path.Combine(
                AssemblyLoader.AssemblyPath,
                "..\\..\\WebView\\error.html");

            TryNavigate("file://" + System.IO.Path.GetFullPath(errorFile));
        }

        /// <summary>
        /// Attempt to navigate to a URI.
        /// </summary>
        /// <param name="uri">Target URI.</param>
        /// <remarks>
        /// Any exceptions are swallowed, but information is logged.
        /// </remarks>
        internal void TryNavigate(string uri)
        {
            try
            {
                CoreWebView2?.Navigate(uri);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Warn(ex);
            }
        }
    }
}
