/*
 * Abstract menu item view model that adds a generated, observable IsChecked property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Veldalin.Plugins;

public abstract partial class ToggleMenuItemVM : MenuItemVM
{
    [ObservableProperty]
    bool _isChecked;
}
