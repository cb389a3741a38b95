/*
 * Adds a generated observable IsChecked property for menu items that toggle.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace Veldalin.Plugins;

public abstract partial class ToggleMenuItemVM : MenuItemVM
{
    [ObservableProperty]
    private bool _isChecked;
}
