/*
 * Keeps the OAuth session as JSON in the Windows credential store and uses an empty file in the
 * user's ".veldalin" folder as a marker that other instances watch. Saving writes the credential
 * and then the file, and clearing deletes both, all while holding a machine-wide named wait
 * handle. A file watcher turns a created marker into a session-authenticated event when a stored
 * session can be read, and a deleted marker into a session-invalidated event. Access-token
 * requests in one instance are serialized through a one-slot semaphore.
 */
namespace Veldalin.Plugins
{
  using System;
  using System.ComponentModel;
  using System.IO;
  using System.Threading;
  using System.Threading.Tasks;
  using Newtonsoft.Json;
  using Veldalin.Api.Auth;
  using Veldalin.Api.Config;
  using Veldalin.Api.Converters;
  using Veldalin.Api.Models;
  using Veldalin.Api.Services;
  using Veldalin.Plugins.CredentialManager;

  /// <summary>
  /// Maintains the session using Windows Credential Manager.
  /// </summary>
  internal sealed class CredentialManagerAuthRepository : AuthRepository
  {
    private readonly string _filePath;

    private readonly FileSystemWatcher _fileWatcher;

    /// <summary>
    /// Stays false while the base constructor runs, because this constructor's body runs only after
    /// the base constructor returns.
    /// </summary>
    private readonly bool _initialized;

    private readonly EventWaitHandle _storageWaitHandle;

    public CredentialManagerAuthRepository(
      IVeldalinConfig config,
      IVeldalinService service,
      IVeldalinConverter converter)
      : this(config, service, converter, default)
    {
    }

    /// <summary>
    /// Field initializers run before the base constructor, so this semaphore already exists if base
    /// construction touches it.
    /// </summary>
    private readonly SemaphoreSlim _refreshWaitHandle = new SemaphoreSlim(1, 1);

    public CredentialManagerAuthRepository(
      IVeldalinConfig config,
      IVeldalinService service,
      IVeldalinConverter converter,
      OAuthSession session)
      : base(config, service, converter, session)
    {
      // Named wait handle, so every instance on the machine that uses this name shares it. It
      // starts signaled and is auto-reset, so a reader or writer waits while a holder has it.
      _storageWaitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, "VeldalinCredentialManagerHandle");

      _filePath = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.UserProfile),
        ".veldalin",
        "credentialManager.json");

      // The watcher needs an existing directory to watch.
      Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);

      _fileWatcher = new FileSystemWatcher(
        Path.GetDirectoryName(_filePath),
        Path.GetFileName(_filePath));

      _fileWatcher.Created += HandleFileCreated;
      _fileWatcher.Deleted += HandleFileDeleted;

      _fileWatcher.EnableRaisingEvents = true;

      // From here on, SetSessionAsync writes to or clears the store instead of ignoring the call.
      _initialized = true;
    }

    public override async Task<string> GetAccessTokenAsync(
      CancellationToken cancellationToken = default)
    {
      // Only one caller in this instance runs the base token logic at a time, and the others wait
      // their turn.
      using (await _refreshWaitHandle.LockAsync(cancellationToken).ConfigureAwait(false))
      {
        return await base.GetAccessTokenAsync(cancellationToken).ConfigureAwait(false);
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Events are turned off and unhooked before the handles are disposed, so a late file event
        // does not reach disposed objects.
        _fileWatcher.EnableRaisingEvents = false;
        _fileWatcher.Created -= HandleFileCreated;
        _fileWatcher.Deleted -= HandleFileDeleted;
        _fileWatcher.Dispose();
        _refreshWaitHandle.Dispose();
        _storageWaitHandle.Dispose();
      }

      base.Dispose(disposing);
    }

    public OAuthSession GetSession() => RetrieveSession();

    protected override Task<OAuthSession> GetSessionAsync(
      CancellationToken cancellationToken = default)
      => Task.FromResult(RetrieveSession());

    protected override Task SetSessionAsync(
      OAuthSession session,
      CancellationToken cancellationToken = default)
    {
      // A call made before construction finishes changes nothing.
      if (_initialized)
      {
        // A null session means sign-out, so the stored credential and the marker file are removed.
        if (session is null)
        {
          PluginHost.Log.Info(
            "Clear Session " + Environment.NewLine + Environment.StackTrace);
          ClearSession();
        }
        else
        {
          SaveSession(session);
        }
      }

      return Task.CompletedTask;
    }

    /// <summary>
    /// Errors are logged and swallowed, so clearing never throws to the caller.
    /// </summary>
    private void ClearSession()
    {
      try
      {
        using (_storageWaitHandle.Lock())
        {
          CredentialStore.DeleteCredential();

          using (_fileWatcher.DisableEvents())
          {
            File.Delete(_filePath);
          }

          PluginHost.Log.Info("Deleting session succeeded.");
        }
      }
      catch (Win32Exception ex)
      {
        PluginHost.Log.Error(
          ex,
          $"Error deleting session. NativeErrorCode: {ex.NativeErrorCode}");
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex, $"Error deleting session. {ex}");
      }
    }

    /// <summary>
    /// Fires when another process writes the marker file, and reads the session that process
    /// stored.
    /// </summary>
    private void HandleFileCreated(object sender, FileSystemEventArgs e)
    {
      var session = RetrieveSession();
      if (session is not null)
      {
        OnSessionAuthenticated(session);
      }
    }

    private void HandleFileDeleted(object sender, FileSystemEventArgs e)
      => OnSessionInvalidated();

    private OAuthSession RetrieveSession()
    {
      try
      {
        // Waits until no holder has the handle, then signals it again at once, so a read is
        // blocked by a writer but never holds the handle itself.
        var locked = _storageWaitHandle.WaitOne() && _storageWaitHandle.Set();

        if (locked)
        {
          var credential = CredentialStore.ReadCredential();

          if (credential is not null)
          {
            PluginHost.Log.Info("Retrieving session");

            return JsonConvert.DeserializeObject<OAuthSession>(credential.Password);
          }
        }
      }
      catch (Exception e)
      {
        PluginHost.Log.Error(e, "Error retrieving session.");

        // A credential that cannot be read or parsed is deleted, and null is returned.
        ClearSession();
      }

      return default;
    }

    /// <summary>
    /// Unlike ClearSession, failures are rethrown after logging.
    /// </summary>
    private void SaveSession(OAuthSession session)
    {
      try
      {
        using (_storageWaitHandle.Lock())
        {
          PluginHost.Log.Info("Saving session");

          CredentialStore.WriteCredential(JsonConvert.SerializeObject(session, Formatting.None));

          using (_fileWatcher.DisableEvents())
          {
            // Only the file's existence matters, so it is written empty after the credential is
            // stored.
            File.WriteAllText(_filePath, string.Empty);
          }

          PluginHost.Log.Info("Saving session succeeded.");
        }
      }
      catch (Exception ex)
      {
        PluginHost.Log.Error(ex, "Saving session failed.");
        throw;
      }
    }
  }
}
