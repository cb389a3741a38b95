namespace Veldalin.Plugins;

/// <summary>The host status-bar control: Veldalin's connection state, click to sign in or out.</summary>
public partial class VeldalinStatusBar
{
    public VeldalinStatusBar()
    {
        InitializeComponent();
        DataContext = new VeldalinStatusBarVM();
    }
}
