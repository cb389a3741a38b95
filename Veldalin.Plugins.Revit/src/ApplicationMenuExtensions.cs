/*
 * Extends the Autodesk.Windows application menu with two helpers. One finds a top-level menu entry
 * by id and returns it as the requested item type. The other inserts a new item whose click
 * command and enabled and visible state all come from a view model it creates for that item.
 */
using System.Linq;
using Autodesk.Windows;
using System.Windows.Media;
using System.Windows.Data;

namespace Veldalin.Plugins;

internal static class ApplicationMenuExtensions
{
    public static T FindMenuItem<T>(this ApplicationMenu applicationMenu, string id) where T : ApplicationMenuItem
    {
        // Returns null when no entry has this id, or when the match is not a T, because of the
        // "as" cast.
        return applicationMenu.MenuContent.Items.FirstOrDefault(x => x.Id == id) as T;
    }

    public static void InsertMenuItem<TMenuItem, TViewModel>(this ApplicationMenuItem menuItem, int index, string id, string text, string description, ImageSource icon) where TMenuItem : ApplicationMenuItem, new() where TViewModel : MenuItemVM, new()
    {
        // Each call creates its own view model, and both bindings use it as their Source, so this
        // item's state follows only that instance.
        var viewModel = new TViewModel();

        menuItem.Items.Insert(index, new TMenuItem
        {
            CommandHandler = viewModel.ItemClickCommand,
            Description = description,
            Id = id,
            IsEnabledBinding = new Binding("IsEnabled")
            {
                Source = viewModel
            },
            IsToolTipEnabled = false,
            IsVisibleBinding = new Binding("IsVisible")
            {
                Source = viewModel
            },
            LargeImage = icon,
            Text = text
        });
    }
}
