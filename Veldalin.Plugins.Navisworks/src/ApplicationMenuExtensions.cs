/*
 * Inserts a menu item of a caller-chosen type into an application menu item's children, first
 * removing a child with the same id. It then binds the new item's enabled and visible state to a
 * freshly created view model and hands it that model's click command.
 */
using System.Windows.Data;
using System.Windows.Media;
using Autodesk.Windows;

namespace Veldalin.Plugins;

internal static class ApplicationMenuExtensions
{
    public static void InsertMenuItem<TMenuItem, TViewModel>(this ApplicationMenuItem menuItem,
        int index, string id, string text, string description, ImageSource icon)
        where TMenuItem : ApplicationMenuItem, new()
        where TViewModel : MenuItemVM, new()
    {
        var vm = new TViewModel();
        
        // Find and remove existing item with same ID
        var rmcol = ((RibbonMenuItem)menuItem).Items;
        // Only the first child with a matching id is removed, and the index then counts positions
        // in the shortened list.
        if (rmcol.FirstOrDefault(x => x.Id == id) is { } idx)
            rmcol.Remove(idx);
        
        var buttonItem = new TMenuItem
        {
            CommandHandler = vm.ItemClickCommand,
            Description = description,
            Id = id,
            IsEnabledBinding = new Binding(nameof(vm.IsEnabled)) { Source = vm },
            IsToolTipEnabled = false,
            IsVisibleBinding = new Binding(nameof(vm.IsVisible)) { Source = vm },
            LargeImage = icon,
            Text = text,
        };
        ((RibbonMenuItem)menuItem).Items.Insert(index, buttonItem);
    }
}
