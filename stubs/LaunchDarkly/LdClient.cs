// Stand-in for LaunchDarkly.Sdk.Client (LaunchDarkly client SDK; not served): only the members the plug-ins call.
// No network: flag values come from a local JSON file ({"flag-key": true, ...}) named by the configuration's mobile key
// when that key ends in ".json"; a key not in the file (or no file) gives the caller's default. Editing the file raises
// FlagTracker.FlagValueChanged for each flag whose value changed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using LaunchDarkly.Sdk.Client.Interfaces;
using Newtonsoft.Json;

namespace LaunchDarkly.Sdk.Client
{
    public sealed class Configuration
    {
        internal Configuration(ConfigurationBuilder builder)
        {
            MobileKey = builder.MobileKey;
            Offline = builder.IsOffline;
        }

        public string MobileKey { get; }
        public bool Offline { get; }

        public static ConfigurationBuilder Builder(string mobileKey, ConfigurationBuilder.AutoEnvAttributes autoEnvAttributes) =>
            new ConfigurationBuilder(mobileKey);
    }

    public sealed class ConfigurationBuilder
    {
        public enum AutoEnvAttributes
        {
            Enabled,
            Disabled,
        }

        internal ConfigurationBuilder(string mobileKey) => MobileKey = mobileKey;

        internal string MobileKey { get; }
        internal bool IsOffline { get; private set; }

        public ConfigurationBuilder GenerateAnonymousKeys(bool generate) => this;
        public ConfigurationBuilder EnableBackgroundUpdating(bool enable) => this;
        public ConfigurationBuilder Offline(bool offline) { IsOffline = offline; return this; }
        public Configuration Build() => new Configuration(this);
    }

    public sealed class LdClient : IDisposable
    {
        private readonly object _lock = new object();
        private readonly object _reloadLock = new object();
        private readonly string _flagFile;
        private readonly FileSystemWatcher _watcher;
        private readonly Tracker _tracker = new Tracker();
        private Dictionary<string, bool> _values = new Dictionary<string, bool>();

        private LdClient(Configuration config, Context context)
        {
            Context = context;
            Offline = config.Offline;
            if (config.MobileKey != null && config.MobileKey.EndsWith(".json", StringComparison.OrdinalIgnoreCase))
            {
                _flagFile = Path.GetFullPath(config.MobileKey);
                _values = ReadFlags();
                if (Directory.Exists(Path.GetDirectoryName(_flagFile)))
                {
                    _watcher = new FileSystemWatcher(Path.GetDirectoryName(_flagFile), Path.GetFileName(_flagFile));
                    _watcher.Changed += (_, _) => Reload();
                    _watcher.Created += (_, _) => Reload();
                    _watcher.EnableRaisingEvents = true;
                }
            }
        }

        public static LdClient Instance { get; private set; }

        public Context Context { get; private set; }
        public bool Initialized { get; private set; }
        public bool Offline { get; private set; }
        public IFlagTracker FlagTracker => _tracker;

        public static LdClient Init(Configuration config, Context context, TimeSpan maxWaitTime)
        {
            var client = new LdClient(config, context) { Initialized = true };
            Instance = client;
            return client;
        }

        public bool BoolVariation(string key, bool defaultValue = false)
        {
            lock (_lock)
                return _values.TryGetValue(key, out var value) ? value : defaultValue;
        }

        public Task<bool> IdentifyAsync(Context context)
        {
            Context = context;
            return Task.FromResult(true);
        }

        public Task<bool> SetOfflineAsync(bool offline)
        {
            Offline = offline;
            return Task.FromResult(true);
        }

        /// <summary>Re-reads the flag file and reports each flag whose value changed.</summary>
        public void Reload()
        {
            // One reload at a time: a read started earlier, of a file still being written, never lands after a later one.
            lock (_reloadLock)
            {
                var next = ReadFlags();
                Dictionary<string, bool> previous;
                lock (_lock)
                {
                    previous = _values;
                    _values = next;
                }
                foreach (var pair in next)
                {
                    if (!previous.TryGetValue(pair.Key, out var old) || old != pair.Value)
                        _tracker.Raise(new FlagValueChangeEvent(pair.Key, LdValue.Of(old), LdValue.Of(pair.Value)));
                }
            }
        }

        public void Dispose()
        {
            _watcher?.Dispose();
            if (Instance == this)
                Instance = null;
        }

        private Dictionary<string, bool> ReadFlags()
        {
            for (var attempt = 0; ; attempt++)
            {
                try
                {
                    if (!File.Exists(_flagFile))
                        return new Dictionary<string, bool>();
                    // Shared for writing, so the one who edits the file is never refused while it is read.
                    using var reader = new StreamReader(new FileStream(_flagFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                    // An empty file is one the writer has only just opened: it keeps the values, as a half-written one does.
                    return JsonConvert.DeserializeObject<Dictionary<string, bool>>(reader.ReadToEnd()) ?? _values;
                }
                catch (IOException) when (attempt < 5)
                {
                    // The writer may still hold the file.
                    System.Threading.Thread.Sleep(50);
                }
                catch (JsonException)
                {
                    return _values;
                }
            }
        }

        private sealed class Tracker : IFlagTracker
        {
            public event EventHandler<FlagValueChangeEvent> FlagValueChanged;

            internal void Raise(FlagValueChangeEvent e) => FlagValueChanged?.Invoke(this, e);
        }
    }
}

namespace LaunchDarkly.Sdk.Client.Interfaces
{
    public interface IFlagTracker
    {
        event EventHandler<FlagValueChangeEvent> FlagValueChanged;
    }

    public sealed class FlagValueChangeEvent
    {
        public FlagValueChangeEvent(string key, LdValue oldValue, LdValue newValue)
        {
            Key = key;
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string Key { get; }
        public LdValue OldValue { get; }
        public LdValue NewValue { get; }
        public bool Deleted => false;
    }
}
