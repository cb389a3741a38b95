/*
 * Answers feature-flag queries from LaunchDarkly and broadcasts flag values as
 * FeatureFlagChangedMessage on PluginHost.Messenger. The constructor builds the client offline
 * with a product-only context, and Initialize must follow to take it online, subscribe to flag
 * changes and identify a combined product-and-user context. Product and user change messages
 * repeat that identification, and each success re-broadcasts every flag listed in _defaults. Flag
 * reads fall back to _defaults whenever the client is missing or not initialized.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using LaunchDarkly.Sdk;
using LaunchDarkly.Sdk.Client;
using LaunchDarkly.Sdk.Client.Interfaces;

namespace Veldalin.Plugins
{
  internal sealed class FeatureFlagManager : IDisposable, IRecipient<ProductChangedMessage>, IRecipient<UserChangedMessage>
  {
    public static readonly ContextKind ProductContextKind = ContextKind.Of("product");

    private readonly LdClient _client;
    /// <summary>
    /// Fallback value for each known flag key, and also the set of keys that RaiseAllFlags
    /// broadcasts; any key absent here defaults to false.
    /// </summary>
    private readonly Dictionary<string, bool> _defaults = new(){
      { AutoRefreshToken,   false  },
      { CoordinationIssues, false  },
      { ExportGrids,        false  },
      { ExportLocations,    false  },
      { ExportModels,       true   },
      { VeldalinInsights,    false  },
      { RevitLink,          false  }
    };

    private const string AutoRefreshToken = "auto-refresh-token";
    private const string CoordinationIssues = "coordination-issues";
    private const string ExportGrids = "export-grids";
    private const string ExportLocations = "export-locations";
    private const string ExportModels = "export-models";
    private const string VeldalinInsights = "veldalin-insights";
    private const string RevitLink = "revit-link";

    public bool IsAutoRefreshTokenEnabled => TryGetBoolFlag(AutoRefreshToken);
    public bool IsCoordinationIssuesEnabled => TryGetBoolFlag(CoordinationIssues);
    public bool IsExportGridsEnabled => TryGetBoolFlag(ExportGrids);
    public bool IsExportLocationsEnabled => TryGetBoolFlag(ExportLocations);
    public bool IsExportModelsEnabled => TryGetBoolFlag(ExportModels);
    public bool IsVeldalinInsightsEnabled => TryGetBoolFlag(VeldalinInsights);
    public bool IsRevitLinkEnabled => TryGetBoolFlag(RevitLink);

    public FeatureFlagManager(LaunchDarklyConfig config, Logger logger, IMessenger messenger)
    {
      // Only one LdClient may exist. When one already does, _client stays null and nothing
      // registers with the messenger, so Initialize does nothing and every flag reads its default.
      if (LdClient.Instance != null)
      {
        logger.Warn("LaunchDarkly client already initialized.");
        return;
      }

      try
      {
        // The client starts offline; Initialize later switches it online.
        var cfg = Configuration
          .Builder(config.MobileKey, ConfigurationBuilder.AutoEnvAttributes.Enabled)
          .GenerateAnonymousKeys(true)
          .EnableBackgroundUpdating(true)
          .Offline(true)
          .Build();

        // Only the product is known at this point; the user joins the context later in SetContext.
        var ctx = CreateProductContext();

        _client = LdClient.Init(cfg, ctx, TimeSpan.FromSeconds(1));
        // Registration happens only after Init succeeds, so a throwing Init leaves nothing
        // registered.
        messenger.RegisterAll(this);
      }
      catch (Exception ex) { logger.Error(ex); }
    }

    public void Dispose()
    {
      PluginHost.Messenger.UnregisterAll(this);

      if (_client is null) { return; }

      _client.FlagTracker.FlagValueChanged -= HandleFlagValueChanged;
      _client.Dispose();
    }

    public async Task Initialize()
    {
      if (_client is not null)
      {
        try
        {
          // The client goes online first, then the change handler is attached, then SetContext
          // identifies and, on success, broadcasts the current value of every flag. That broadcast
          // also covers changes that arrived before the subscription.
          await _client.SetOfflineAsync(false).ConfigureAwait(false);
          _client.FlagTracker.FlagValueChanged += HandleFlagValueChanged;
          await SetContext().ConfigureAwait(false);
        }
        catch (Exception ex) { PluginHost.Log.Error(ex); }
      }
    }

    /// <summary>
    /// This is async void, so the messenger does not await it; SetContext catches its own
    /// exceptions, so none escape here.
    /// </summary>
    public async void Receive(ProductChangedMessage message)
    {
      await SetContext().ConfigureAwait(false);
    }

    public async void Receive(UserChangedMessage message)
    {
      await SetContext().ConfigureAwait(false);
    }

    private void HandleFlagValueChanged(object sender, FlagValueChangeEvent e)
    {
      // Every changed key is forwarded, including keys not in _defaults, which map to
      // FeatureFlag.Unknown.
      RaiseFlagChanged(e.Key, e.NewValue.AsBool);
    }

    private void RaiseAllFlags()
    {
      if (_client?.Initialized ?? false)
      {
        foreach (var key in _defaults.Keys)
        {
          var flagState = TryGetBoolFlag(key);
          RaiseFlagChanged(key, flagState);
        }
      }
    }

    private async Task SetContext()
    {
      if (_client?.Initialized ?? false) {
        try {
          var context = CreateContext();
          // On a false result the flags are not re-broadcast and only a debug line is logged.
          if (await _client.IdentifyAsync(context).ConfigureAwait(false))
          {
            RaiseAllFlags();
            return;
          }
          PluginHost.Log.Debug("SetContext Failed");
        }
        catch (Exception ex) { PluginHost.Log.Error(ex); }
      }
    }

    /// <summary>
    /// Example: an unknown key with no initialized client gives false, and export-models gives
    /// true. Once the client is initialized, BoolVariation's answer wins, and the _defaults value
    /// is passed as its fallback.
    /// </summary>
    private bool TryGetBoolFlag(string key)
    {
      // Start from the default value if it has one
      var flag = _defaults.ContainsKey(key) && _defaults[key];

      // Try to get the actual value from launch darkly
      if (_client?.Initialized ?? false) {
        return _client.BoolVariation(key, flag);
      }
      return flag;
    }

    private static Context CreateContext()
    {
      return Context.MultiBuilder()
        .Add(CreateProductContext())
        .Add(CreateUserContext())
        .Build();
    }

    private static Context CreateProductContext()
    {
      try {
        var name = PluginHost.ProductName;
        var type = Enum.GetName(typeof(ProductType), PluginHost.ProductType);
        var version = PluginHost.ProductVersion;
        // All three values must be non-empty, otherwise the anonymous fallback is used.
        // Enum.GetName returns null for an undefined ProductType, which also falls back. Example:
        // type Alpha with version 2.0 gives the key alpha-2.0.
        if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(type) && !string.IsNullOrEmpty(version))
        {
          return Context.Builder(string.Join("-", new[]{type.ToLower(), version}.Where(x => !string.IsNullOrEmpty(x))))
            .Kind(ProductContextKind)
            .Set("productName", name)
            .Set("productType", type)
            .Set("productVersion", version)
            .Build();
        }
      } catch (NullReferenceException) { /* Safety check */ }
        catch (Exception ex) { PluginHost.Log.Debug(ex); }
      return Context.Builder("placeholder-key").Kind(ProductContextKind).Anonymous(true).Build();
    }

    private static Context CreateUserContext()
    {
      try
      {
        var user = PluginHost.Session?.User;
        if (user is not null)
        {
          // The login serves as both the context key and the email attribute, and a null or
          // whitespace name is left unset.
          var userContext = Context.Builder(user.Login).Kind(ContextKind.Default);
          userContext.Set("id", user.Id);
          userContext.Set("email", user.Login);
          if (!string.IsNullOrWhiteSpace(user.Name)) { userContext.Name(user.Name); }
          return userContext.Build();
        }
      } catch (NullReferenceException) { /* Safety check */ }
        catch (Exception ex) { PluginHost.Log.Debug(ex); }
      return Context.Builder("placeholder-key").Kind(ContextKind.Default).Anonymous(true).Build();
    }

    private static FeatureFlag GetFlagFromKey(string key)
    {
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
      var flag = GetFlagFromKey(key);
      var message = new FeatureFlagChangedMessage { Flag = flag, Value = value };
      // The message is sent on PluginHost.Messenger, not on the messenger passed to the
      // constructor.
      PluginHost.Messenger.Send(message);
    }
  }
}
