/*
 * Base view model for menu items. The constructor registers the instance for every recipient
 * interface it implements. The generated ItemClickCommand can run only while the generated
 * IsEnabled and IsVisible are both true.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;

namespace Veldalin.Plugins;

public abstract partial class MenuItemVM : ObservableObject
{
    [ObservableProperty]
    private bool _isEnabled = true;

    [ObservableProperty]
    private bool _isVisible = true;

    protected MenuItemVM() => PluginHost.Messenger.RegisterAll(this);

    public virtual bool CanExecute() => IsEnabled && IsVisible;

    [RelayCommand(CanExecute = nameof(CanExecute))]
    public abstract Task ItemClick();
}
