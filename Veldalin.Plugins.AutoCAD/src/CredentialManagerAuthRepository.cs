using CommunityToolkit.Diagnostics;
using Newtonsoft.Json;
using Veldalin.Api.Auth;
using Veldalin.Api.Config;
using Veldalin.Api.Converters;
using Veldalin.Api.Models;
using Veldalin.Api.Services;
using Veldalin.Plugins.CredentialManager;

namespace Veldalin.Plugins;

/// <summary>Represents a Credential Manager authorization repository.</summary>
sealed internal class CredentialManagerAuthRepository: AuthRepository
{
    /// <summary>Initializes a new instance of the <see cref="CredentialManagerAuthRepository"/> class.</summary>
    /// <param name="config">The Veldalin configuration.</param>
    /// <param name="service">A service used for HTTP requests.</param>
    /// <param name="converter">A converter used to convert objects to and from JSON.</param>
    public CredentialManagerAuthRepository(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter)
        : this(config, service, converter, session: null)
    {
    }

    /// <summary>Initializes a new instance of the <see cref="CredentialManagerAuthRepository"/> class.</summary>
    /// <param name="config">The Veldalin configuration.</param>
    /// <param name="service">A service used for HTTP requests.</param>
    /// <param name="converter">A converter used to convert objects to and from JSON.</param>
    /// <param name="session">An OAuth session.</param>
    public CredentialManagerAuthRepository(IVeldalinConfig config, IVeldalinService service, IVeldalinConverter converter, OAuthSession? session)
        : base(config, service, converter, session)
    {
        _filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".veldalin", "credentialManager.json");
        Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
        // Watches only the marker file, so sign-in and sign-out in another instance reach this one
        // as SessionAuthenticated or SessionInvalidated.
        _fileWatcher = new FileSystemWatcher(Path.GetDirectoryName(_filePath)!, Path.GetFileName(_filePath));
        _fileWatcher.Created += HandleFileCreated;
        _fileWatcher.Deleted += HandleFileDeleted;
        _fileWatcher.EnableRaisingEvents = true;

        _initialized = true;
    }

    #region Protected Methods

    /// <summary>Releases the unmanaged resources used by this <see cref="CredentialManagerAuthRepository"/> and optionally release the managed resources.</summary>
    /// <param name="disposing"><see langword="true"/> to release both managed and unmanaged resources; <see langword="false"/> to release only unmanaged resources.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            _fileWatcher.EnableRaisingEvents = false;
            _fileWatcher.Created -= HandleFileCreated;
            _fileWatcher.Deleted -= HandleFileDeleted;
            _fileWatcher.Dispose();
            _refreshWaitHandle.Dispose();
            _storageWaitHandle.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>Gets an OAuth session (sync).</summary>
    /// <returns>An OAuth session.</returns>
    public OAuthSession? GetSession()
    {
        var session = RetrieveSession();
        return session;
    }

    /// <summary>Gets an OAuth session.</summary>
    /// <param name="cancellationToken">Used to cancel the operation.</param>
    /// <returns>A task that represents retrieval of the OAuth session.</returns>
    protected override Task<OAuthSession?> GetSessionAsync(CancellationToken cancellationToken = default)
    {
        return Task.FromResult(RetrieveSession());
    }

    /// <summary>Persists an OAuth session.</summary>
    /// <param name="session">The OAuth session.</param>
    /// <param name="cancellationToken">Used to cancel the operation.</param>
    /// <returns>A task that represents persistence of the OAuth session.</returns>
    protected override Task SetSessionAsync(OAuthSession? session, CancellationToken cancellationToken = default)
    {
        // The base constructor may call SetSessionAsync before the fields here are set; this flag
        // skips storage until construction finishes.
        if (_initialized)
        {
            if (session is null)
            {
                PluginHost.Log.Info($"Clear Session {Environment.NewLine}{Environment.StackTrace}");
                ClearSession();
            }
            else
            {
                SaveSession(session);
            }
        }

        return Task.CompletedTask;
    }

    #endregion

    #region Private Methods

    private void ClearSession()
    {
        try
        {
            using (_storageWaitHandle.Lock())
            {
                CredentialStore.DeleteCredential();
                // Watcher events are muted around this process's own file change, so only changes
                // made by other processes raise the session events.
                using (_fileWatcher.DisableEvents())
                {
                    System.IO.File.Delete(_filePath);
                }

                PluginHost.Log.Info("Deleting session succeeded.");
            }
        }
        catch (System.ComponentModel.Win32Exception ex)
        {
            PluginHost.Log.Error(ex, $"Error deleting session. NativeErrorCode: {ex.NativeErrorCode}");
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex, $"Error deleting session. {ex}");
        }
    }

    private void HandleFileCreated(object sender, FileSystemEventArgs e)
    {
        var session = RetrieveSession();
        if (session is not null)
        {
            OnSessionAuthenticated(session);
        }
    }

    private void HandleFileDeleted(object sender, FileSystemEventArgs e) => OnSessionInvalidated();

    private OAuthSession? RetrieveSession()
    {
        try
        {
            // Only waits for the handle to be signaled and does not take the lock, so reads
            // proceed whenever no writer is holding it.
            if (_storageWaitHandle.WaitOne() && _storageWaitHandle.Set())
            {
                var credential = CredentialStore.ReadCredential();
                if (credential is not null)
                {
                    PluginHost.Log.Info("Retrieving session");
                    return JsonConvert.DeserializeObject<OAuthSession>(credential.Password);
                }
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex, "Error retrieving session.");
            // A stored session that cannot be read or deserialized is deleted, so the user has to
            // sign in again instead of failing on every read.
            ClearSession();
        }

        return null;
    }

    private void SaveSession(OAuthSession session)
    {
        try
        {
            using (_storageWaitHandle.Lock())
            {
                PluginHost.Log.Info("Saving session");
                CredentialStore.WriteCredential(JsonConvert.SerializeObject(session));
                using (_fileWatcher.DisableEvents())
                {
                    // The file holds no data; its creation and deletion only signal other
                    // instances that a session was saved or cleared.
                    System.IO.File.WriteAllText(_filePath, string.Empty);
                }

                PluginHost.Log.Info("Saving session succeeded.");
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex, "Saving session failed.");
            // Rethrown so the caller learns that the new session was not persisted.
            throw;
        }
    }

    public override async Task<string?> GetAccessTokenAsync(CancellationToken cancellationToken = default)
    {
        // Serializes token retrieval so concurrent callers do not each run a token refresh in
        // parallel.
        using (await _refreshWaitHandle.LockAsync(cancellationToken).ConfigureAwait(false))
        {
            return await base.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
        }
    }
    #endregion

    #region Private Fields

    private readonly string _filePath;
    private readonly FileSystemWatcher _fileWatcher;
    private readonly SemaphoreSlim _refreshWaitHandle = new SemaphoreSlim(1, 1);
    private readonly bool _initialized;
    /// <summary>
    /// The named system-wide event is shared by every process using the same name, so each plug-in
    /// instance serializes credential-store access with the others. It starts signaled and is
    /// auto-reset.
    /// </summary>
    private readonly EventWaitHandle _storageWaitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, @"VeldalinCredentialManagerHandle");
    #endregion
    
}
