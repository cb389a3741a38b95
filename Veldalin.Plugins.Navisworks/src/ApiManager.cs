/*
 * Wraps the Veldalin API client for the plugin: builds the client, auth repository and rate-limit
 * gatekeeper from a config, then exposes file, project, user, permission, upload and analytics
 * calls. Most data calls pass through ExecuteApi. It takes a semaphore, writes the company id on
 * the shared client config, runs the call through the gatekeeper, then resets the id to 0. Most
 * errors are logged and become a null result. Auth events and the auto-refresh feature flag arm a
 * one-shot timer that refreshes the token between 75% and 90% of its lifetime. Rate-limit and
 * authentication changes are broadcast as messages.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Services;
using Veldalin.Api.Storage;
using Veldalin.Api.Wrappers;

namespace Veldalin.Plugins
{
    internal sealed partial class ApiManager : ObservableObject, IDisposable, IRecipient<FeatureFlagChangedMessage>
    {
        // Services
        private readonly CredentialManagerAuthRepository _auth;
        private readonly VeldalinClient _client;
        private readonly ApiGatekeeper _gatekeeper;
        /// <summary>
        /// Guards the company id on the shared client config. ExecuteApi and ReportAnalytic each
        /// hold it for a whole call, so only one such call runs at a time.
        /// </summary>
        private readonly SemaphoreSlim _companyIdLock = new(1, 1);
        private readonly Timer _tokenRefreshTimer;
        /// <summary>
        /// Mirrors the auto-refresh feature flag; read once here at construction, then updated by
        /// Receive and checked by StartRefreshTimer.
        /// </summary>
        private bool _useTimer;

        // Observable Properties

#pragma warning disable MVVMTK0034
        [ObservableProperty]
        public bool _isRateLimited;
#pragma warning restore MVVMTK0034

        public string ApiHost { get; }
        public string AuthorizeUrl { get; }
        public string CallbackUrl { get; }

        public IVeldalinStorage Storage => _client.Storage;

        /// <summary>
        /// Construct an API Manager from a VeldalinConfig file. 
        /// </summary>
        public ApiManager(VeldalinConfig config, IMessenger messenger)
        {
            _useTimer = PluginHost.FeatureFlags.IsAutoRefreshTokenEnabled;
            // Created with infinite due time and period, so nothing fires until StartRefreshTimer
            // arms it with Change.
            _tokenRefreshTimer = new Timer(TokenRefreshTimerCallback, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

            _gatekeeper = new ApiGatekeeper();
            // Gatekeeper events only toggle IsRateLimited; the generated setter calls
            // OnIsRateLimitedChanged when the value actually changes, and that broadcasts it.
            _gatekeeper.RateLimitHit += (sender, e) =>
            {
                PluginHost.Log.Info($"Rate limit hit. Waiting until {e.RateLimitResetTime} to continue.");
                IsRateLimited = true;
            };

            _gatekeeper.RateLimitReset += (sender, e) =>
            {
                PluginHost.Log.Info("Rate limit reset. Resuming requests.");
                IsRateLimited = false;
            };

            // The plugin config's id, secret and callback URL are copied into the API library's
            // own config type, which the auth repository and the client then share along with one
            // converter and one service.
            var veldalinConfig = new Veldalin.Api.Config.VeldalinConfig(config.ClientId, config.ClientSecret, new Uri(config.AuthCallbackUrl));
            var converter = new VeldalinJsonConverter();
            var service = new VeldalinService(new VeldalinRequestHandler(new HttpRequestExceptionHandler()));
            _auth = new CredentialManagerAuthRepository(veldalinConfig, service, converter);
            _client = new(veldalinConfig, converter, service, _auth);
            // Both sign-in and invalidation go to OnAuthenticationChanged, which notifies
            // listeners and reschedules the refresh timer from the current session.
            _client.Auth.SessionAuthenticated += (sender, e) =>
            {
                PluginHost.Log.Info($"Session authenticated. Expires: {e.Session.ExpiresAt}");
                OnAuthenticationChanged();
            };

            _client.Auth.SessionInvalidated += (sender, e) =>
            {
                PluginHost.Log.Info("Session invalidated.");
                OnAuthenticationChanged();
            };

            ApiHost = $"{_client.Config.VeldalinApiUri}";
            // The extra parameter is joined with an ampersand, so the authorization URL must
            // already carry a query string.
            AuthorizeUrl = $"{_client.Auth.AuthorizationUrl}&mobile=true";
            CallbackUrl = $"{_client.Config.RedirectUri}";
            // Not awaited; StartRefreshTimer catches and logs its own exceptions.
            StartRefreshTimer().FireAndForget();

            // RegisterAll subscribes every IRecipient interface this class implements, here
            // FeatureFlagChangedMessage, which is handled by Receive.
            messenger.RegisterAll(this);
        }

        /// <summary>
        /// Sends a message with no payload; listeners re-read IsRateLimited to learn the new state.
        /// </summary>
        partial void OnIsRateLimitedChanged(bool value)
        {
            PluginHost.Messenger.Send<RateLimitChangedMessage>();
        }

        /// <summary>
        /// Creates a file in Veldalin.
        /// </summary>
        public async Task<Veldalin.Api.Models.File> CreateFile(
            long companyId,
            long projectId,
            long parentId,
            string filename,
            string uploadId
        )
        {
            var createBody = new FileCreateBody
            {
                Name = filename,
                ParentId = parentId,
                UploadUuid = uploadId
            };

            // ExecuteApi yields null on most errors, so this returns null instead of throwing;
            // only a forbidden response propagates as an exception.
            var result = await ExecuteApi(companyId, () => _client.ProjectFiles.CreateAsync(projectId, createBody)).ConfigureAwait(false);
            return result?.ResponseObject;
        }

        /// <summary>
        /// Creates a file version in Veldalin.
        /// </summary>
        public async Task<Veldalin.Api.Models.FileVersion> CreateFileVersion(
            long companyId,
            long projectId,
            long fileId,
            string uploadId
        )
        {
            var createBody = new FileVersionCreateBody
            {
                UploadUuid = uploadId
            };

            var result = await ExecuteApi(companyId, () => _client.ProjectFileVersions.CreateAsync(projectId, fileId, createBody)).ConfigureAwait(false);
            return result?.ResponseObject;
        }

        public void Dispose()
        {
            // Unsubscribes first so Receive can no longer re-arm the timer. The timer is then
            // stopped, and the client and timer are disposed.
            PluginHost.Messenger.UnregisterAll(this);
            StopRefreshTimer();
            _client.Dispose();
            _tokenRefreshTimer.Dispose();
        }

        /// <summary>
        /// Finds a file in a folder.
        /// </summary>
        public async Task<long?> FindFileInFolder(
            long companyId,
            long projectId,
            long folderId,
            string filename
        )
        {
            var result = await ExecuteApi(companyId, () => _client.ProjectFolders.ShowAsync(projectId, folderId, recursive: true)).ConfigureAwait(false);
            // A failed call and an error swallowed by ExecuteApi both return null, the same as a
            // file that is not found.
            if (result == null || !result.IsSuccessful)
            {
                return null;
            }

            // Case-insensitive name match on the folder's file list. The first match's id is
            // returned, or null when no name matches.
            return Array.Find(
                    result.ResponseObject.Files,
                    f => f.Name.Equals(filename, StringComparison.OrdinalIgnoreCase)
                )?.Id;
        }

        /// <summary>
        /// Returns the current API access token.
        /// </summary>
        public string GetAccessToken()
        {
            // Synchronous: returns the token of the session held by the auth repository, or null
            // when it has no session.
            return _auth.GetSession()?.AccessToken;
        }

        /// <summary>
        ///  Returns the current API access token as an async function.
        /// </summary>
        public async Task<string> GetAccessTokenAsync()
        {
            // A null token becomes an empty string, so IsAuthenticated treats both the same way.
            return (await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false)) ?? string.Empty;
        }

        /// <summary>
        /// Gets an access token with the given authorization code.
        /// </summary>
        public async Task GetAccessToken(string authorizationCode)
        {
            // Any failure is logged and swallowed, so this task always completes normally whether
            // or not a session was created.
            try
            {
                PluginHost.Log.Info("Get Access Token");
                _ = await _client.Auth.AuthenticateAsync(authorizationCode).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        ///  Gets a cloud document by its company id, project id, and file id.
        /// </summary>
        public async Task<CloudDocument> GetCloudDocument(
            long companyId,
            long projectId,
            long fileId
        )
        {
            var projectTask = ExecuteApi(companyId, () => _client.Projects.GetAsync(companyId, projectId));
            // Both requests are started together but run one at a time through ExecuteApi; a
            // document is returned only when both succeed, otherwise null.
            var fileTask = ExecuteApi(companyId, () => _client.ProjectFiles.ShowAsync(projectId, fileId, true));

            // The two tasks throw only on a forbidden response, and WhenAll rethrows it here.
            await Task.WhenAll(projectTask, fileTask).ConfigureAwait(false);

            // Result does not block here because both tasks have already completed.
            var project = projectTask.Result?.ResponseObject;
            var file = fileTask.Result?.ResponseObject;

            if (project != null && file != null)
            {
                return new CloudDocument(project, file);
            }

            return default;
        }

        /// <summary>
        /// Gets information about the current user
        /// </summary>
        public async Task<User> GetCurrentUser()
        {
            // Uses company id 0, the same value ExecuteApi restores after every call.
            var result = await ExecuteApi(0, () => _client.Me.ShowAsync()).ConfigureAwait(false);
            return result?.ResponseObject;
        }

        /// <summary>
        /// Gets the permissions for the current user in a project
        /// </summary>
        public async Task<PermissionManifest> GetProjectPermissions(long companyId, long projectId)
        {
            var result = await ExecuteApi(companyId, () => _client.Permissions.GetProjectPermissionsAsync(projectId)).ConfigureAwait(false);
            return result?.ResponseObject;
        }

        /// <summary>
        /// Checks if the user is authenticated.
        /// </summary>
        public async Task<bool> IsAuthenticated()
        {
            PluginHost.Log.Info("Is Authenticated being called");
            // Authenticated means a non-blank token; a token made only of whitespace counts as not
            // authenticated.
            return !string.IsNullOrWhiteSpace(await GetAccessTokenAsync().ConfigureAwait(false));
        }

        /// <summary>
        /// Logout of the api.
        /// </summary>
        public async Task Logout()
        {
            // Only a missing token is ignored silently; every other failure is logged, and the
            // task still completes normally.
            try
            {
                await _client.Auth.LogoutAsync().ConfigureAwait(false);
            }
            catch (VeldalinTokenDoesNotExistException)
            {
                // No token found; no need to logout.
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs as async void from the auth event handlers. It stops the timer armed for the
        /// previous session, notifies listeners, then schedules a new refresh from whatever session
        /// now exists.
        /// </summary>
        private async void OnAuthenticationChanged()
        {
            StopRefreshTimer();
            PluginHost.Messenger.Send<AuthenticationChangedMessage>();
            await StartRefreshTimer().ConfigureAwait(false);
        }

        public async void Receive(FeatureFlagChangedMessage message)
        {
            // Other flags are ignored. The flag is stored before starting because
            // StartRefreshTimer reads _useTimer.
            if (message.Flag == FeatureFlagKey.AutoRefreshToken)
            {
                _useTimer = message.Value;
                if (message.Value)
                {
                    await StartRefreshTimer().ConfigureAwait(false);
                }
                else
                {
                    StopRefreshTimer();
                }
            }
        }

        private async Task StartRefreshTimer()
        {
            try
            {
                // The timer is armed only when auto-refresh is on and a non-blank token exists;
                // otherwise its current state is left unchanged.
                var isAuthed = await IsAuthenticated().ConfigureAwait(false);

                if (_useTimer && isAuthed)
                {
                    var session = _auth.GetSession();

                    // A session with no creation time, or one already past its expiry, gets an
                    // immediate refresh with a due time of zero.
                    if (session.CreatedAt == 0 || session.ExpiresAt <= DateTimeOffset.UtcNow)
                    {
                        _tokenRefreshTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                        return;
                    }

                    // Add a random jitter to the refresh time
                    var minSeconds = (int)Math.Ceiling(session.ExpiresIn * 0.75);
                    var maxSeconds = (int)Math.Floor(session.ExpiresIn * 0.90);

                    var random = new Random();
                    // Random.Next excludes its upper bound. With ExpiresIn 3600, min is 2700 and
                    // max is 3240, so the offset falls in 2700..3239 seconds.
                    var timePostPeak = random.Next(minSeconds, maxSeconds);
                    // CreatedAt is read as Unix seconds, so the target is the creation time plus
                    // the random offset.
                    var nextExpiry = DateTimeOffset.FromUnixTimeSeconds(session.CreatedAt + timePostPeak);

                    // A target already in the past clamps to zero, so the refresh fires at once;
                    // Timer.Change rejects negative due times other than infinite.
                    var span = TimeSpan.FromTicks(Math.Max(nextExpiry.UtcTicks - DateTimeOffset.UtcNow.UtcTicks, 0));

                    PluginHost.Log.Info($"Start Timer: {span}");
                    // Infinite period makes it fire once. It is re-armed only by later
                    // StartRefreshTimer calls from the constructor, OnAuthenticationChanged or
                    // Receive.
                    _tokenRefreshTimer.Change(span, Timeout.InfiniteTimeSpan);
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        private void StopRefreshTimer()
        {
            try
            {
                PluginHost.Log.Info("Stop Timer");
                // Disarms by setting both due time and period to infinite. After Dispose, Change
                // throws ObjectDisposedException, which this catch logs.
                _tokenRefreshTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// async void timer callback on a thread-pool thread. Exceptions are handled inside
        /// StopRefreshTimer and RefreshAccessToken.
        /// </summary>
        private async void TokenRefreshTimerCallback(object state)
        {
            StopRefreshTimer();
            await RefreshAccessToken().ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes the current access token.
        /// </summary>
        public async Task RefreshAccessToken()
        {
            try
            {
                var accessToken = await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false);
                PluginHost.Log.Info("Refresh - Get access token");

                // A refresh is requested only when a token is currently available; with none,
                // nothing is sent.
                if (!string.IsNullOrEmpty(accessToken))
                {
                    PluginHost.Log.Info("Refresh - Not null; refresh access token call");
                    _ = await _client.Auth.RefreshSessionAsync().ConfigureAwait(false);
                }
            }
            catch (VeldalinSessionInvalidatedException)
            {
                // No access token was found; no need to refresh.
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }

        /// <summary>
        /// Reports analytics information to the API.
        /// </summary>
        public async Task ReportAnalytic(
            long? companyId,
            long? projectId,
            string eventName,
            IDictionary<string, object> properties = null
        )
        {
            // Takes the same lock as ExecuteApi because it also writes the company id on the
            // shared client config.
            await _companyIdLock.WaitAsync().ConfigureAwait(false);
            try
            {
                if (companyId.HasValue)
                {
                    // With no company id, the config keeps its current value, which each finally
                    // block here and in ExecuteApi resets to 0.
                    _client.Config.VeldalinCompanyId = companyId.Value;
                }

                properties ??= new Dictionary<string, object>();
                // Add writes into the caller's dictionary and throws if one of these keys is
                // already present. The catch below logs that, and nothing is reported.
                properties.Add("pluginVersion", PluginHost.PluginVersion);
                properties.Add("productName", PluginHost.ProductName);
                // ProductType is sent as its enum member name, not its number.
                properties.Add("productType", Enum.GetName(typeof(ProductType), PluginHost.ProductType));
                properties.Add("productVersion", PluginHost.ProductVersion);

                await _client.Analytics.CreateAsync(companyId, projectId, eventName, properties).ConfigureAwait(false);
            }
            catch (VeldalinSessionInvalidatedException)
            {
                // No access token was found; nothing is reported.
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            finally
            {
                // Reset even on failure so the next caller starts from 0.
                _client.Config.VeldalinCompanyId = 0;
                _companyIdLock.Release();
            }
        }

        /// <summary>
        /// Uploads a file into Veldalin's storage
        /// </summary>
        public async Task<string> UploadProjectFile(
            long companyId,
            long projectId,
            string filePath,
            string filename,
            string mimeType
        )
        {
            // Returns the string the upload call produces, or null when ExecuteApi swallows an
            // error.
            return await ExecuteApi(companyId, () => _client.UploadProjectFileAsync(projectId, filePath, filename, mimeType)).ConfigureAwait(false);
        }

        /// <summary>
        /// Error mapping: an invalidated session returns null and the API is used as a guest.
        /// Unauthorized logs out, then returns null. Forbidden is rethrown. Any other exception is
        /// logged and returns null.
        /// </summary>
        private async Task<T> ExecuteApi<T>(long companyId, Func<Task<T>> func)
            where T : class
        {
            await _companyIdLock.WaitAsync().ConfigureAwait(false);
            try
            {
                // The company id is set on the shared client config for the duration of one call
                // and cleared in the finally block. Calls are run one at a time under a lock so
                // each keeps its own value until it finishes.
                _client.Config.VeldalinCompanyId = companyId;
                return await _gatekeeper.ExecuteApi(func).ConfigureAwait(false);
            }
            catch (VeldalinSessionInvalidatedException)
            {
                // It's okay. Swallow this exception and let the system use the API as a guest.
            }
            catch (VeldalinUnauthorizedException)
            {
                // Logout runs while the lock is still held; it does not take this lock itself, so
                // it cannot wait on it.
                await Logout().ConfigureAwait(false);
            }
            catch (VeldalinForbiddenException)
            {
                // The only error passed to callers; the finally block still clears the company id
                // and releases the lock.
                throw;
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
            finally
            {
                _client.Config.VeldalinCompanyId = 0;
                _companyIdLock.Release();
            }

            // Reached only after a swallowed exception; T is a class, so this is null.
            return default;
        }
    }
}
