/*
 * View model for the plugin's status bar entry: it shows an icon and text for the most pressing
 * state among signed out, plugin update, rate limited, model updates and connected. The
 * constructor sets signed-out defaults, applies the current theme, registers for messenger
 * messages and starts a first status check without waiting for it. Each of the four status
 * messages reruns that check, and a theme message swaps the logo and text color. A click opens the
 * login or logout dialog based on the last computed state.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using Veldalin.Plugins.Resources;
using System;
using System.Threading.Tasks;
using System.Windows.Media;

namespace Veldalin.Plugins
{
    public partial class VeldalinStatusBarVM
        : ObservableObject
            , IRecipient<AuthenticationChangedMessage>
            , IRecipient<ModelUpdatesAvailableChangedMessage>
            , IRecipient<PluginUpdateAvailableChangedMessage>
            , IRecipient<RateLimitChangedMessage>
            , IRecipient<ThemeChangedMessage>
    {
        #region AutoProperties

        /// <summary>
        /// The CommunityToolkit source generator turns each of these fields into a public property,
        /// such as VeldalinIcon, that raises change notification when set.
        /// </summary>
        [ObservableProperty]
        private ImageSource _veldalinIcon;

        [ObservableProperty]
        private double _progress;

        [ObservableProperty]
        private string _separatorImage;

        [ObservableProperty]
        private bool _showProgress;

        /// <summary>
        /// Starts as true but the constructor sets it to false.
        /// </summary>
        [ObservableProperty]
        private bool _showSeparator = true;

        [ObservableProperty]
        private ImageSource _statusIcon;

        [ObservableProperty]
        private string _statusText;

        [ObservableProperty]
        private System.Windows.Media.Brush _textColor;

        #endregion AutoProperties

        #region Properties

        private enum VeldalinStatus
        {
            Connected = 0,
            Disconnected,
            ModelUpdate,
            PluginUpdate,
            RateLimited,
        }

        /// <summary>
        /// Starts as Disconnected so a click before the first status check opens the login dialog.
        /// </summary>
        private VeldalinStatus _status = VeldalinStatus.Disconnected;

        #endregion Properties

        #region Constructors

        public VeldalinStatusBarVM()
        {
            // Any exception during setup is logged and not rethrown, so later steps such as
            // messenger registration are skipped when an earlier one fails.
            try
            {
                SeparatorImage = Images.FindImage("StatusBarSeparator.png");
                StatusIcon = VectorIcons.GetIcon("Icon.Error");
                StatusText = Strings.StatusDisconnected;

                UpdateTheme(UIManager.Theme);

                ShowSeparator = false;

                // RegisterAll subscribes this instance for every IRecipient interface the class
                // implements, here five message types.
                PluginHost.Messenger.RegisterAll(this);

                // The first status check is started without awaiting it, so the constructor
                // returns before authentication has been checked.
                UpdateStatus().FireAndForget();
            }
            catch (Exception exc)
            {
                PluginHost.Log.Error(exc);
            }
        }

        #endregion Constructors

        #region Commands

        /// <summary>
        /// The toolkit generates a StatusBarClickCommand property from this method for the view to
        /// bind to.
        /// </summary>
        [RelayCommand]
        private void StatusBarClick()
        {
            // PluginUpdate, RateLimited and ModelUpdate have no case, so clicking in those states
            // does nothing.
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

        #endregion Commands

        #region IRecipient<AuthenticationChangedMessage> Members

        /// <summary>
        /// Receive must return void, so the handler is async void; UpdateStatus catches its own
        /// exceptions, so none escape here.
        /// </summary>
        public async void Receive(AuthenticationChangedMessage message)
        {
            await UpdateStatus();
        }

        #endregion IRecipient<AuthenticationChangedMessage> Members

        #region IRecipient<ModelUpdatesAvailableChangedMessage> Members

        public async void Receive(ModelUpdatesAvailableChangedMessage message)
        {
            await UpdateStatus();
        }

        #endregion IRecipient<ModelUpdatesAvailableChangedMessage> Members

        #region IRecipient<PluginUpdateAvailableChangedMessage> Members

        public async void Receive(PluginUpdateAvailableChangedMessage message)
        {
            await UpdateStatus();
        }

        #endregion IRecipient<PluginUpdateAvailableChangedMessage> Members

        #region IRecipient<RateLimitChangedMessage> Members

        public async void Receive(RateLimitChangedMessage message)
        {
            await UpdateStatus();
        }

        #endregion IRecipient<RateLimitChangedMessage> Members

        #region IRecipient<ThemeChangedMessage> Members

        public void Receive(ThemeChangedMessage message)
        {
            // Applied synchronously, unlike the status messages, because it only swaps the logo
            // and the brush.
            UpdateTheme(message.Theme);
        }

        #endregion IRecipient<ThemeChangedMessage> Members

        #region Methods

        /// <summary>
        /// Checks run in priority order and the first match wins. For example, signed in with a
        /// plugin update available while also rate limited gives PluginUpdate, because that check
        /// returns before the rate limit is read. On an exception, only the status fields already
        /// set before it are changed, and the error goes to the debug log.
        /// </summary>
        private async Task UpdateStatus()
        {
            try
            {
                // Only authentication needs an awaited call; the later checks read properties that
                // are already known.
                if (!await PluginHost.Api.IsAuthenticated())
                {
                    _status = VeldalinStatus.Disconnected;
                    StatusIcon = VectorIcons.GetIcon("Icon.Error");
                    StatusText = Strings.StatusDisconnected;
                    return;
                }

                if (PluginHost.UpdateManager.UpdateAvailable)
                {
                    _status = VeldalinStatus.PluginUpdate;
                    StatusIcon = VectorIcons.GetIcon("Icon.Error");
                    StatusText = Strings.StatusPluginUpdate;
                    return;
                }

                if (PluginHost.Api.IsRateLimited)
                {
                    _status = VeldalinStatus.RateLimited;
                    StatusIcon = VectorIcons.GetIcon("Icon.Warning");
                    StatusText = Strings.StatusRateLimited;
                    return;
                }

                if (PluginHost.Document.UpdatesAvailable)
                {
                    _status = VeldalinStatus.ModelUpdate;
                    StatusIcon = VectorIcons.GetIcon("Icon.Warning");
                    StatusText = Strings.StatusModelUpdate;
                    return;
                }

                _status = VeldalinStatus.Connected;
                StatusIcon = VectorIcons.GetIcon("Icon.Success");
                StatusText = Strings.StatusConnected;
            }
            catch (Exception exc)
            {
                PluginHost.Log.Debug(exc);
            }
        }

        private void UpdateTheme(AppTheme theme)
        {
            // Any theme other than Light, including ones added later, gets the white logo and
            // white text.
            if (theme == AppTheme.Light)
            {
                VeldalinIcon = VectorIcons.GetIcon("Icon.Veldalin.Black");
                TextColor = new SolidColorBrush(System.Windows.Media.Colors.Black);
            }
            else
            {
                VeldalinIcon = VectorIcons.GetIcon("Icon.Veldalin.White");
                TextColor = new SolidColorBrush(System.Windows.Media.Colors.White);
            }
        }

        #endregion Methods
    }
}
