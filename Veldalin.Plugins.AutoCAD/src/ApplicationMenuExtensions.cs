/*
 * Extension methods for the application menu: one looks up a top-level menu item by id and casts
 * it to the requested item type, the other inserts a new item whose click handler and enabled and
 * visible state come from a view model created for that item alone.
 */
using Autodesk.Windows;
using System.Linq;
using System.Windows.Media;

namespace Veldalin.Plugins
{
    internal static class ApplicationMenuExtensions
    {
        public static T FindMenuItem<T>(this ApplicationMenu applicationMenu, string id) where T : ApplicationMenuItem
        {
            // Only the direct items of MenuContent are searched; the result is null both when no
            // item has the id and when the first match is not a T.
            return applicationMenu.MenuContent.Items.FirstOrDefault(x => x.Id == id) as T;
        }

        public static void InsertMenuItem<TMenuItem, TViewModel>(this ApplicationMenuItem menuItem, int index, string id, string text, string description, ImageSource icon)
            where TMenuItem : ApplicationMenuItem, new()
            where TViewModel : MenuItemVM, new()
        {
            // Each inserted item gets its own view model, and the command, enabled and visible
            // state all read from this same instance.
            var vm = new TViewModel();

            menuItem.Items.Insert(index, new TMenuItem
            {
                CommandHandler = vm.ItemClickCommand,
                Description = description,
                Id = id,
                IsEnabledBinding = new System.Windows.Data.Binding(nameof(MenuItemVM.IsEnabled)) { Source = vm },
                IsToolTipEnabled = false,
                IsVisibleBinding = new System.Windows.Data.Binding(nameof(MenuItemVM.IsVisible)) { Source = vm },
                LargeImage = icon,
                Text = text
            });
        }
    }
}
