/*
 * View model for a status bar element that shows an icon and text for the connection state, a logo
 * and text colour that follow the theme, and a progress indicator. It subscribes to the plugin
 * messenger. Authentication, update, rate-limit and progress-stopped messages make it recompute
 * the status. Theme messages only swap the logo and colour, and progress messages drive the bar
 * and can temporarily replace the text. A click opens the login or logout dialog, depending on the
 * last computed status.
 */
using System;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Windows.Media;
using Veldalin.Plugins.Resources;

namespace Veldalin.Plugins;

public partial class VeldalinStatusBarVM : ObservableObject, IRecipient<AuthenticationChangedMessage>, IRecipient<ModelUpdatesAvailableChangedMessage>, IRecipient<PluginUpdateAvailableChangedMessage>, IRecipient<RateLimitChangedMessage>, IRecipient<ThemeChangedMessage>, IRecipient<ProgressChangedMessage>, IRecipient<ProgressStartedMessage>, IRecipient<ProgressStoppedMessage>
{
    [ObservableProperty]
    private ImageSource _veldalinIcon;

    [ObservableProperty]
    private double _progress;

    [ObservableProperty]
    private string _separatorImage;

    [ObservableProperty]
    private bool _showProgress;

    /// <summary>
    /// This is a plain field with no change notification. UpdateStatus writes it and StatusBarClick
    /// reads it. It starts as Disconnected, so a click before the first check finishes opens the
    /// login dialog.
    /// </summary>
    private VeldalinStatus _status = VeldalinStatus.Disconnected;

    [ObservableProperty]
    private bool _showSeparator = true;

    [ObservableProperty]
    private ImageSource _statusIcon;

    [ObservableProperty]
    private string _statusText;

    [ObservableProperty]
    private Brush _textColor;

    public VeldalinStatusBarVM()
    {
        try
        {
            // The disconnected defaults are set first so the bar has something to show while the
            // asynchronous check is still pending.
            SeparatorImage = Images.FindImage("StatusBarSeparator.png");
            StatusIcon = VectorIcons.GetIcon("Icon.Error");
            StatusText = Strings.StatusDisconnected;
            UpdateTheme(UIManager.Theme);
            // RegisterAll subscribes this instance for every IRecipient interface it implements.
            PluginHost.Messenger.RegisterAll(this);

            // This call is not awaited, so its result arrives after construction. UpdateStatus
            // catches its own exceptions.
            UpdateStatus().FireAndForget();
        }
        catch (Exception e)
        {
            // Failures are logged instead of rethrown, so construction still completes.
            PluginHost.Log.Error(e);
        }
    }

    /// <summary>
    /// These async void handlers are safe from escaping exceptions only because UpdateStatus
    /// catches everything inside it.
    /// </summary>
    public async void Receive(AuthenticationChangedMessage message)
    {
        await UpdateStatus();
    }

    public async void Receive(ModelUpdatesAvailableChangedMessage message)
    {
        await UpdateStatus();
    }

    public async void Receive(PluginUpdateAvailableChangedMessage message)
    {
        await UpdateStatus();
    }

    public async void Receive(RateLimitChangedMessage message)
    {
        await UpdateStatus();
    }

    public void Receive(ThemeChangedMessage message)
    {
        UpdateTheme(message.Theme);
    }

    [RelayCommand]
    private void StatusBarClick()
    {
        // Only Connected and Disconnected react. Clicks in the ModelUpdate, PluginUpdate and
        // RateLimited states do nothing.
        switch (_status)
        {
            // Logout
            case VeldalinStatus.Connected:
            {
                UIManager.ShowLogoutDialog();
                break;
            }

            // Login
            case VeldalinStatus.Disconnected:
            {
                UIManager.ShowLoginDialog();
                break;
            }
        }
    }

    private async Task UpdateStatus()
    {
        // The checks run in priority order: not authenticated, then plugin update, then rate
        // limit, then model update. For example, an authenticated session that has both a plugin
        // update and a rate limit shows the plugin update.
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
        catch (Exception e)
        {
            // Errors are logged at debug level only and are not rethrown.
            PluginHost.Log.Debug(e);
        }
    }

    private void UpdateTheme(AppTheme theme)
    {
        // Any theme other than Light gets the white logo and white text.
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

    public void Receive(ProgressChangedMessage message)
    {
        Progress = message.Progress;

        // A null or empty message changes only the progress value and keeps the current text.
        if (!string.IsNullOrEmpty(message.Message))
        {
            StatusText = message.Message;
        }

        // DoEvents processes pending window messages so the change can be drawn while the sender
        // keeps the UI thread busy.
        Application.DoEvents();
    }

    public void Receive(ProgressStartedMessage message)
    {
        // The bar resets to 0 so a new run does not start from the previous run's value.
        Progress = 0;
        ShowProgress = true;

        if (!string.IsNullOrEmpty(message.Message))
        {
            StatusText = message.Message;
        }

        Application.DoEvents();
    }

    public async void Receive(ProgressStoppedMessage message)
    {
        Progress = 0;
        ShowProgress = false;
        // This replaces any text left by progress messages with the recomputed status.
        await UpdateStatus();
        Application.DoEvents();
    }

    private enum VeldalinStatus
    {
        Connected,
        Disconnected,
        ModelUpdate,
        PluginUpdate,
        RateLimited
    }
}
