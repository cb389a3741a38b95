/*
 * Empty message record that the camera controller sends after it changes the issues view.
 */
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

public sealed record CameraChangedMessage();
