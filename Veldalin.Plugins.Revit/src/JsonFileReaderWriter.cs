/*
 * Stores one object of type T as JSON in a single file, optionally protected for the current
 * Windows user and Base64-encoded. A named EventWaitHandle, created signaled and auto-reset, acts
 * as a lock shared by every instance that uses the same systemName. Writes and deletes hold that
 * lock and mute the watcher, so they do not report their own changes. The watcher raises
 * FileChanged for outside creation, change, deletion or rename. Failures are logged at debug level
 * and surface as null or false.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
using System.Text;

namespace Veldalin.Plugins
{
    // Provides methods for reading and writing objects as JSON contents to a local file.
    // This is thread safe and can be used across processes to control global access to the file.
    // NOTE: This implementation does not track modifications to the contents of the file and
    // instead fully overwrites the contents every time it is written. This has little impact
    // for small files but may impact performance as the contents grow.
    internal sealed class JsonFileReaderWriter<T> : IDisposable where T : class
    {
        /// <summary>
        /// Null members are left out of the written JSON.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings = new()
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        private readonly bool _encrypt;

        private readonly string _fileDirectory;
        private readonly string _filePath;

        private readonly EventWaitHandle _waitHandle;
        private readonly FileSystemWatcher _watcher;

        public EventHandler? FileChanged;

        public JsonFileReaderWriter(string filePath, string? systemName = default, bool encrypt = false)
        {
            _encrypt = encrypt;
            _filePath = filePath;
            _fileDirectory = Path.GetDirectoryName(filePath)!;

            _ = Directory.CreateDirectory(_fileDirectory);

            // Starting signaled lets the first caller pass at once, and AutoReset lets one waiter
            // through per Set. With a null systemName the handle is local to this instance, so no
            // other process shares it.
            _waitHandle = new EventWaitHandle(true, EventResetMode.AutoReset, systemName);

            // The filter is the file's own name, so other files in the directory raise no events.
            _watcher = new FileSystemWatcher(_fileDirectory, Path.GetFileName(filePath));
            _watcher.Changed += HandleFileWatcherEvent;
            _watcher.Created += HandleFileWatcherEvent;
            _watcher.Deleted += HandleFileWatcherEvent;
            _watcher.Error += HandleFileWatcherError;
            _watcher.Renamed += HandleFileWatcherEvent;
            _watcher.EnableRaisingEvents = true;
        }

        public void DeleteFile()
        {
            try
            {
                // The lock is taken before the watcher is muted. Disposal runs in reverse, so
                // events resume before the lock is released.
                using (_waitHandle.Lock())
                using (_watcher.DisableEvents())
                {
                    if (File.Exists(_filePath))
                    {
                        File.Delete(_filePath);
                    }
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Debug(ex);
            }
        }

        public void Dispose()
        {
            _watcher.EnableRaisingEvents = false;
            _watcher.Changed -= HandleFileWatcherEvent;
            _watcher.Created -= HandleFileWatcherEvent;
            _watcher.Deleted -= HandleFileWatcherEvent;
            _watcher.Error -= HandleFileWatcherError;
            _watcher.Dispose();

            _waitHandle.Dispose();

        }

        public T? ReadFile()
        {
            try
            {
                // The read waits for any writer to finish, then releases the handle at once. The
                // read itself therefore runs without holding it, and FileShare.ReadWrite lets a
                // writer start meanwhile.
                if (_waitHandle.WaitOne() && _waitHandle.Set() && File.Exists(_filePath))
                {
                    using var fileStream = new FileStream(_filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    using var streamReader = new StreamReader(fileStream);

                    var content = streamReader.ReadToEnd();

                    if (_encrypt)
                    {
                        // Content is Base64-decoded and then unprotected with the current user's
                        // key. Content written by another user or left unencrypted throws here,
                        // and the method returns null through the catch.
                        var bytes = ProtectedData.Unprotect(Convert.FromBase64String(content), null, DataProtectionScope.CurrentUser);
                        content = Encoding.UTF8.GetString(bytes);
                    }

                    return JsonConvert.DeserializeObject<T>(content);
                }

            }
            catch (Exception ex)
            {
                PluginHost.Log.Debug(ex);
            }

            // Null when the file is missing or when any step throws.
            return default;
        }

        public bool WriteFile(T contents)
        {
            try
            {
                using (_waitHandle.Lock())
                using (_watcher.DisableEvents())
                {
                    // Recreates the directory in case it was removed after construction.
                    _ = Directory.CreateDirectory(_fileDirectory);

                    var serializedContent = JsonConvert.SerializeObject(contents, _serializerSettings);

                    if (_encrypt)
                    {
                        serializedContent = Convert.ToBase64String(ProtectedData.Protect(Encoding.UTF8.GetBytes(serializedContent), null, DataProtectionScope.CurrentUser));
                    }

                    // Truncating an existing file means shorter new content leaves no trailing
                    // bytes from the old content.
                    var fileMode = File.Exists(_filePath) ? FileMode.Truncate : FileMode.Create;

                    // FileShare.None makes other openers fail during the write, including readers
                    // in other processes, which then log the error and return null.
                    using var fileStream = new FileStream(_filePath, fileMode, FileAccess.Write, FileShare.None);
                    using var streamWriter = new StreamWriter(fileStream);
                    streamWriter.Write(serializedContent);

                    // The writer flushes on disposal after this return value is set; if that flush
                    // throws, the catch returns false instead.
                    return true;
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Debug(ex);
            }

            return false;
        }

        private void HandleFileWatcherEvent(object sender, FileSystemEventArgs e)
        {
            FileChanged?.Invoke(this, EventArgs.Empty);
        }

        private void HandleFileWatcherError(object sender, ErrorEventArgs e)
        {
            // Watcher errors are only logged, and FileChanged is not raised for them.
            PluginHost.Log.Debug(e.GetException());
        }
    }
}
