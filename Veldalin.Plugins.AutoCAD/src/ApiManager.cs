using CommunityToolkit.Diagnostics;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Api;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Extensions;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Api.RequestHandlers;
using Veldalin.Api.Services;
using Veldalin.Api.Storage;
using Veldalin.Api.Wrappers;
using Serilog.Events;

namespace Veldalin.Plugins;

internal sealed partial class ApiManager: ObservableObject, IDisposable, IRecipient<FeatureFlagChangedMessage>
{
    private readonly CredentialManagerAuthRepository _auth;
    private readonly VeldalinClient _client;
    private readonly ApiGatekeeper _gatekeeper;
    private readonly SemaphoreSlim _apiLock = new(1, 1);
    [ObservableProperty]
    private bool _isRateLimited;
    private readonly Timer _tokenRefreshTimer;
    private bool _useTimer;
    
    /// <summary>Initializes a new instance of the <see cref="ApiManager"/> class.</summary>
    /// <param name="config">Provides configuration to the API.</param>
    /// <param name="messenger">Used for sending/receiving messages within the application.</param>
    public ApiManager(VeldalinConfig config, IMessenger messenger)
    {
        _useTimer = PluginHost.FeatureFlags.IsAutoRefreshTokenEnabled;
        _tokenRefreshTimer = new Timer(TokenRefreshTimerCallback, null, Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);

        _gatekeeper = new ApiGatekeeper();
        _gatekeeper.RateLimitHit += (_, e) =>
        {
            PluginHost.Log.Info($"Rate limit hit. Waiting until {e.RateLimitResetTime} to continue.");
            IsRateLimited = true;
        };

        _gatekeeper.RateLimitReset += (_, _) =>
        {
            PluginHost.Log.Info("Rate limit reset. Resuming requests.");
            IsRateLimited = false;
        };

        // Initialize components
        var apiConfig = new Veldalin.Api.Config.VeldalinConfig(config.ClientId, config.ClientSecret, new Uri(config.AuthCallbackUrl));
        if (!string.IsNullOrEmpty(config.ApiUri))
        {
            apiConfig.VeldalinApiUri = new Uri(config.ApiUri);
        }

        if (!string.IsNullOrEmpty(config.AuthUri))
        {
            apiConfig.VeldalinAuthUri = new Uri(config.AuthUri);
        }

        var converter = new VeldalinJsonConverter();
        var veldalinService = new VeldalinService(new VeldalinRequestHandler(new HttpRequestExceptionHandler()));

        _auth = new CredentialManagerAuthRepository(apiConfig, veldalinService, converter);
        _client = new VeldalinClient(apiConfig, converter, veldalinService, _auth);

        _client.Auth.SessionAuthenticated += (_, sessionEventArgs) =>
        {
            PluginHost.Log.Info($"Session authenticated. Expires: {sessionEventArgs.Session.ExpiresAt}");
            OnAuthenticationChanged();
        };

        _client.Auth.SessionInvalidated += (_, _) =>
        {
            PluginHost.Log.Info("Session invalidated.");
            OnAuthenticationChanged();
        };

        ApiHost = $"{_client.Config.VeldalinApiUri}";
        // The mobile flag is appended with '&', which assumes the authorization URL already has a
        // query string.
        AuthorizeUrl = $"{_client.Auth.AuthorizationUrl}&mobile=true";
        CallbackUrl = $"{_client.Config.RedirectUri}";
        // Not awaited from the constructor; failures are logged inside StartRefreshTimer.
        StartRefreshTimer().FireAndForget();
        messenger.RegisterAll(this);
    }

    /// <summary>Gets the web host URL.</summary>
    public string ApiHost
    {
        get;
    }

    /// <summary>Gets the URL that's used to authorize the user to log in.</summary>
    public string AuthorizeUrl
    {
        get;
    }

    /// <summary>Gets the URL the Authorization Code Flow will redirect the user to.</summary>
    public string CallbackUrl
    {
        get;
    }

    /// <summary>Gets the <see cref="Veldalin.Api.Storage"/> for storing and uploading files.</summary>
    public IVeldalinStorage Storage => _client.Storage;

    /// <summary>Create the file for the specified company, project, folder, and upload.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="parentId">The id of the parent folder.</param>
    /// <param name="filename">The name of the upload.</param>
    /// <param name="uploadId">The id of the upload.</param>
    /// <returns>A task that represents the file creation result.</returns>
    public async Task<Veldalin.Api.Models.File?> CreateFile(long companyId, long projectId, long parentId, string filename, string uploadId)
    {
        var createBody = new FileCreateBody
        {
            Name = filename,
            ParentId = parentId,
            UploadUuid = uploadId
        };

        var response = await ExecuteApi(companyId, () => _client.ProjectFiles.CreateAsync(projectId, createBody)).ConfigureAwait(false);
        return response?.ResponseObject;
    }

    /// <summary>Create the file revision for the specified company, project, file, and upload.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="fileId">The id of the file.</param>
    /// <param name="uploadId">The id of the upload.</param>
    /// <returns>A task that represents the file revision result.</returns>
    public async Task<FileVersion?> CreateFileVersion(long companyId, long projectId, long fileId, string uploadId)
    {
        var createBody = new FileVersionCreateBody
        {
            UploadUuid = uploadId
        };

        var response = await ExecuteApi(companyId, () => _client.ProjectFileVersions.CreateAsync(projectId, fileId, createBody)).ConfigureAwait(false);
        return response?.ResponseObject;
    }

    /// <summary>Releases all resources used by this <see cref="ApiManager"/>.</summary>
    public void Dispose()
    {
        PluginHost.Messenger.UnregisterAll(this);
        StopRefreshTimer();
        _client.Dispose();
        _tokenRefreshTimer.Dispose();
    }

    /// <summary>Finds the file with the specified file name in the specified folder.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="folderId">The id of the folder.</param>
    /// <param name="filename">The name of the file to find.</param>
    /// <returns>A task that represents the find result. Returns the file id associated with the file name; otherwise, null if the file is not found.</returns>
    public async Task<long?> FindFileInFolder(long companyId, long projectId, long folderId, string filename)
    {
        var response = await ExecuteApi(companyId, () => _client.ProjectFolders.ShowAsync(projectId, folderId, true)).ConfigureAwait(false);
        if (response is null || !response.IsSuccessful)
        {
            return null;
        }

        // File names are matched case-insensitively and the first match wins when several names
        // differ only by case.
        var file = Array.Find(response.ResponseObject.Files, (f) => f.Name.Equals(filename, StringComparison.OrdinalIgnoreCase));
        return file?.Id;
    }

    /// <summary>Gets the API access token to the current session.</summary>
    /// <returns>The Veldalin API access token is returned. Otherwise, <see langword="null"/> is returned.</returns>
    public string? GetAccessToken() => _auth.GetSession()?.AccessToken;

    /// <summary>Gets the API access token to the current session.</summary>
    /// <returns>Returns the API access token for the current session, if session is available; Otherwise, returns string.Empty .</returns>
    public async Task<string> GetAccessTokenAsync() => await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false) ?? string.Empty;

    /// <summary>
    /// Authenticates the current session using the specified authorization code.
    /// This function is called after the user provides permission to our application via the AuthorizeUrl.
    /// </summary>
    /// <param name="authorizationCode">The authorization code.</param>
    /// <returns>A task that represents the authentication of the current session.</returns>
    public async Task GetAccessToken(string authorizationCode)
    {
        try
        {
            PluginHost.Log.Info("Get Access Token");
            await _client.Auth.AuthenticateAsync(authorizationCode).ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    /// <summary>Gets the initial information for a Cloud Doc.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="fileId">The id of the file.</param>
    /// <returns>A task that represents checkout of the Cloud Doc.</returns>
    public async Task<CloudDocument?> GetCloudDocument(long companyId, long projectId, long fileId)
    {
        // Both requests are started together, and a document is returned only when both succeed; either
        // failure yields null.
        var projectTask = ExecuteApi(companyId, () => _client.Projects.GetAsync(companyId, projectId));
        var fileTask = ExecuteApi(companyId, () => _client.ProjectFiles.ShowAsync(projectId, fileId, true));
        await Task.WhenAll(projectTask, fileTask).ConfigureAwait(false);

        var project = projectTask.Result?.ResponseObject;
        if (project is not null)
        {
            var file = fileTask.Result?.ResponseObject;
            if (file is not null)
            {
                return new CloudDocument(project, file);
            }
        }

        return null;
    }

    /// <summary>Gets the user that's currently logged in.</summary>
    /// <returns>Returns the <see cref="User"/>, if there's a logged in user; otherwise, <see langword="null"/>.</returns>
    public async Task<User?> GetCurrentUser()
    {
        // Company id 0 means no company scope for the current-user lookup.
        var response = await ExecuteApi(0, () => _client.Me.ShowAsync()).ConfigureAwait(false);
        return response?.ResponseObject;
    }

    /// <summary>Gets the project manifest permissions for the logged in user.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <returns>Returns the <see cref="PermissionManifest"/>. Otherwise, <see langword="null"/>.</returns>
    public async Task<PermissionManifest?> GetProjectPermissions(long companyId, long projectId)
    {
        var response = await ExecuteApi(companyId, () => _client.Permissions.GetProjectPermissionsAsync(projectId)).ConfigureAwait(false);
        return response?.ResponseObject;
    }

    /// <summary>Gets a value indicating whether there's a logged in user.</summary>
    /// <returns><see langword="true"/>, if there's a logged in user; otherwise, <see langword="false"/>.</returns>
    public async Task<bool> IsAuthenticated()
    {
        PluginHost.Log.Info("Is Authenticated being called");
        string accessToken = await GetAccessTokenAsync().ConfigureAwait(false);

        return !string.IsNullOrWhiteSpace(accessToken);
    }

    /// <summary>Logs out the current session.</summary>
    /// <returns>A task that represents the logout operation.</returns>
    public async Task Logout()
    {
        try
        {
            await _client.Auth.LogoutAsync().ConfigureAwait(false);
        }
        catch (VeldalinTokenDoesNotExistException)
        {
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    public async void Receive(FeatureFlagChangedMessage message)
    {
        if (message.Flag == FeatureFlag.AutoRefreshToken)
        {
            // The flag is stored before starting, because StartRefreshTimer reads _useTimer to
            // decide whether to arm.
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

    /// <summary>Refreshes the current session tokens.</summary>
    /// <returns>Returns a task that represents the access token.</returns>
    public async Task RefreshAccessToken()
    {
        try
        {
            //getToken to see if AccessToken exists and not expired
            string? newTok = await _client.Auth.GetAccessTokenAsync().ConfigureAwait(false);
            PluginHost.Log.Info("Refresh - Get access token");
            if (!string.IsNullOrEmpty(newTok))
            {
                PluginHost.Log.Info("Refresh - Not null; refresh access token call");
                await _client.Auth.RefreshSessionAsync().ConfigureAwait(false);
            }
        }
        catch (VeldalinSessionInvalidatedException)
        {            
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    /// <summary>Reports analytic data to the API.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="eventName">The name of the event.</param>
    /// <param name="properties">The properties.</param>
    /// <returns>A task that represents the reporting of analytic data.</returns>
    public async Task ReportAnalytic(long? companyId, long? projectId, string eventName, IDictionary<string, object>? properties = null)
    {
        await _apiLock.WaitAsync().ConfigureAwait(false);
        try
        {
            if (companyId is not null)
            {
                _client.Config.VeldalinCompanyId = companyId.Value;
            }

            // The caller's dictionary is modified in place. Add throws if it already holds any of
            // these keys, and the catch below logs and drops the event.
            properties ??= new Dictionary<string, object>();
            properties.Add("pluginVersion", PluginHost.PluginVersion);
            properties.Add("productName", PluginHost.ProductName);
            properties.Add("productType", Enum.GetName(typeof(ProductType), PluginHost.ProductType)!);
            properties.Add("productVersion", PluginHost.ProductVersion);
            await _client.Analytics.CreateAsync(companyId, projectId, eventName, properties).ConfigureAwait(false);
        }
        catch (VeldalinSessionInvalidatedException)
        {
        
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
        finally
        {
            // Resets the shared company id even when no id was passed, so later calls start from
            // zero.
            _client.Config.VeldalinCompanyId = 0;
            _apiLock.Release();
        }
    }

    /// <summary>Creates an upload from the specified file in the specified project.</summary>
    /// <param name="companyId">The id of the company.</param>
    /// <param name="projectId">The id of the project.</param>
    /// <param name="filePath">The path of the file to upload.</param>
    /// <param name="filename">The name of the file to upload.</param>
    /// <param name="mimeType">The MIME type of the file to upload.</param>
    /// <returns>A task that represents the upload result.</returns>
    public async Task<string> UploadProjectFile(long companyId, long projectId, string filePath, string filename, string mimeType)
    {
        // A null result when rate limited or on a swallowed error passes through despite the
        // non-nullable return type.
        return await ExecuteApi(companyId, () => _client.UploadProjectFileAsync(projectId, filePath, filename, mimeType)).ConfigureAwait(false);
    }

    partial void OnIsRateLimitedChanged(bool value) => PluginHost.Messenger.Send<RateLimitChangedMessage>();

    private async void OnAuthenticationChanged()
    {
        // Stop, notify, then restart, so the schedule always comes from the session that was just
        // authenticated or invalidated.
        StopRefreshTimer();
        PluginHost.Messenger.Send<AuthenticationChangedMessage>();
        await StartRefreshTimer().ConfigureAwait(false);
    }

    private async Task StartRefreshTimer()
    {
        try
        {
            bool isAuthenticated = await IsAuthenticated().ConfigureAwait(false);
            // The timer is armed only with the feature flag on and a non-empty access token;
            // otherwise it stays stopped.
            if (_useTimer && isAuthenticated)
            {
                OAuthSession? session = _auth.GetSession();
                // A zero creation time or an expiry already passed triggers an immediate refresh
                // instead of a scheduled one.
                if (session.CreatedAt == 0 || session.ExpiresAt <= DateTimeOffset.UtcNow)
                {
                    _tokenRefreshTimer.Change(TimeSpan.Zero, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    // The refresh lands at a random point between 75% and 90% of the lifetime,
                    // which spreads refreshes across clients. For ExpiresIn 3600 the delay falls
                    // between 2700 and 3239 seconds after CreatedAt, because Random.Next excludes
                    // its upper bound.
                    int lowerTimeRange = (int)Math.Ceiling(session.ExpiresIn * 0.75);
                    int upperTimeRange = (int)Math.Floor(session.ExpiresIn * 0.9);
                    Random rand = new();
                    int delay = rand.Next(lowerTimeRange, upperTimeRange);
                    DateTimeOffset randomRefreshTime = DateTimeOffset.FromUnixTimeSeconds(session.CreatedAt + delay);
                    // If the chosen time is already past, the delay is clamped to zero so the
                    // timer fires at once instead of receiving a negative due time.
                    TimeSpan sessionTimer = TimeSpan.FromTicks(Math.Max(randomRefreshTime.UtcTicks - DateTimeOffset.UtcNow.UtcTicks, 0));
                    PluginHost.Log.Info($"Start Timer: {sessionTimer}");
                    _tokenRefreshTimer.Change(sessionTimer, Timeout.InfiniteTimeSpan);
                }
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
            _tokenRefreshTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private async void TokenRefreshTimerCallback(object? state)
    {
        // The one-shot timer is stopped before refreshing. A successful refresh raises
        // SessionAuthenticated, and OnAuthenticationChanged then schedules the next run from the
        // new session.
        StopRefreshTimer();
        await RefreshAccessToken().ConfigureAwait(false);
    }

    private async Task<T?> ExecuteApi<T>(long companyId, Func<Task<T>> func)
        where T : class
    {
        await _apiLock.WaitAsync().ConfigureAwait(false);
        try
        {
            // The company id is set on the shared client config for this call and reset to zero in
            // finally. Calls such as those in GetCloudDocument run one at a time under _apiLock.
            _client.Config.VeldalinCompanyId = companyId;
            return await _gatekeeper.ExecuteApi(func).ConfigureAwait(false);
        }
        catch (VeldalinSessionInvalidatedException)
        {            
        }
        catch (VeldalinUnauthorizedException)
        {
            // An unauthorized response ends the local session and the caller gets null. Forbidden
            // is rethrown, so permission errors reach the caller.
            await Logout().ConfigureAwait(false);
        }
        catch (VeldalinForbiddenException)
        {
            throw;
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
        finally
        {
            _client.Config.VeldalinCompanyId = 0;
            _apiLock.Release();
        }

        return null;
    }
}
