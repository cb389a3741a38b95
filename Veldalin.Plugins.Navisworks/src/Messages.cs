/*
 * Payload-free records that ApiManager sends to announce rate-limit and authentication changes.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;
using Veldalin.Api.Storage;

namespace Veldalin.Plugins;

public sealed record RateLimitChangedMessage;

public sealed record AuthenticationChangedMessage;
