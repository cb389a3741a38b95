/*
 * Drives the plugin's status bar entry, showing an icon, text and colours for the current
 * connection state. UpdateStatus recomputes that state once at construction. It runs again
 * whenever the messenger delivers an authentication, plugin update, rate limit or model update
 * change. A theme message only swaps the logo and text colour. A click opens the login or logout
 * dialog depending on the last computed state.
 */
using System.Windows.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins;

public partial class VeldalinStatusBarVM : ObservableObject,
    IRecipient<AuthenticationChangedMessage>,
    IRecipient<ModelUpdatesAvailableChangedMessage>,
    IRecipient<PluginUpdateAvailableChangedMessage>,
    IRecipient<RateLimitChangedMessage>,
    IRecipient<ThemeChangedMessage>
{
    /// <summary>
    /// Holds the last state computed by UpdateStatus, which StatusBarClick reads to choose a
    /// dialog.
    /// </summary>
    private VeldalinStatus _status = VeldalinStatus.Disconnected;

    [ObservableProperty]
    private ImageSource? _veldalinIcon;

    [ObservableProperty]
    private double _progress;

    [ObservableProperty]
    private string? _separatorImage;

    [ObservableProperty]
    private bool _showProgress;

    [ObservableProperty]
    private bool _showSeparator = true;

    [ObservableProperty]
    private ImageSource? _statusIcon;

    [ObservableProperty]
    private string? _statusText;

    [ObservableProperty]
    private Brush? _textColor;

    /// <summary>
    /// The bar starts in the disconnected look until the asynchronous check finishes. Any failure
    /// during setup is logged and leaves the remaining steps undone.
    /// </summary>
    public VeldalinStatusBarVM()
    {
        try
        {
            SeparatorImage = Images.FindImage("StatusBarSeparator.png");
            StatusIcon = VectorIcons.GetIcon("Icon.Error");
            StatusText = Strings.StatusDisconnected;
            UpdateTheme(UIManager.Theme);
            // Overrides the field's initial true, so the separator starts hidden.
            ShowSeparator = false;
            PluginHost.Messenger.RegisterAll(this);
            UpdateStatus().FireAndForget();
        }
        catch (Exception ex)
        {
            PluginHost.Log.Error(ex);
        }
    }

    private enum VeldalinStatus
    {
        Connected,
        Disconnected,
        ModelUpdate,
        PluginUpdate,
        RateLimited,
    }

    /// <summary>
    /// These handlers are async void, and UpdateStatus catches exceptions thrown by its checks.
    /// </summary>
    public async void Receive(AuthenticationChangedMessage message) => await UpdateStatus();

    public async void Receive(ModelUpdatesAvailableChangedMessage message) => await UpdateStatus();

    public async void Receive(PluginUpdateAvailableChangedMessage message) => await UpdateStatus();

    public async void Receive(RateLimitChangedMessage message) => await UpdateStatus();

    public void Receive(ThemeChangedMessage message) => UpdateTheme(message.Theme);

    [RelayCommand]
    private void StatusBarClick()
    {
        // Only the connected and disconnected states react to a click, and the update and
        // rate-limit states do nothing.
        switch (_status)
        {
            case VeldalinStatus.Connected:
                UIManager.ShowLogoutDialog();
                break;
            case VeldalinStatus.Disconnected:
                UIManager.ShowLoginDialog();
                break;
        }
    }

    /// <summary>
    /// Checks run in a fixed priority: signed out, then plugin update, then rate limit, then model
    /// updates, else connected. For example, a signed-in user who is rate limited with model
    /// updates pending sees the rate-limit warning. If a check throws, the exception is logged at
    /// debug level and the previous status stays shown.
    /// </summary>
    private async Task UpdateStatus()
    {
        try
        {
            if (!await PluginHost.Api.IsAuthenticated())
            {
                _status = VeldalinStatus.Disconnected;
                StatusIcon = VectorIcons.GetIcon("Icon.Error");
                StatusText = Strings.StatusDisconnected;
            }
            else if (PluginHost.UpdateManager.UpdateAvailable)
            {
                _status = VeldalinStatus.PluginUpdate;
                StatusIcon = VectorIcons.GetIcon("Icon.Error");
                StatusText = Strings.StatusPluginUpdate;
            }
            else if (PluginHost.Api.IsRateLimited)
            {
                _status = VeldalinStatus.RateLimited;
                StatusIcon = VectorIcons.GetIcon("Icon.Warning");
                StatusText = Strings.StatusRateLimited;
            }
            else if (PluginHost.Document.UpdatesAvailable)
            {
                _status = VeldalinStatus.ModelUpdate;
                StatusIcon = VectorIcons.GetIcon("Icon.Warning");
                StatusText = Strings.StatusModelUpdate;
            }
            else
            {
                _status = VeldalinStatus.Connected;
                StatusIcon = VectorIcons.GetIcon("Icon.Success");
                StatusText = Strings.StatusConnected;
            }
        }
        catch (Exception ex)
        {
            PluginHost.Log.Debug(ex);
        }
    }

    /// <summary>
    /// Any theme other than Light gets the white logo and white text.
    /// </summary>
    private void UpdateTheme(AppTheme theme)
    {
        if (theme == AppTheme.Light)
        {
            VeldalinIcon = VectorIcons.GetIcon("Icon.Veldalin.Black");
            TextColor = new SolidColorBrush(Colors.Black);
        }
        else
        {
            VeldalinIcon = VectorIcons.GetIcon("Icon.Veldalin.White");
            TextColor = new SolidColorBrush(Colors.White);
        }
    }
}
