/*
 * Wraps the Veldalin API client for the plugin, building its auth repository, request stack and
 * rate-limit gatekeeper, and exposing file, folder, project, user, permission, analytics and
 * upload calls. The API calls pass through ExecuteApi, which holds a one-slot lock, sets the
 * client's shared company id for that call, runs it through the gatekeeper and resets the id to 0,
 * turning most failures into null. Session authentication or invalidation events, and changes to
 * the auto-refresh feature flag, drive a one-shot timer that schedules a token refresh partway
 * through the session's lifetime. Gatekeeper rate-limit events flip IsRateLimited, which
 * broadcasts a message to the plugin.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Models;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Services;
using Veldalin.Api.Storage;
using Veldalin.Plugins.Extensions;
using Veldalin.Plugins.Messages;
using Veldalin.Plugins.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Plugins;

internal sealed partial class ApiManager : ObservableObject, IDisposable, IRecipient<FeatureFlagChangedMessage>
{
    private readonly CredentialManagerAuthRepository _auth;
    private readonly VeldalinClient _client;
    private readonly ApiGatekeeper _gatekeeper;
    /// <summary>
    /// One-slot semaphore shared by ExecuteApi and ReportAnalytic; both write the client's single
    /// company id, so the lock keeps one call's id from being overwritten by another's mid-call.
    /// </summary>
    private readonly SemaphoreSlim _apiLock = new(1, 1);
    /// <summary>
    /// Used as a one-shot timer: every Change passes an infinite period, so it fires at most once
    /// per schedule.
    /// </summary>
    private readonly Timer _tokenRefreshTimer;
    /// <summary>
    /// Mirrors the auto-refresh feature flag; read by StartRefreshTimer and updated in Receive.
    /// </summary>
    private bool _useTimer;

    /// <summary>
    /// The generated IsRateLimited setter raises change notifications and calls
    /// OnIsRateLimitedChanged when the value changes.
    /// </summary>
    [ObservableProperty]
    public bool _isRateLimited;

    public string ApiHost { get; }

    public string AuthorizeUrl { get; }

    public string CallbackUrl { get; }

    public IVeldalinStorage Storage => _client.Storage;

    public ApiManager(VeldalinConfig config, IMessenger messenger)
    {
        _useTimer = PluginHost.FeatureFlags.IsAutoRefreshTokenEnabled;
        // Created disabled with an infinite due time, so nothing fires until StartRefreshTimer
        // schedules it.
        _tokenRefreshTimer = new Timer(TokenRefreshTimerCallback, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        _gatekeeper = new ApiGatekeeper();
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

        var apiConfig = new Veldalin.Api.Config.VeldalinConfig(config.ClientId, config.ClientSecret, new Uri(config.AuthCallbackUrl));
        var converter = new VeldalinJsonConverter();
        var service = new VeldalinService(new VeldalinRequestHandler(new HttpRequestExceptionHandler()));

        _auth = new CredentialManagerAuthRepository(apiConfig, service, converter);
        _client = new VeldalinClient(apiConfig, converter, service, _auth);
        // Both session events reschedule the refresh timer through OnAuthenticationChanged.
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
        // The "&" assumes the authorization URL already carries a query string.
        AuthorizeUrl = $"{_client.Auth.AuthorizationUrl}&mobile=true";
        CallbackUrl = $"{_client.Config.RedirectUri}";

        // Not awaited; it only schedules when the flag is on and a token exists, and logs its own
        // errors.
        StartRefreshTimer().FireAndForget();
        // Subscribes to FeatureFlagChangedMessage through the IRecipient interface.
        messenger.RegisterAll(this);
    }

    public async Task<Api.Models.File?> CreateFile(long companyId, long projectId, long parentId, string filename, string uploadId)
    {
        var createBody = new FileCreateBody
        {
            Name = filename,
            ParentId = parentId,
            UploadUuid = uploadId,
        };

        var response = await ExecuteApi(companyId, () => _client.ProjectFiles
            .CreateAsync(projectId, createBody))
            .ConfigureAwait(false);

        return response?.ResponseObject;
    }

    public async Task<Api.Models.FileVersion?> CreateFileVersion(long companyId, long projectId, long fileId, string uploadId)
    {
        var createBody = new FileVersionCreateBody { UploadUuid = uploadId };

        var response = await ExecuteApi(companyId, () => _client.ProjectFileVersions
            .CreateAsync(projectId, fileId, createBody))
            .ConfigureAwait(false);

        return response?.ResponseObject;
    }

    /// <summary>
    /// Unregisters first so a late flag message cannot restart the timer, and stops the timer
    /// before the client is disposed.
    /// </summary>
    public void Dispose()
    {
        PluginHost.Messenger.UnregisterAll(this);
        StopRefreshTimer();
        _client.Dispose();
        _tokenRefreshTimer.Dispose();
    }

    public async Task<long?> FindFileInFolder(long companyId, long projectId, long folderId, string filename)
    {
        var response = await ExecuteApi(companyId, () => _client.ProjectFolders
            .ShowAsync(projectId, folderId))
            .ConfigureAwait(false);

        // Returns the id of the first file whose name matches ignoring case, so "Plan.RVT" matches
        // "plan.rvt"; null when the call failed, was unsuccessful or found no match.
        return response is null || !response.IsSuccessful ? null : Array.Find(response.ResponseObject.Files, f => f.Name.Equals(filename, StringComparison.OrdinalIgnoreCase))?.Id;
    }

    /// <summary>
    /// Reads the stored session synchronously; unlike GetAccessTokenAsync it does not go through
    /// the client's auth object.
    /// </summary>
    public string? GetAccessToken()
    {
        return _auth.GetSession()?.AccessToken;
    }

    public async Task<string> GetAccessTokenAsync()
    {
        // An empty string instead of null lets IsAuthenticated test the result with
        // IsNullOrWhiteSpace.
        return await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false) ?? string.Empty;
    }

    public async Task GetAccessToken(string authorizationCode)
    {
        try
        {
            PluginHost.Log.Info("Get Access Token");
            // Errors are only logged, so callers see success or failure only through the session
            // events.
            await _client.Auth.AuthenticateAsync(authorizationCode).ConfigureAwait(false);
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    public async Task<CloudDocument?> GetCloudDocument(long companyId, long projectId, long fileId)
    {
        var projectTask = ExecuteApi(companyId, () => _client.Projects.GetAsync(companyId, projectId));
        // Both tasks start before the await, but ExecuteApi serializes them on _apiLock, so the
        // second request waits for the first.
        var fileTask = ExecuteApi(companyId, () => _client.ProjectFiles.ShowAsync(projectId, fileId));

        await Task.WhenAll(projectTask, fileTask).ConfigureAwait(false);

        // Null unless both calls returned objects of the expected types.
        return projectTask.Result?.ResponseObject is Project project && fileTask.Result?.ResponseObject is Api.Models.File file ? new CloudDocument(project, file) : null;
    }

    public async Task<User?> GetCurrentUser()
    {
        // Company id 0 is the same value ExecuteApi restores after every call.
        var response = await ExecuteApi(0, () => _client.Me.ShowAsync()).ConfigureAwait(false);
        return response?.ResponseObject;
    }

    public async Task<PermissionManifest?> GetProjectPermissions(long companyId, long projectId)
    {
        var response = await ExecuteApi(companyId, () => _client.Permissions.GetProjectPermissionsAsync(projectId)).ConfigureAwait(false);
        var permissions = response?.ResponseObject;

        return permissions;
    }

    public async Task<bool> IsAuthenticated()
    {
        PluginHost.Log.Info("Is Authenticated being called");
        return !string.IsNullOrWhiteSpace(await GetAccessTokenAsync().ConfigureAwait(false));
    }

    public async Task Logout()
    {
        try
        {
            await _client.Auth.LogoutAsync().ConfigureAwait(false);
        }
        catch (VeldalinTokenDoesNotExistException)
        {
            // Safe to ignore...
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    public async void Receive(FeatureFlagChangedMessage message)
    {
        // Only the auto-refresh flag matters here; async void is required by the void Receive
        // signature, and StartRefreshTimer catches its own errors.
        if (message.Flag != FeatureFlag.IsAutoRefreshTokenEnabled)
            return;

        // Stored before starting, because StartRefreshTimer checks _useTimer.
        _useTimer = message.Value;

        if (message.Value)
            await StartRefreshTimer().ConfigureAwait(false);
        else
            StopRefreshTimer();
    }

    public async Task RefreshAccessToken()
    {
        try
        {
            var token = await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false);
            PluginHost.Log.Info("Refresh - Get access token");
            // Refreshes only when a token exists; an invalidated session is ignored and any other
            // error is logged.
            if (!string.IsNullOrEmpty(token))
            {
                PluginHost.Log.Info("Refresh - Not null; refresh access token call");
                await _client.Auth.RefreshSessionAsync().ConfigureAwait(false);
            }
        }
        catch (VeldalinSessionInvalidatedException)
        {
            // Ignore
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    public async Task ReportAnalytic(long? companyId, long? projectId, string eventName, IDictionary<string, object>? properties = null)
    {
        // Takes the same lock as ExecuteApi because it also writes the company id, but the call
        // bypasses the gatekeeper.
        await _apiLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (companyId.HasValue)
                _client.Config.VeldalinCompanyId = companyId.Value;

            // The caller's dictionary is modified; if it already holds one of the keys below, Add
            // throws, the error is logged and no event is sent.
            properties ??= new Dictionary<string, object>();

            properties.Add("pluginVersion", PluginHost.PluginVersion);
            properties.Add("productName", PluginHost.ProductName);
            properties.Add("productType", Enum.GetName(typeof(ProductType), PluginHost.ProductType)!);
            properties.Add("productVersion", PluginHost.ProductVersion);

            await _client.Analytics.CreateAsync(companyId, projectId, eventName, properties).ConfigureAwait(false);
        }
        catch (VeldalinSessionInvalidatedException)
        {
            // Ignore...
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
        finally
        {
            // Reset to 0 even when no company id was supplied.
            _client.Config.VeldalinCompanyId = 0;
            _apiLock.Release();
        }
    }

    public Task<string> UploadProjectFile(long companyId, long projectId, string filePath, string filename, string mimeType)
    {
        return ExecuteApi(companyId, () => _client.UploadProjectFileAsync(projectId, filePath, filename, mimeType));
    }

    partial void OnIsRateLimitedChanged(bool value)
    {
        // The message carries no payload; recipients read IsRateLimited.
        PluginHost.Messenger.Send<RateLimitChangedMessage>();
    }

    private async void OnAuthenticationChanged()
    {
        // Stopping first keeps a schedule from the previous session from firing while the new one
        // is computed.
        StopRefreshTimer();

        PluginHost.Messenger.Send<AuthenticationChangedMessage>();

        await StartRefreshTimer().ConfigureAwait(false);
    }

    private async Task StartRefreshTimer()
    {
        try
        {
            var authenticated = await IsAuthenticated().ConfigureAwait(false);
            if (_useTimer && authenticated)
            {
                var session = _auth.GetSession();

                // A session with no creation time or already expired refreshes immediately; the !
                // assumes an authenticated client has a stored session.
                if (session!.CreatedAt is 0 || session.ExpiresAt <= DateTimeOffset.UtcNow)
                {
                    _tokenRefreshTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                    return;
                }

                // With ExpiresIn 3600, min is 2700 and max 3240, and Next picks from 2700 to 3239,
                // spreading refreshes across that window; if ExpiresIn is 1, min 1 exceeds max 0,
                // Next throws, and the catch logs it with no timer set.
                int minEx = (int)Math.Ceiling(session.ExpiresIn * 0.75);
                int maxEx = (int)Math.Floor(session.ExpiresIn * 0.90);

                var exSeconds = new Random().Next(minEx, maxEx);

                // CreatedAt and the chosen offset are both Unix seconds, so their sum is the
                // refresh moment.
                var refreshAt = DateTimeOffset.FromUnixTimeSeconds(session.CreatedAt + exSeconds);

                // Clamped to zero so a refresh point already passed fires at once instead of
                // giving Change a negative due time.
                var refreshIn = TimeSpan.FromTicks(Math.Max(refreshAt.UtcTicks - DateTimeOffset.UtcNow.UtcTicks, 0));

                PluginHost.Log.Info($"Start Timer: {refreshIn}");

                _tokenRefreshTimer.Change(refreshIn, Timeout.InfiniteTimeSpan);
            }
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }

    private void StopRefreshTimer()
    {
        try
        {

            PluginHost.Log.Info("Stop Timer");
            // An infinite due time disables the timer without disposing it.
            _tokenRefreshTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
    }
    private async void TokenRefreshTimerCallback(object? state)
    {
        // Stops before refreshing; nothing here reschedules, so the next schedule comes from
        // OnAuthenticationChanged or the flag message.
        StopRefreshTimer();
        await RefreshAccessToken().ConfigureAwait(false);
    }

    /// <summary>
    /// Failures map as follows: an invalidated session yields null, unauthorized logs out and
    /// yields null, forbidden is rethrown to the caller, and anything else is logged and yields
    /// null. Logout runs while the lock is held, which works because Logout does not take the lock.
    /// </summary>
    private async Task<T?> ExecuteApi<T>(long companyId, Func<Task<T>> func) where T : class
    {
        // Calls run one at a time, so each keeps its company id until it finishes.
        await _apiLock.WaitAsync().ConfigureAwait(false);
        try
        {
            _client.Config.VeldalinCompanyId = companyId;
            return await _gatekeeper.ExecuteApi(func).ConfigureAwait(false);
        }
        catch (VeldalinSessionInvalidatedException)
        {
            // Ignore...
        }
        catch (VeldalinUnauthorizedException)
        {
            await Logout().ConfigureAwait(false);
        }
        catch (VeldalinForbiddenException)
        {
			throw;
        }
        catch (Exception e)
        {
            PluginHost.Log.Error(e);
        }
        finally
        {
            // Runs on every path, including the rethrow, so the lock is always released and the id
            // always returns to 0.
            _client.Config.VeldalinCompanyId = 0;
            _apiLock.Release();
        }

		return null;
    }
}
