/*
 * Wraps a LaunchDarkly client to expose boolean feature flags, answering each from a local default
 * until the client is initialized. The constructor builds an offline client with only a product
 * context and registers for product and user change messages. Initialize then brings the client
 * online, subscribes to flag changes and identifies with a combined product and user context.
 * After each successful identify, every known flag is broadcast as a FeatureFlagChangedMessage,
 * and single changes from the flag tracker are broadcast the same way. Dispose unsubscribes and
 * disposes the client.
 */
using CommunityToolkit.Mvvm.Messaging;
using LaunchDarkly.Sdk;
using LaunchDarkly.Sdk.Client;
using LaunchDarkly.Sdk.Client.Interfaces;
using Context = LaunchDarkly.Sdk.Context;
using ContextKind = LaunchDarkly.Sdk.ContextKind;

namespace Veldalin.Plugins;

internal sealed class FeatureFlagManager : IDisposable, IRecipient<ProductChangedMessage>, IRecipient<UserChangedMessage>
{
    /// <summary>
    /// Kind used for the product context both in the constructor's initial context and in the
    /// multi-context built by CreateContext.
    /// </summary>
    public static readonly ContextKind ProductContextKind = ContextKind.Of("product");

    private readonly LdClient _client;
    private const string AutoRefreshToken = "auto-refresh-token";
    private const string CoordinationIssues = "coordination-issues";
    private const string ExportGrids = "export-grids";
    private const string ExportLocations = "export-locations";
    private const string ExportModels = "export-models";
    private const string VeldalinInsights = "veldalin-insights";
    private const string RevitLink = "revit-link";

    /// <summary>
    /// Fallback per key, returned when the client is missing or not initialized and passed to
    /// BoolVariation as the default. Its keys are also the only ones RaiseAllFlags broadcasts, so a
    /// new flag needs an entry here and a case in GetFlagFromKey.
    /// </summary>
    private readonly Dictionary<string, bool> _defaults = new()
    {
        { AutoRefreshToken, false },
        { CoordinationIssues, true },
        { ExportGrids, false },
        { ExportLocations, false },
        { ExportModels, false },
        { VeldalinInsights, false },
        { RevitLink, false },
    };
    
    /// <summary>
    /// Each property evaluates the flag afresh on every read; nothing is cached here.
    /// </summary>
    public bool IsAutoRefreshTokenEnabled => TryGetBoolFlag(AutoRefreshToken);

    public bool IsCoordinationIssuesEnabled => TryGetBoolFlag(CoordinationIssues);
    
    public bool IsExportGridsEnabled => TryGetBoolFlag(ExportGrids);

    public bool IsExportLocationsEnabled => TryGetBoolFlag(ExportLocations);

    public bool IsExportModelsEnabled => TryGetBoolFlag(ExportModels);

    public bool IsVeldalinInsightsEnabled => TryGetBoolFlag(VeldalinInsights);

    public bool IsRevitLinkEnabled => TryGetBoolFlag(RevitLink);

    public FeatureFlagManager(LaunchDarklyConfig config, Logger logger, IMessenger messenger)
    {
        // LdClient.Instance is process-wide; if one exists, _client stays null, no messages are
        // registered and every flag property returns its default.
        if (LdClient.Instance is not null)
        {
            logger.Warn("LaunchDarkly client already initialized.");
            return;
        }

        try
        {
            // Offline so Init does not reach the network; Initialize turns it online later.
            // GenerateAnonymousKeys lets the SDK give anonymous contexts their own keys.
            var configuration = LaunchDarkly.Sdk.Client.Configuration.Builder(config.MobileKey, ConfigurationBuilder.AutoEnvAttributes.Enabled)
                                                                      .EnableBackgroundUpdating(true)
                                                                      .GenerateAnonymousKeys(true)
                                                                      .Offline(true)
                                                                      .Build();
            
            var productContext = CreateProductContext();
            
            // Init waits at most one second for the client to start.
            _client = LdClient.Init(configuration, productContext, TimeSpan.FromSeconds(1));

            // Reached only if Init succeeded; RegisterAll subscribes both Receive overloads, so
            // product or user changes re-identify.
            messenger.RegisterAll(this);
        }
        catch (Exception ex)
        {
            // On failure _client stays null and the manager answers only with defaults.
            logger.Error(ex);
        }
    }

    public void Dispose()
    {
        PluginHost.Messenger.UnregisterAll(this);
        
        if (_client is not null)
        {
            // The handler is detached before the client is disposed.
            _client.FlagTracker.FlagValueChanged -= HandleFlagValueChanged;
            _client.Dispose();
        }
    }

    public async Task Initialize()
    {
        // Does nothing when the constructor left _client null.
        if (_client is not null)
        {
            try
            {
                // Going online comes first; SetContext then identifies only if the client reports
                // Initialized.
                await _client.SetOfflineAsync(false).ConfigureAwait(false);

                _client.FlagTracker.FlagValueChanged += HandleFlagValueChanged;
                
                await SetContext().ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }
    }

    /// <summary>
    /// async void, so nothing awaits it; SetContext catches its own exceptions.
    /// </summary>
    public async void Receive(ProductChangedMessage message)
    {
        await SetContext().ConfigureAwait(false);
    }

    public async void Receive(UserChangedMessage message)
    {
        await SetContext().ConfigureAwait(false);
    }

    private void HandleFlagValueChanged(object? sender, FlagValueChangeEvent e)
    {
        RaiseFlagChanged(e.Key, e.NewValue.AsBool);
    }

    private void RaiseAllFlags()
    {
        // Skipped until the client is initialized; afterwards every default key is evaluated and
        // sent, even if unchanged.
        if (_client?.Initialized ?? false)
        {
            foreach (var key in _defaults.Keys)
            {
                var value = TryGetBoolFlag(key);

                RaiseFlagChanged(key, value);
            }
        }
    }

    private async Task SetContext()
    {
        // Without an initialized client the context change is dropped.
        if (_client?.Initialized ?? false)
        {
            try
            {
                var context = CreateContext();

                var success = await _client.IdentifyAsync(context)
                                     .ConfigureAwait(false);

                // Only a successful identify broadcasts flags evaluated for the new context.
                if (success)
                {
                    RaiseAllFlags();
                }
                else
                {
                    PluginHost.Log.Debug("SetContext Failed");
                }
            }
            catch (Exception ex)
            {
                PluginHost.Log.Error(ex);
            }
        }
    }

    private bool TryGetBoolFlag(string key)
    {
        // A key missing from _defaults defaults to false.
        var defaultValue = _defaults.ContainsKey(key) && _defaults[key];

        return _client?.Initialized ?? false 
                   ? _client.BoolVariation(key, defaultValue)
                   : defaultValue;
    }

    private static Context CreateContext()
    {
        var productContext = CreateProductContext();
        var userContext = CreateUserContext();

        // Both contexts go into one multi-context; each half falls back to an anonymous context of
        // its kind on its own.
        return Context.MultiBuilder()
                      .Add(productContext)
                      .Add(userContext)
                      .Build();
    }

    private static Context CreateProductContext()
    {
        try
        {
            var productName = PluginHost.ProductName;
            // Enum.GetName gives null for a value the enum does not define, which fails the check
            // below and leads to the fallback.
            var productType = Enum.GetName(typeof(ProductType), PluginHost.ProductType);
            var productVersion = PluginHost.ProductVersion;

            if (!string.IsNullOrEmpty(productName) && !string.IsNullOrEmpty(productType) && !string.IsNullOrEmpty(productVersion))
            {
                // Example: type name Revit and version 2024 give the key revit-2024.
                var keyValues = new[]
                                {
                                    productType.ToLower(),
                                    productVersion,
                                }
                               .Where(x => !string.IsNullOrEmpty(x));
                
                var key = string.Join("-", keyValues);
                
                return Context.Builder(key)
                              .Kind(ProductContextKind)
                              .Set(nameof(productName), productName)
                              .Set(nameof(productType), productType)
                              .Set(nameof(productVersion), productVersion)
                              .Build();
            }
        }
        catch (NullReferenceException)
        {
            // PluginHost.Session will throw this if Session is unassigned.
        }
        catch (Exception ex)
        {
            PluginHost.Log.Debug(ex);
        }
        
        // Reached when any product value is empty or reading them threw.
        return Context.Builder("placeholder-key")
                      .Kind(ProductContextKind)
                      .Anonymous(true)
                      .Build();
    }

    private static Context CreateUserContext()
    {
        try
        {
            if (PluginHost.Session?.User is { } user)
            {
                // The login is both the context key and the email attribute; the name is set only
                // when it is not blank.
                var contextBuilder = Context.Builder(user.Login)
                                            .Kind(ContextKind.Default)
                                            .Set("id", user.Id)
                                            .Set("email", user.Login);

                if (!string.IsNullOrWhiteSpace(user.Name))
                {
                    contextBuilder.Name(user.Name);
                }

                return contextBuilder.Build();
            }
        }
        catch (NullReferenceException)
        {
            // PluginHost.Session will throw this if Session is unassigned.
        }
        catch (Exception ex)
        {
            PluginHost.Log.Debug(ex);
        }

        return Context.Builder("placeholder-key")
                      .Kind(ContextKind.Default)
                      .Anonymous(true)
                      .Build();
    }
    
    private static FeatureFlag GetFlagFromKey(string key)
    {
        // A key with no case here maps to FeatureFlag.Unknown.
        return key switch
        {
            AutoRefreshToken => FeatureFlag.AutoRefreshToken,
            CoordinationIssues => FeatureFlag.CoordinationIssues,
            ExportGrids => FeatureFlag.ExportGrids,
            ExportLocations => FeatureFlag.ExportLocations,
            ExportModels => FeatureFlag.ExportModels,
            VeldalinInsights => FeatureFlag.VeldalinInsights,
            RevitLink => FeatureFlag.RevitLink,
            _ => FeatureFlag.Unknown,
        };
    }

    private static void RaiseFlagChanged(string key, bool value)
    {
        // Sent on PluginHost.Messenger, not on the messenger given to the constructor.
        PluginHost.Messenger.Send(new FeatureFlagChangedMessage
                                  {
                                      Flag = GetFlagFromKey(key),
                                      Value = value,
                                  });
    }
}
