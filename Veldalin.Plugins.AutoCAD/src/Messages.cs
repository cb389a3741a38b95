using CommunityToolkit.Mvvm.Messaging.Messages;

namespace Veldalin.Plugins;

/// <summary>
/// A message used to notify a subscriber the rate limit has changed.
/// </summary>
public sealed record RateLimitChangedMessage;

/// <summary>
/// A message used to notify a subscriber the authentication status has changed.
/// </summary>
public sealed record AuthenticationChangedMessage;
